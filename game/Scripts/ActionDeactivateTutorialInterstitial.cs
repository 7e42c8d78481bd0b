/*
 * Tutorial action that asks the game UI to dismiss the tutorial panel chosen in panelType.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionDeactivateTutorialInterstitial")]
public class ActionDeactivateTutorialInterstitial : Action {

	public TutorialPanel panelType;
    
	    public override void Act (Agent subject)
    {
        GameUI.instance.DismissTutorialPanel(panelType);
    }
}
