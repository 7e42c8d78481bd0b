/*
 * Points the HUD target arrow from the player's transform toward a target object, passing the
 * player camera group's transform, a fixed 2.5 and the arrow-colour flag.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionHUDTargetArrow")]
public class ActionHUDTargetArrow : Action 
{	
	public GameObject targetObject;
	public bool useYellowArrow = true;
	
	public override void Act (Agent subject)
	{
		GameUI.instance.hudTargetArrow.SetNewTargets(
			Stage.instance.playerAgent.transform,
			targetObject==null?null:targetObject.transform,
			Stage.instance.playerCameraGroup.transform,
			2.5f,
			useYellowArrow
		);
	}
	
	/// <summary>
	/// Static form of Act for callers without a component instance; a null object gives a null
	/// arrow target.
	/// </summary>
	public static void ActStandalone (GameObject tObject, bool useYellowArrow = true)
	{
		GameUI.instance.hudTargetArrow.SetNewTargets(
			Stage.instance.playerAgent.transform,
			tObject==null?null:tObject.transform,
			Stage.instance.playerCameraGroup.transform,
			2.5f,
			useYellowArrow
		);
	}
}
