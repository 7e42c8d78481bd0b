/*
 * Brings the player camera, the agent and each warp-spot door to the entry poses, starts a screen
 * fade while the entry animation plays, then closes the doors, all in real time. Do stores its
 * arguments in fields and starts CutsceneCoroutine by name, which reads them.
 */
using System.Collections;
using UnityEngine;

public class WarpSpotEntryCutsceneController : CutsceneController
{
    Agent _agent;
    EntityWarpSpot _wp;
    float _camToEntryTime;
    float _camToInsideTime;

    public WarpSpotEntryCutsceneController()
    {

    }

    /** 
    * Agent agent: the agent that will enter the warp spot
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

        //----------------------------------
        // camera to entry shot
        Transform agentTransform = _agent.transform;

        // Each Setup call feeds the StartCoroutine right after it, since the coroutine is started
        // by name with no arguments. None is awaited, so camera, agent and doors move at once.
        SetupFollowTransformPathLinear(camTransform, _wp.entryAnimCameraTransform, camTransform, _camToEntryTime);
        StartCoroutine("FollowTransformPathLinear");

        SetupFollowTransformPathLinear(agentTransform, _wp.entryTransform, agentTransform, _camToEntryTime);
        StartCoroutine("FollowTransformPathLinear");

        for (int i = 0; i < _wp.warpDoor.Length; ++i)
        {
            // Door i moves from warpDoorFullShut[i] to warpDoorFullOpen[i], so both arrays need at
            // least warpDoor.Length entries.
            SetupFollowTransformPathLinear(_wp.warpDoorFullShut[i], _wp.warpDoorFullOpen[i], _wp.warpDoor[i].transform, _camToEntryTime);
            StartCoroutine("FollowTransformPathLinear");
        }

        // Half of _camToEntryTime passes before the animation, while those moves still run.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(_camToEntryTime * 0.5f));

        //-----------------------------------
        // agent doing entry shot
        _agent.animation[_wp.entryAnimName].speed = _wp.entryAnimSpeed;
        // A negative speed plays backward, so the clip starts at its end.
        if (_wp.entryAnimSpeed < 0.0f)
        {
            _agent.animation[_wp.entryAnimName].time = _agent.animation[_wp.entryAnimName].length;
        }

        // Started just before the animation, so the fade runs alongside it.
        CameraFade.StartAlphaFade(Color.black, false, 0.75f, 1.0f);
        yield return StartCoroutine(_agent.animation.PlayRT(_wp.entryAnimName));

        
        //---------------------------------------
        // door close thingy
        float T = 0.0f;
        float startTime = Time.realtimeSinceStartup;
        // Unlike the hiding place, the doors here close over the full _camToEntryTime; with 2 s
        // they are 50% open after 1 s.
        float duration = _camToEntryTime;

        while (T < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            T = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration);

            _wp.SetDoorOpenPercent(1.0f - T);
        }
        //--------------------------------------------

        Finish();
    }
}
