/*
 * Turns the layer number into a bit mask (2 becomes 4) and enables that layer on the stage.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionEnableNavmeshLayer")]
public class ActionEnableNavmeshLayer : Action 
{
	public int layer;
	
	public override void Act (Agent subject)
	{
		Stage.instance.EnableNavmeshLayer(1 << layer);
	}
}
