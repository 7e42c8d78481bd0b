/*
 * While the dialog is active, keeps the player camera on whichever camera angle the dialog
 * currently reports, then finishes.
 */
using System.Collections;
using UnityEngine;

public class NPCDialogCutsceneController : CutsceneController
{
    EntityTriggerNPCDialogInterface _dialog;

    public NPCDialogCutsceneController()
    { }

    //-------------------------------------------------------------------------
    public void Do(EntityTriggerNPCDialogInterface dialog)
    {
        _dialog = dialog;
        StartCoroutine("CutsceneCoroutine");
    }

    public IEnumerator CutsceneCoroutine()
    {
        Begin(false, true, false);
        Transform camTransform = Stage.instance.playerCameraGroup.transform;
        Transform lastTransform = null;

        while (_dialog.IsDialogActive())
        {
            // A null angle ends the cutscene even if the dialog is still active.
            Transform cT = _dialog.GetCurrentCameraAngle();
            if (cT == null)
            {
                break;
            }

            // lastTransform starts null, so the first angle always gets a move. The 0.3 s move is
            // awaited, so any angle change during it is noticed only afterwards.
            if (cT != lastTransform)
            {
                SetupFollowTransformPathLinear(camTransform, cT, camTransform, 0.3f);
                yield return StartCoroutine("FollowTransformPathLinear");
                lastTransform = cT;
            }

            yield return new WaitForEndOfFrame();
        }


        Finish();
    }
}
