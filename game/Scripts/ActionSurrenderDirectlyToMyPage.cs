/*
 * Records a give-up stage result with false, hides the game UI object, then calls
 * Stage.LoadMyPageSafely.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionSurrenderDirectlyToMyPage")]
public class ActionSurrenderDirectlyToMyPage : Action {

    public override void Act (Agent subject)
    {
				Stage.instance.OnStageSuccessGiveUpBox(false);
				GameUI.instance.gameObject.SetActive(false);
                Stage.LoadMyPageSafely();
    }
}
