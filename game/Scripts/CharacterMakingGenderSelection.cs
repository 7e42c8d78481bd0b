/// <summary>
/// Gender picked on the character making screen.
/// </summary>
public enum CharacterMakingGenderSelection
{
	Male,
	Female
}
