/// <summary>
/// Keeps a single lazily created instance with a fixed Key. Creating it through Instance fills the
/// inherited dictionary once with six integer keys, 3, 5, 10, 15, 20 and 30, each paired with the
/// string written beside it.
/// </summary>
public class AchieveClearStageNoHiding : SpecialAchievement
{
	private static AchieveClearStageNoHiding _singleton;
	
	public static AchieveClearStageNoHiding Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveClearStageNoHiding ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskclearwithouthiding";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (3, "clearstagesnohiding1");
		_achievementDictionary.Add (5, "clearstagesnohiding3");
		_achievementDictionary.Add (10, "clearstagesnohiding5");
		_achievementDictionary.Add (15, "clearstagesnohiding10");
		_achievementDictionary.Add (20, "clearstagesnohiding20");
		_achievementDictionary.Add (30, "clearstagesnohiding30");
	}
}
