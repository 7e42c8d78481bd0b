/// <summary>
/// HUD parts that a stage or tutorial step can hide, disable, highlight or force. The values are
/// set in scene inspectors and saved as ints with the stage, and the names are sent as event data,
/// so neither the names nor the order may change.
/// </summary>
public enum HUDElements
{
	KeypadWindow,
	GameOverWindow,
	Phone_ItemsButon,
	Phone_MissionArea,
	Phone_SaveButton,
	Phone_SettingsButton,
	Phone_CloseButton,
	Sonar_CloseButton,
	StageClear_CloseButton,
	ContextButton,
	DashButton,
	ItemButton,
	PhoneButton,
	Dashbar,
	ItemBar,
	Timer,
	ItemBarItemInList,
	PhoneWindow,
	StageClearWindow,
	SonarWindow
}
