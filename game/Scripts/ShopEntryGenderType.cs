/// <summary>
/// Gender a shop entry is meant for, read from the ShopData JSON as an int. Unset (0) is what an
/// entry without "genderType" gets; ShopDataManager then fills it from the item.
/// </summary>
public enum ShopEntryGenderType
{
	Unset = 0,
	Unisex,
	Male,
	Female
}
