/// <summary>
/// Party of an operator or NPC conversation shown by the dialog window: it supplies the parts of
/// the conversation one after another and is told when the window closes.
/// </summary>
public interface IAgentNPCDialogResultTarget
{
	DialogManager.DialogPart[] getDialogParts();
	string GetPortraitName();
	string GetPortraitResourceLocation();
	string GetDialogString();
	bool WillConversationContinue();
	void ContinueToNextConversationPart();
	void OnDialogInterfaceWillClose();
	void OnDialogInterfaceClosed();
}
