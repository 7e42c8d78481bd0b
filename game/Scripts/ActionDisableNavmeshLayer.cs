/*
 * Turns the layer number into a bit mask (3 becomes 8) and disables that layer on the stage.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionDisableNavmeshLayer")]
public class ActionDisableNavmeshLayer : Action 
{
	public int layer;
	
	public override void Act (Agent subject)
	{
		Stage.instance.DisableNavmeshLayer(1 << layer);
	}
}
