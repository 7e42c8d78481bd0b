/*
 * Swings the player camera to a raised shot of a hunter, holds it, then swings back to the pose
 * held in the base class's camPos_old and camRot_old.
 */
using System.Collections;
using UnityEngine;

public class HunterLockedOnCutsceneController : CutsceneController
{
    AgentHunter _hunter = null;
    

    public HunterLockedOnCutsceneController()
    { 
    }

    public void Do(AgentHunter hunter)
    {
        _hunter = hunter;
        StartCoroutine("CutsceneCoroutine");
    }

    public IEnumerator CutsceneCoroutine()
    {
        Begin(false, true, true);

        AgentPlayer agent = Stage.instance.playerAgent;
        Transform camTransform = Stage.instance.playerCameraGroup.transform;
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(0.25f));

        // From the hunter, moves at most 7 units toward the player, then 8 units up. A hunter at
        // the origin and a player at (10,0,0) gives (7,8,0), looking down at the hunter. If the
        // player is closer than 7 units, the point stops at the player.
        Vector3 lookPos = Vector3.MoveTowards(_hunter.transform.position, agent.transform.position, 7.0f);
        lookPos.y += 8;

        Quaternion lookTarget = Quaternion.LookRotation(_hunter.transform.position - lookPos);

        SetupFollowVector3PathLinear(camTransform.position, camTransform.rotation, lookPos, lookTarget, camTransform, 0.25f);
        yield return StartCoroutine("FollowVector3PathLinear");

        // Holds the shot for 1.5 real seconds; each camera move takes 0.25 s.
        yield return StartCoroutine(CoroutineUtil.WaitForRealSeconds(1.5f));
        SetupFollowVector3PathLinear(lookPos, lookTarget, camPos_old, camRot_old, camTransform, 0.25f);
        yield return StartCoroutine("FollowVector3PathLinear");

        Finish();
    }

}
