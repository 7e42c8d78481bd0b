/// <summary>
/// How a mission reward action applies its amount to the mission's money award.
/// </summary>
public enum ActionRewardMathType
{
	AddMoney,
	MultiplyMoney,
	SetMoney
}
