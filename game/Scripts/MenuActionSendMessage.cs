/*
 * Sends a Unity message named methodToInvoke to a configured GameObject, with or without a sender
 * argument; nothing is sent when no target is set.
 */
using UnityEngine;

public class MenuActionSendMessage : MenuAction
{
    object senderRef;
	public GameObject objectWithMethodToInvoke;
	public string methodToInvoke;
    /// <summary>
    /// DontRequireReceiver stops SendMessage from logging an error when no component on the target
    /// has the method.
    /// </summary>
    public SendMessageOptions options = SendMessageOptions.DontRequireReceiver;
	public bool addSenderParam;
	public TutorialEntity overrideSenderRef;

	public override void Act()
	{
	    // The sender is this action by default, and is replaced by the tutorial entity's
	    // GetSendMessageObject result when an entity is assigned.
	    this.senderRef = this;
	    if (overrideSenderRef && overrideSenderRef != null)
        {
            this.senderRef = overrideSenderRef.GetSendMessageObject();
        }
		if (this.objectWithMethodToInvoke != null && !this.addSenderParam)
		{
			this.objectWithMethodToInvoke.SendMessage(this.methodToInvoke, this.options);
		}
		else if (this.objectWithMethodToInvoke != null && this.addSenderParam)
		{
			this.objectWithMethodToInvoke.SendMessage(this.methodToInvoke, this.senderRef, this.options);
		}
	}
}
