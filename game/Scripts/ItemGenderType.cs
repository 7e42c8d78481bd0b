/// <summary>
/// Which character gender can wear an item; cast from the server's int "gender" property.
/// A unisex item fits any gender, so anyGender is the same value as Unisex: the login-bonus and
/// shop filters that test anyGender then keep unisex items, as every other gender check does.
/// </summary>
public enum ItemGenderType
{
	Unisex = 0,
	Male = 1,
	Female = 2,
	anyGender = Unisex
}
