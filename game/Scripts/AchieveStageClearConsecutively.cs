/// <summary>
/// Keeps a single lazily created instance with a fixed Key. The Instance read that constructs it
/// fills the inherited dictionary once with five integer keys, 3, 5, 10, 15 and 20, each paired
/// with a string identifier, and later reads reuse it.
/// </summary>
public class AchieveStageClearConsecutively : SpecialAchievement
{
	private static AchieveStageClearConsecutively _singleton;
	
	public static AchieveStageClearConsecutively Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveStageClearConsecutively ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "stage_clear_consecutively_counter";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (3, "achieve_stage_clear_consecutively_3");
		_achievementDictionary.Add (5, "achieve_stage_clear_consecutively_5");
		_achievementDictionary.Add (10, "achieve_stage_clear_consecutively_10");
		_achievementDictionary.Add (15, "achieve_stage_clear_consecutively_15");
		_achievementDictionary.Add (20, "achieve_stage_clear_consecutively_20");
	}
}
