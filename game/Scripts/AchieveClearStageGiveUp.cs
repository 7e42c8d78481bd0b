/// <summary>
/// Keeps a single lazily created instance with its own fixed Key. The read of Instance that
/// constructs it also fills the inherited dictionary with five integer keys, 10, 20, 30, 50 and
/// 100, each paired with a string identifier.
/// </summary>
public class AchieveClearStageGiveUp : SpecialAchievement
{
	private static AchieveClearStageGiveUp _singleton;
	
	public static AchieveClearStageGiveUp Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveClearStageGiveUp ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskgiveup";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (10, "clearstagesgiveup10");
		_achievementDictionary.Add (20, "clearstagesgiveup20");
		_achievementDictionary.Add (30, "clearstagesgiveup30");
		_achievementDictionary.Add (50, "clearstagesgiveup50");
		_achievementDictionary.Add (100, "clearstagesgiveup100");
	}
}
