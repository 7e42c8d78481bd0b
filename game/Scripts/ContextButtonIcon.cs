/// <summary>
/// Icon of the HUD context and dash buttons. Each value is the index of the matching animation of
/// the button's icon sprite (GameUI plays it with PlayAnim((int)icon) and reads it back from
/// CurAnimIndex), so the order must follow the sprite's animation list.
/// </summary>
public enum ContextButtonIcon
{
	None,
	Hide,
	Unhide,
	HideJA,
	UnhideJA,
	Camera,
	Interact,
	EnterKeypadCode,
	Stop,
	Run
}
