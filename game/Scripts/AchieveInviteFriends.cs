/// <summary>
/// Keeps a single lazily created instance with a fixed Key. The Instance read that constructs it
/// fills the inherited dictionary once with integer keys 1, 3, 5, 10, 20 and 30, each paired with a
/// string identifier.
/// </summary>
public class AchieveInviteFriends : SpecialAchievement
{
	private static AchieveInviteFriends _singleton;
	
	public static AchieveInviteFriends Instance {
		get {
			if (_singleton == null) {
				_singleton = new AchieveInviteFriends ();
				_singleton.BuildAchievementDictionary ();
			}
			return _singleton;
		}
	}
	
	public override string Key {
		get {
			return "achievetaskinvitefriends";
		}
	}
	
	protected override void BuildAchievementDictionary ()
	{
		_achievementDictionary.Add (1, "invitefriends1");
		_achievementDictionary.Add (3, "invitefriends3");
		_achievementDictionary.Add (5, "invitefriends5");
		_achievementDictionary.Add (10, "invitefriends10");
		_achievementDictionary.Add (20, "invitefriends20");
		_achievementDictionary.Add (30, "invitefriends30");
	}
}
