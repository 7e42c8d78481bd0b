/// <summary>
/// Receiver of a code typed on the keypad window: the keypad takes GetCodeLength digits, then
/// hands the code over, or reports that the entry was cancelled.
/// </summary>
public interface IAgentKeyCodeEntryTarget
{
	int GetCodeLength();
	void OnCodeEntered(Agent sender, string code);
	void OnCodeEntryCanceled(Agent sender);
}
