/*
 * Starts the stage's hunter countdown and cutscene using the configured countdown length,
 * interstitial-text flag and camera target.
 */
using UnityEngine;


[AddComponentMenu("RfM - Actions-Tutorial/ActionShowHunterReleaseCutscene")]
public class ActionShowHunterReleaseCutscene : Action {

		public Transform cutsceneCamTarget;
		public bool showInterstitialText = true;
		public int countdown = 12;


    public override void Act (Agent subject)
    {
		  Stage.instance.StartHunterCountdownAndCutscene(countdown, showInterstitialText, cutsceneCamTarget);
    }
}
