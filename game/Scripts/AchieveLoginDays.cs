/// <summary>
/// Keeps a single lazily created instance with a fixed Key. The Instance read that creates it fills
/// the inherited dictionary once with eight integer keys (5, 10, 30 and each hundred from 100 to
/// 500), each mapped to a string.
/// </summary>
public class AchieveLoginDays : SpecialAchievement
{
	private static AchieveLoginDays _singleton;
	
	public static AchieveLoginDays Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveLoginDays ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetasklogin";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (5, "logindays5");
		_achievementDictionary.Add (10, "logindays10");
		_achievementDictionary.Add (30, "logindays30");
		_achievementDictionary.Add (100, "logindays100");
		_achievementDictionary.Add (200, "logindays200");
		_achievementDictionary.Add (300, "logindays300");
		_achievementDictionary.Add (400, "logindays400");
		_achievementDictionary.Add (500, "logindays500");


	}
}
