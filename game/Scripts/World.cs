/// <summary>
/// The worlds stages belong to: the regular worlds, then the challenge pages. Stage data stores
/// the int value and saves store the names, so neither may change.
/// </summary>
public enum World
{
	Shibuya,
	AmusementPark,
	ArabianVillage,
	Ikebukuro,
	TBD,
	EdoVillage,
	ChallengePage1,
	ChallengePage2,
	ChallengePage3,
	ChallengePage4
}
