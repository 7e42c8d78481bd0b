/// <summary>
/// Keeps a single lazily created instance with a fixed Key. The first Instance read builds it and
/// fills the inherited dictionary with just two integer keys, 30 and 50, each mapped to a string.
/// </summary>
public class AchieveClearStageNoItems : SpecialAchievement
{
	private static AchieveClearStageNoItems _singleton;
	
	public static AchieveClearStageNoItems Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveClearStageNoItems ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskclearwithoutusingitems";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (30, "clearstagesnoitems30");
		_achievementDictionary.Add (50, "clearstagesnoitems50");
	}

}
