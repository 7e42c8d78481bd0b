/*
 * Plays a warp-spot exit: it opens the doors from their current state, moves the camera to the
 * entry-animation shot, starts a fade, plays the exit animation and closes the doors, all in real
 * time. Do stores its arguments in fields and starts CutsceneCoroutine by name, which reads them.
 */
using System.Collections;
using UnityEngine;

public class WarpSpotExitCutsceneController : CutsceneController
{
    Agent _agent;
    EntityWarpSpot _wp;
    float _camToEntryTime;
    float _camToInsideTime;

    public WarpSpotExitCutsceneController()
    {

    }

    /** 
    * Agent agent: the agent that will exit theWarp Spot
    * EntityWarpSpot wp: the warp spot in question
    * float camToEntryTime: duration of camera going to Entry animation shot
    * float camToInsideTime: duration of camera going inside the cabinet
    */
    public void Do(Agent agent, EntityWarpSpot wp, float camToEntryTime, float camToInsideTime)
    {
        _agent = agent;
        _wp = wp;
        _camToEntryTime = camToEntryTime;
        _camToInsideTime = camToInsideTime;

        StartCoroutine("CutsceneCoroutine");
    }

    protected IEnumerator CutsceneCoroutine()
    {
        Begin(true, false, true);
        Transform camTransform = Stage.instance.playerCameraGroup.transform;

        // The remaining opening time is proportional to how closed the doors are: 2 s with doors
        // 40% open gives 1.2 s.
        float duration = (1.0f - _wp.GetPercentOpen()) * _camToEntryTime;
        for (int i = 0; i < _wp.warpDoor.Length; ++i)
        {
            // Starting from each door's own transform lets a partly open door continue instead of
            // jumping back to shut.
            SetupFollowTransformPathLinear(_wp.warpDoor[i].transform, _wp.warpDoorFullOpen[i], _wp.warpDoor[i].transform, duration);
            StartCoroutine("FollowTransformPathLinear");
        }

        //----------------------------------
        // camera to exit shot
        SetupFollowTransformPathLinear(camTransform, _wp.entryAnimCameraTransform, camTransform, _camToEntryTime);
        StartCoroutine("FollowTransformPathLinear");

        _agent.HideMesh(false);
        // Waits half of _camToEntryTime; the camera and door moves keep running past this point.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(_camToEntryTime * 0.5f));

        // Started after that wait and before the exit animation, so the fade overlaps the
        // animation.
        CameraFade.StartAlphaFade(Color.black, true, 0.5f, 0.5f);

        _agent.animation[_wp.exitAnimName].speed = _wp.exitAnimSpeed;
        // A negative speed plays backward, starting from the clip's end.
        if (_wp.exitAnimSpeed < 0.0f)
        {
            _agent.animation[_wp.exitAnimName].time = _agent.animation[_wp.exitAnimName].length;
        }

        yield return StartCoroutine(_agent.animation.PlayRT(_wp.exitAnimName));

        //---------------------------------------
        // door close thingy
        float T = 0.0f;
        float startTime = Time.realtimeSinceStartup;
        // The doors close over half of _camToEntryTime as T goes from 0 to 1.
        float duration2 = _camToEntryTime * 0.5f;

        while (T < 1.0f)
        {
            yield return null;
            T = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / (duration2));

            _wp.SetDoorOpenPercent(1.0f - T);
        }
        //--------------------------------------------

        Finish();
    }
}
