/// <summary>
/// Keeps a single lazily created instance with a fixed Key. The Instance read that creates it fills
/// the inherited dictionary once with integer keys 1, 2, 3, 5 and 7, each mapped to a string
/// identifier.
/// </summary>
public class AchieveClearStageNoDash : SpecialAchievement
{
	private static AchieveClearStageNoDash _singleton;
	
	public static AchieveClearStageNoDash Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveClearStageNoDash ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskclearwithoutdashing";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (1, "clearstagesnodash1");
		_achievementDictionary.Add (2, "clearstagesnodash2");
		_achievementDictionary.Add (3, "clearstagesnodash3");
		_achievementDictionary.Add (5, "clearstagesnodash5");
		_achievementDictionary.Add (7, "clearstagesnodash7");
	}
}
