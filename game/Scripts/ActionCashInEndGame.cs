/*
 * Opens the give-up confirmation dialog on the game UI, passing null as its argument.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionCashInEndGame")]
public class ActionCashInEndGame : Action 
{
	public override void Act (Agent subject)
	{
		GameUI.instance.ShowGiveUpBoxConfirmationDialog(null);
	}
}
