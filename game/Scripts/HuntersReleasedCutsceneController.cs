/*
 * Cuts the player camera to a given target transform and back: a 0.25 s wait, a 0.25 s move, a 1.5
 * s hold, then a 0.25 s return to the base class's camPos_old and camRot_old, all in real time.
 */
using System.Collections;
using UnityEngine;

public class HuntersReleasedCutsceneController : CutsceneController
{
    Transform camTarget;


    public HuntersReleasedCutsceneController()
    { 
    }

    public void Do(Transform newCameraTarget)
    {
        // A null argument keeps the previous target, so a later call can replay it. If no target
        // has ever been set, nothing starts.
        if (newCameraTarget != null)
        {
            camTarget = newCameraTarget;
        }
        if (camTarget != null)
        {
            StartCoroutine("CutsceneCoroutine");
        }
    }

    public IEnumerator CutsceneCoroutine()
    {
        Begin(true, true, false);
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.25f));

        Transform playerCam = Stage.instance.playerCameraGroup.transform;
        SetupFollowVector3PathLinear(playerCam.position, playerCam.rotation, camTarget.position, camTarget.rotation, playerCam, 0.25f);
        yield return StartCoroutine("FollowVector3PathLinear");

        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));

        SetupFollowVector3PathLinear(camTarget.position, camTarget.rotation, camPos_old, camRot_old, playerCam, 0.25f);
        yield return StartCoroutine("FollowVector3PathLinear");

        Finish();
    }
}
