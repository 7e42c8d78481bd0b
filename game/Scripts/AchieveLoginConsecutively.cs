/// <summary>
/// Keeps a single lazily created instance with a fixed Key, and creating it fills its inherited
/// dictionary with eight integer keys from 7 to 365. Each counter increase also checks the player's
/// recorded maximum streak.
/// </summary>
public class AchieveLoginConsecutively : SpecialAchievement
{
	private static AchieveLoginConsecutively _singleton;
	
	public static AchieveLoginConsecutively Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveLoginConsecutively ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "login_consecutively_counter";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (7, "achieve_login_consecutively_7");
		_achievementDictionary.Add (14, "achieve_login_consecutively_14");
		_achievementDictionary.Add (21, "achieve_login_consecutively_21");
		_achievementDictionary.Add (30, "achieve_login_consecutively_30");
		_achievementDictionary.Add (50, "achieve_login_consecutively_50");
		_achievementDictionary.Add (77, "achieve_login_consecutively_77");
		_achievementDictionary.Add (100, "achieve_login_consecutively_100");
		_achievementDictionary.Add (365, "achieve_login_consecutively_365");
	}

	public override void IncreaseCounter (int amount = 1)
	{
		base.IncreaseCounter(amount);
		
		// After the base increase, a Counter above PlayerData's maxLoginStreak becomes the new
		// maximum and player data is saved. An equal or lower value causes no write, so saving
		// happens only on a new record.
		if(this.Counter > PlayerData.instance.maxLoginStreak)
		{
			PlayerData.instance.maxLoginStreak = this.Counter;

            PlayerData.instance.SavePlayerDataToPlayerPrefs();
		}
	}
}
