/// <summary>
/// Holds one lazily created shared instance of a SpecialAchievement subtype with a fixed Key
/// string. The first read of Instance constructs it and then fills the inherited
/// _achievementDictionary once with thirteen ascending integer keys (10, 30, 50 and every hundred
/// from 100 to 1000), each paired with a string identifier. Later reads return the same object.
/// </summary>
public class AchieveClearStage : SpecialAchievement
{
	private static AchieveClearStage _singleton;
	
	public static AchieveClearStage Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveClearStage ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskclear";
		}
	}

	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (10, "clearstages10");
		_achievementDictionary.Add (30, "clearstages30");
		_achievementDictionary.Add (50, "clearstages50");
		_achievementDictionary.Add (100, "clearstages100");
		_achievementDictionary.Add (200, "clearstages200");
		_achievementDictionary.Add (300, "clearstages300");
		_achievementDictionary.Add (400, "clearstages400");
		_achievementDictionary.Add (500, "clearstages500");
		_achievementDictionary.Add (600, "clearstages600");
		_achievementDictionary.Add (700, "clearstages700");
		_achievementDictionary.Add (800, "clearstages800");
		_achievementDictionary.Add (900, "clearstages900");
		_achievementDictionary.Add (1000, "clearstages1000");


	}
}
