/// <summary>
/// Sort orders of the change-clothes list.
/// </summary>
public enum SortType
{
	SortRarity,
	SortSpeed,
	SortStealth,
	SortStamina
}
