/// <summary>
/// Where the dialog window sits on screen for a conversation. Set in the inspector of NPC and
/// tutorial dialog components; Bottom is the default.
/// </summary>
public enum TutorialEntityDialogPos
{
	Bottom,
	Top,
	Middle
}
