/*
 * Reverses the hiding-place entry: it opens the doors from where they are, moves the camera to the
 * entry-animation shot, plays the exit animation and closes the doors, all in real time. Do stores
 * its arguments in fields and starts CutsceneCoroutine by name, which reads them.
 */
using System.Collections;
using UnityEngine;

public class HidingPlaceExitCutsceneController : CutsceneController
{
    Agent _agent;
    EntityHidingPlace _hp;
    float _camToEntryTime;
    float _camToInsideTime;

    public HidingPlaceExitCutsceneController()
    {
        
    }

    /** 
     * Agent agent: the agent that will exit the hiding place
     * EntityHidingPlace hp: the hiding place in question
     * float camToEntryTime: duration of camera going to Entry animation shot
     * float camToInsideTime: duration of camera going inside the cabinet
     */
    public void Do(Agent agent, EntityHidingPlace hp, float camToEntryTime, float camToInsideTime)
    {
        _agent = agent;
        _hp = hp;
        _camToEntryTime = camToEntryTime;
        _camToInsideTime = camToInsideTime;

        StartCoroutine("CutsceneCoroutine");
    }

    protected IEnumerator CutsceneCoroutine()
    {
        Begin(true, false, true);
        Transform camTransform = Stage.instance.playerCameraGroup.transform;

        // Scales the door-opening time by how far the doors still have to go. With _camToEntryTime
        // 2 and doors 25% open it is 1.5 s; fully open doors get 0.
        float duration = (1.0f - _hp.GetPercentOpen()) * _camToEntryTime;
        for (int i = 0; i < _hp.hidingDoor.Length; ++i)
        {
            // Each door starts from its own current transform, so a partly open door carries on
            // from where it is.
            SetupFollowTransformPathLinear(_hp.hidingDoor[i].transform, _hp.hidingDoorFullOpen[i], _hp.hidingDoor[i].transform, duration);
            StartCoroutine("FollowTransformPathLinear");
        }

	//----------------------------------
	// camera to exit shot
	SetupFollowTransformPathLinear(camTransform, _hp.entryAnimCameraTransform, camTransform, _camToEntryTime);
	StartCoroutine("FollowTransformPathLinear");

        // Called before the camera wait and the exit animation.
        _agent.HideMesh(false);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(_camToEntryTime * 0.5f));

        _agent.animation[_hp.exitAnimName].speed = _hp.exitAnimSpeed;
        // A negative speed plays the exit clip backwards, so it starts from the clip's end.
        if (_hp.exitAnimSpeed < 0.0f)
        {
            _agent.animation[_hp.exitAnimName].time = _agent.animation[_hp.exitAnimName].length;
        }

        yield return StartCoroutine(_agent.animation.PlayRT(_hp.exitAnimName));

        //---------------------------------------
        // door close thingy
        float T = 0.0f;
        float startTime = Time.realtimeSinceStartup;
        // Door closing takes half of _camToEntryTime: T rises from 0 to 1 while the open percent
        // falls from 1 to 0.
        float duration2 = _camToEntryTime * 0.5f;

        while (T < 1.0f)
        {
            yield return null;
            T = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / (duration2));

            _hp.SetDoorOpenPercent(1.0f - T);
        }
	//--------------------------------------------

	Finish();
    }
}
