/*
 * Sends a named message to a game object with this action as the argument; with no target set,
 * nothing is sent.
 */
using UnityEngine;

[AddComponentMenu("RfM - Actions/ActionSendObjectMessage")]
public class ActionSendObjectMessage : Action 
{
	public GameObject gameObjectToMessage;
	public string functionName;
	
	public override void Act (Agent subject)
	{	
		if(gameObjectToMessage == null)
		{
			return;
		}
		
		gameObjectToMessage.SendMessage(functionName, this);
	}
}
