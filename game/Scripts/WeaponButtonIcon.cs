/// <summary>
/// Icon of the HUD weapon (item) button. Each value is the index of the matching animation of the
/// button's icon sprite (GameUI plays it with PlayAnim((int)icon)), so the order must follow the
/// sprite's animation list.
/// </summary>
public enum WeaponButtonIcon
{
	None,
	Radar,
	FreezeGun,
	EnergyDrink,
	EnergyDrinkJP,
	MissionArrow,
	Firecracker,
	OilCan,
	OilCanJP,
	Doppelganger,
	SmokeBomb,
	NetGun,
	RemoteFirecracker,
	RemoteFirecrackerDetonate
}
