/// <summary>
/// Type of a login-bonus day, cast from the JSON typeIx. NONE (0) means the day gives no reward;
/// the code names no other type.
/// </summary>
public enum LoginBonusTypes
{
	NONE = 0
}
