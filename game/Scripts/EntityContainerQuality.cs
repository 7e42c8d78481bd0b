/// <summary>
/// Grade of an item box, set in the inspector. The HUD box tallies count normal (bronze), silver
/// and gold boxes; specific boxes are left out of them.
/// </summary>
public enum EntityContainerQuality
{
	normal,
	silver,
	gold,
	specific
}
