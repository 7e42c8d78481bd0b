/// <summary>
/// Keeps a single lazily created instance with a fixed Key. Creating it fills its inherited
/// dictionary with keys 1 to 6, each mapped to a string, and SetCounter lets callers write the
/// counter directly.
/// </summary>
public class AchieveGetRank : SpecialAchievement
{
	private static AchieveGetRank _singleton;
	
	public static AchieveGetRank Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveGetRank ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskgetrank";
		}
	}

	/// <summary>
	/// Overwrites rather than adds, so the counter can also go down.
	/// </summary>
	public void SetCounter(int value)
	{
		_counter = value;
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add(1, "getranke");
		_achievementDictionary.Add(2, "getrankd");
		_achievementDictionary.Add(3, "getrankc");
		_achievementDictionary.Add(4, "getrankb");
		_achievementDictionary.Add(5, "getranka");
		_achievementDictionary.Add(6, "getranks");
	}
}
