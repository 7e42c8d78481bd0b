/*
 * Fills a player profile page: a character model dressed from equipment keys, stat bonuses summed
 * from those items, name, profile, title, class, and achievement and ranking blocks. Start creates
 * the model under characterAnchor, and the Display methods use it, so they need Start to have run.
 * DisplayPlayerInfo reads string attributes from a Roar player and derives the stats and class. It
 * passes everything to two private methods that write the labels, while DisplayBlankInfo hides the
 * model and clears the profile labels.
 */
using System;
using UnityEngine;
using Roar.DomainObjects;

public class YourPageManager : MonoBehaviour
{
	public GameObject characterAnchor;
	public GameObject characterPrefab;
	
	/// <summary>
	/// Created once in Start. DisplayBlankInfo and DisplayYourPageInfoInternal use it without a
	/// null check.
	/// </summary>
	private GameObject characterInstance;
	
	public SpriteText nameValueLabel;
	public SpriteText profileValueLabel;
	public SpriteText speedValueLabel;
	public SpriteText stealthValueLabel;
	public SpriteText staminaValueLabel;
	public SpriteText playerTitleLabel;
	public SpriteText playerClassLabel;
	
	
	public SpriteText textBlockAchievements;
	public SpriteText textBlockRankings;
	public SpriteText achieveCurrentTitleLbl;
	public SpriteText recentTitle1;
	public SpriteText recentTitle2;
	public SpriteText recentTitle3;
	public UIScrollList achieveScrollList;
	
	
	void Start() {
		if (characterInstance == null) {
			characterInstance = Instantiate(characterPrefab) as GameObject;
			characterInstance.transform.parent        = characterAnchor.transform;
			characterInstance.transform.localPosition = Vector3.zero;
			characterInstance.transform.localRotation = Quaternion.identity;
		}
	}
	
	/// <summary>
	/// Clears the profile labels but leaves the achievement and ranking labels as they were.
	/// </summary>
	public void DisplayBlankInfo() {
		characterInstance.gameObject.SetActive(false);
		
		speedValueLabel.Text = String.Empty;
		stealthValueLabel.Text = String.Empty;
		staminaValueLabel.Text = String.Empty;
		nameValueLabel.Text = String.Empty;
		profileValueLabel.Text = String.Empty;
		
		playerTitleLabel.Text = String.Empty;
		playerClassLabel.Text = String.Empty;
	}


	public void DisplayTestPlayerInfo()
	{
		// Fills the page with fixed sample data through the same internal method used for real
		// players.
		DisplayYourPageInfoInternal("Profile text goes here. This is configurable by the user.", 10, 12, 5,
			new string[] {
					"tops007formalsuitnavy",
					"hair018shortbblack",
					"face007",
					"bottoms062formalpantswhite",
					"wrongikey_onpurpose"
				},
			"YourFriend", "TestTitle", PlayerClass.B);
	}
	
	/// <summary>
	/// Sums speed, stealth and stamina over each item's equipEffect, skipping items without one;
	/// two items with speed 2 and 3 give speed 5. Repeated keys count each time.
	/// </summary>
	public void CalcAttributesOfClothing(string[] ikeys, out int speed, out int stealth, out int stamina)
	{
		speed     = 0;
		stealth   = 0;
		stamina   = 0;
		
		foreach (var ikey in ikeys) {
			var item = ItemDatabase.Instance.GetItem(ikey);
			if (item.equipEffect == null) continue;
			
			speed     += item.equipEffect.speed;
			stealth   += item.equipEffect.stealth;
			stamina   += item.equipEffect.stamina;
		}
	}

	public void DisplayPlayerInfo(Roar.DomainObjects.Player player)
	{
		int speed, stealth, stamina;
		speed = 0;
		stealth = 0;
		stamina = 0;
		
		// Equipment keys arrive as one comma-separated string; an empty value leaves all three
		// stats at 0.
		var equipmentiKeysString = player.attributes["currentequipmentikeys"].value;
		
		if (!String.IsNullOrEmpty(equipmentiKeysString)) {
			CalcAttributesOfClothing(equipmentiKeysString.Split(','), out speed, out stealth, out stamina);
		}
		
		var tryPointsString = player.attributes["trypoints"].value;
		// Class stays F when trypoints is empty. A value that doesn't parse leaves tryPoints at 0,
		// which still goes to GetClassByPoints.
		var myClass = PlayerClass.F;
		if (!String.IsNullOrEmpty(tryPointsString)) {
			double tryPoints = 0;
			double.TryParse(tryPointsString, out tryPoints);
			myClass = RankingManager.GetClassByPoints(tryPoints);
		}
		
		// The shown name drops the last eight characters of player.name, so a 12-character name
		// shows its first 4. Equipment keys are null when the attribute is empty.
		DisplayYourPageInfoInternal(player.attributes["profiletext"].value,
				speed, stealth, stamina,
				String.IsNullOrEmpty(equipmentiKeysString) ? null : equipmentiKeysString.Split(','),
			player.name.Substring(0, player.name.Length - 8),
			player.attributes["current_title"].value,
			myClass);
		
		//Achieve Titles
		
		var recentTitlesStr = player.attributes["recentlyacquiredtitles"].value;
		
		DisplayAchievementInfoInternal(
			player.attributes["current_title"].value,
			String.IsNullOrEmpty(recentTitlesStr) ? null : recentTitlesStr.Split(','),
			player.attributes["total_daily_logins"].value,
			player.attributes["max_login_streak"].value,
			player.attributes["cumulative_luna"].value,
			player.attributes["stages_played"].value,
			player.attributes["stages_succeeded"].value,
			player.attributes["highest_class_reached"].value,
			player.attributes["highest_weekly_rank"].value,
			player.attributes["highest_monthly_rank"].value,
			player.attributes["highest_challenge_rank"].value,
			player.attributes["total_missions_completed"].value,
			player.attributes["give_up_box_used"].value,
			player.attributes["friend_invites"].value
			);
	}
	
	
	private void DisplayAchievementInfoInternal(
		string currentTitle,
		string[] recentTitles,
		string totalDailyLogin,
		string maxLoginStreak,
		string totalAcquiredLuna,
		string stagesPlayed,
		string stagesSucceeded,
		string highestClassReached,
		string highestWeeklyRank,
		string highestMonthlyRank,
		string highestChallengeRank,
		string totalMissionCompleted,
		string giveupBoxUsed,
		string friendInvites
		)
	{
		// An empty title leaves the label's earlier text in place.
		if (!String.IsNullOrEmpty(currentTitle)) {
			achieveCurrentTitleLbl.Text = currentTitle;
		}
		
		// Shows up to three recent titles in order. Extra titles are ignored and unused slots are
		// cleared, as are all three when there is no list.
		if (recentTitles != null) {
			if (recentTitles.Length > 0) {
				recentTitle1.Text = recentTitles[0];
			}
			else{
				recentTitle1.Text = string.Empty;
			}

			if (recentTitles.Length > 1) {
				recentTitle2.Text = recentTitles[1];
			}
			else{
				recentTitle2.Text = string.Empty;
			}

			if (recentTitles.Length > 2) {
				recentTitle3.Text = recentTitles[2];
			}
			else{
				recentTitle3.Text = string.Empty;
			}
		} else {
			recentTitle1.Text = string.Empty;
			recentTitle2.Text = string.Empty;
			recentTitle3.Text = string.Empty;
		}
		
		// Get the Achievement block text.
		textBlockAchievements.Text = string.Format(
			Language.Get("AchieveTitles_AchieveBlockValues", "MyPageUI"),
			totalDailyLogin,
			maxLoginStreak,
			totalAcquiredLuna,
			stagesPlayed,
			stagesSucceeded
			);
		
		// Get the Ranking block text.
		textBlockRankings.Text = string.Format(
			Language.Get("AchieveTitles_RankingBlockValues", "MyPageUI"),
			highestClassReached,
			highestWeeklyRank,
			highestMonthlyRank,
			highestChallengeRank,
			totalMissionCompleted,
			giveupBoxUsed,
			friendInvites
			);
	}
	
	
	
	
	private void DisplayYourPageInfoInternal(string profileText, int speed, int stealth, int stamina, string[] equipmentiKeys, string characterName, string title, PlayerClass playerClass)
	{
		characterInstance.gameObject.SetActive(true);
		
		// equipmentiKeys is null when the player has no equipment string.
		characterInstance.GetComponent<AgentClothesInstantiater>().LoadCustomAppearance(equipmentiKeys, null);
		
		// Stats are written only when positive, as "+3" for 3. A zero stat keeps the label's
		// earlier text, which DisplayBlankInfo clears.
		if (speed > 0) {
			speedValueLabel.Text = "+" + speed.ToString();
		}
		if (stealth > 0) {
			stealthValueLabel.Text = "+" + stealth.ToString();
		}
		if (stamina > 0) {
			staminaValueLabel.Text = "+" + stamina.ToString();
		}
		
		if (!String.IsNullOrEmpty(characterName)) {
			nameValueLabel.Text = characterName;
		}
		if (!String.IsNullOrEmpty(profileText)) {
			profileValueLabel.Text = profileText;
		}
		
		if (!String.IsNullOrEmpty(title)) {
			playerTitleLabel.Text = title;
		}
		
		// The class label key is "Class" plus the enum's numeric value, looked up in the MyPageUI
		// sheet.
		playerClassLabel.Text = Language.Get("Class" + (int)playerClass, "MyPageUI");
	}
	
	public void ButtonPresent(object sender)
	{}
	public void ButtonAchievements(object sender)
	{}
	
	public void ButtonMail(object sender)
	{}
	public void ButtonDefriend(object sender)
	{}
}
