/*
 * Moves the player camera, the agent and every hiding-place door toward the hiding place's entry
 * poses, plays the entry animation, sends the camera inside and closes the doors, all in real
 * time. Do stores the agent, hiding place and durations in fields and starts CutsceneCoroutine by
 * name, which reads them.
 */
using System.Collections;
using UnityEngine;

public class HidingPlaceEntryCutsceneController : CutsceneController
{
    Agent _agent;
    EntityHidingPlace _hp;
    float _camToEntryTime;
    float _camToInsideTime;

    public HidingPlaceEntryCutsceneController()
    {
        
    }

    /** 
     * Agent agent: the agent that will enter the hiding place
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

        //----------------------------------
        // camera to entry shot
        Transform agentTransform = _agent.transform;

		// Keep each SetupFollowTransformPathLinear paired with the StartCoroutine right after it.
		// The coroutine is started by name with no arguments and takes its path from what Setup
		// stored. These runs are not awaited, so camera, agent and doors all move together.
		SetupFollowTransformPathLinear(camTransform, _hp.entryAnimCameraTransform, camTransform, _camToEntryTime);
		StartCoroutine("FollowTransformPathLinear");

		SetupFollowTransformPathLinear(agentTransform, _hp.entryTransform, agentTransform, _camToEntryTime);
		StartCoroutine("FollowTransformPathLinear");

        for (int i = 0; i < _hp.hidingDoor.Length; ++i)
        {
            // Door i moves from hidingDoorFullShut[i] to hidingDoorFullOpen[i], so both arrays
            // need at least hidingDoor.Length entries.
            SetupFollowTransformPathLinear(_hp.hidingDoorFullShut[i], _hp.hidingDoorFullOpen[i], _hp.hidingDoor[i].transform, _camToEntryTime);
            StartCoroutine("FollowTransformPathLinear");
        }

        // Only half of _camToEntryTime passes before the entry animation starts, so the moves
        // above are still running during it.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(_camToEntryTime * 0.5f));

        //-----------------------------------
        // agent doing entry shot
        _agent.animation[_hp.entryAnimName].speed = _hp.entryAnimSpeed;
        // A negative speed plays the clip backwards, so its time is set to start at the clip's
        // end.
        if (_hp.entryAnimSpeed < 0.0f)
        {
            _agent.animation[_hp.entryAnimName].time = _agent.animation[_hp.entryAnimName].length;
        }

        yield return StartCoroutine(_agent.animation.PlayRT(_hp.entryAnimName));

        //--------------------------------------
        // camera going inside
		SetupFollowTransformPathLinear(_hp.entryAnimCameraTransform, _hp.hidingCameraFullShut, camTransform, _camToInsideTime);
		StartCoroutine("FollowTransformPathLinear");


        //---------------------------------------
        // door close thingy
        float T = 0.0f;
        float startTime = Time.realtimeSinceStartup;
        // The doors close over half of _camToEntryTime; with 2 s, T is 0.5 at 0.5 s and the doors
        // are half open. Yielding before each update means every step uses a fresh frame's time.
        float duration = _camToEntryTime * 0.5f;

        while (T < 1.0f)
        {
            yield return new WaitForEndOfFrame();
            T = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration);

            _hp.SetDoorOpenPercent(1.0f - T);
        }
	//--------------------------------------------

		Finish();
	}
}
