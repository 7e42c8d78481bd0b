/*
 * Tutorial action that, when run, asks the game UI to show the tutorial panel chosen in panelType.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions-Tutorial/ActionActivateTutorialInterstitial")]
public class ActionActivateTutorialInterstitial : Action {

    public TutorialPanel panelType;
    
	    public override void Act (Agent subject)
    {
        GameUI.instance.ShowTutorialPanel(panelType);
    }
}
