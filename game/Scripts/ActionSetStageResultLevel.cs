/*
 * Stores a configured result level on the current stage; nothing happens when no stage instance
 * exists.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionSetStageResultLevel")]
public class ActionSetStageResultLevel : Action 
{	
	public StageResultLevel level;
	
	public override void Act (Agent subject)
	{	
		if(Stage.instance == null)
		{
			return;
		}
		
		Stage.instance.stageResultLevel = level;
	}
}
