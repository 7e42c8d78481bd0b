/*
 * Releases everyone from the stage's runner cage, if the current stage has one.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionReleaseRunnersFromCage")]
public class ActionReleaseRunnersFromCage : Action 
{	
	public override void Act (Agent subject)
	{
		if(Stage.instance.stageRunnerCage != null)
		{
			Stage.instance.stageRunnerCage.ReleaseAll();
		}
	}
}
