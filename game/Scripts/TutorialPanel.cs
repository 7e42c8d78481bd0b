/// <summary>
/// Tutorial interstitial panels of the HUD. GameUI uses a value's position in this declaration as
/// the index into hud.tutorialPanels, and the tutorial actions store the value in the inspector,
/// so entries may only be added at the end. The sources name no panel, so the names only give the
/// position.
/// </summary>
public enum TutorialPanel
{
	Panel0,
	Panel1,
	Panel2,
	Panel3,
	Panel4,
	Panel5,
	Panel6,
	Panel7,
	Panel8,
	Panel9
}
