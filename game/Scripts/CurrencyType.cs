/// <summary>
/// Kinds of currency a price, gift or present can be paid in.
/// The values are stored: ShopData sends them as costTypeIx (2 = CasinoCoin), and saved presents
/// hold them through BinaryFormatter, where an old Terra present reads back as the default value.
/// So Terra must stay 0, Luna 1 and CasinoCoin 2, and no member may be renamed or moved.
/// unknown marks a currency string that could not be parsed.
/// </summary>
public enum CurrencyType
{
	Terra = 0,
	Luna = 1,
	CasinoCoin = 2,
	TerraGachaPrepaid = 3,
	LunaGachaPrepaid = 4,
	ContinuePrepaid = 5,
	worldUnlockPrepaid = 6,
	unknown = 7
}
