/// <summary>
/// Keeps a single lazily created instance with a fixed Key, and creating it fills its inherited
/// dictionary with keys 3, 5, 10, 20 and 30.
/// </summary>
public class AchieveEscapeHunters : SpecialAchievement
{
	private static AchieveEscapeHunters _singleton;
	
	public static AchieveEscapeHunters Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveEscapeHunters ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskescapehunter";
		}
	}

	/// <summary>
	/// Keeps a running maximum, not a sum: with the counter at 4, an amount of 3 leaves it at 4 and
	/// an amount of 6 makes it 6.
	/// </summary>
	public override void IncreaseCounter (int amount = 1)
	{
		if(amount > _counter)
		{
			_counter = amount;
		}
	}

	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (3, "escapehunters3times");
		_achievementDictionary.Add (5, "escapehunters5times");
		_achievementDictionary.Add (10, "escapehunters10times");
		_achievementDictionary.Add (20, "escapehunters20times");
		_achievementDictionary.Add (30, "escapehunters30times");
	}
}
