/*
 * Base behaviour for a paged leaderboard view. RetrieveBoardData skips the request when the board
 * name is empty, a request is already running, the last fetch was under a second ago, or there is
 * no database user id. Otherwise it asks DefaultRoar's leaderboards for one page. The fetch
 * callback clears the busy state, passes the page to a virtual overload for subclasses, shows the
 * event banner and fills the list. Subclasses choose the board by overriding currentBoard.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Roar.DomainObjects;

public class RankingManager : MonoBehaviour 
{
	public const string NORMAL_EVENT_BOARD = "NormalEvent";
	public const string NORMAL_BOARD = "Normal";
	public const string CHALLENGE_EVENT_BOARD = "ChallengeEvent";
	public const string CHALLENGE_BOARD = "Challenge";

	/// <summary>
	/// Set in OnDestroy so a fetch callback that arrives later returns before touching the
	/// destroyed UI.
	/// </summary>
	protected bool beingDestroyed;
	protected bool rankingsLoadedOnce;
	/// <summary>
	/// True from the moment a request is sent until its callback runs. While it is set, further
	/// requests are ignored.
	/// </summary>
	protected bool alreadyFetchingBoard;
protected virtual string currentBoard {
		get {
			return RankingManager.NORMAL_BOARD;
		}
	}
		
	public UIPanel panel;
	public UIScrollList rankingList;
	public UIButton moreButton;
	public UIButton topButton;
	public UIButton prizesButton;
	public GameObject loadingCircle;

	public RankingEventBannerView eventBanner;
	
	public GameObject rankingRowPrefab;

	public RankingCellView userRanking;
	
	/// <summary>
	/// Pages start at 1. ButtonScrollToTop resets to this value and ButtonMore advances it.
	/// </summary>
	protected int currentRankingPage = 1;
	public int rankingsPerPage = 20;

	/// <summary>
	/// This is static, so every RankingManager shares one throttle window. Its start value of -100
	/// leaves the first fetch unthrottled.
	/// </summary>
	private static float lastRetrievalTime = -100.0f;

	void OnDestroy()
	{
		this.beingDestroyed = true;
	}
	
	protected virtual void Start()
	{
		if(this.moreButton != null)
		{
			this.moreButton.scriptWithMethodToInvoke = this;
		}

		if(this.moreButton != null)
		{
			this.moreButton.methodToInvoke = "ButtonMore";
		}

		if(this.topButton != null)
		{
			this.topButton.scriptWithMethodToInvoke = this;
		}
		
		if(this.topButton != null)
		{
			this.topButton.methodToInvoke = "ButtonScrollToTop";
		}
		
		if(this.prizesButton != null)
		{
			this.prizesButton.scriptWithMethodToInvoke = this;
		}

		if(this.prizesButton != null)
		{
			this.prizesButton.methodToInvoke = "ButtonShowPrizes";
		}
	}
	
	public virtual void RetrieveBoardData()
	{
		if( currentBoard == string.Empty )
			return;
		
		if(this.alreadyFetchingBoard == false)
		{
			// The throttle applies only after one load has finished. Example: loaded at t=10.0, a
			// call at 10.6 differs by 0.6, which is under 1, so it is ignored. A call at 11.2 goes
			// ahead.
			if(this.rankingsLoadedOnce == true && (Time.realtimeSinceStartup - RankingManager.lastRetrievalTime) < 1)
			{
				return;
			}
				
			// The timestamp is set before the user id check, so a call with no id still starts a
			// new one-second window.
			RankingManager.lastRetrievalTime = Time.realtimeSinceStartup;
			
			if( string.IsNullOrEmpty(PlayerData.instance.db_User_id))
			{
				return;
			}
				
			// From here the flag and the loading circle are cleared only by
			// OnRoarFetchLeaderboardComplete.
			this.alreadyFetchingBoard = true;
			this.loadingCircle.gameObject.SetActive(true);

			// using the id from the Database table rather than the Leader Board. 
			DefaultRoar.Instance.Leaderboards.FetchBoard(SyncManager.appVersion, this.currentBoard, this.rankingsPerPage, this.currentRankingPage, PlayerData.instance.db_User_id,Language.CurrentLanguage() == LanguageCode.JA ? "JA":"EN", OnRoarFetchLeaderboardComplete);

		}
	}
	
	public virtual void ButtonScrollToTop()
	{
		// The more button is shown again because a short page hides it.
		this.moreButton.gameObject.SetActive(true);
		this.currentRankingPage = 1;
		this.RetrieveBoardData();
		// The scroll position resets right after the request is sent, before the new rows arrive.
		this.rankingList.ScrollPosition = 0;
	}
	
	public virtual void ButtonMore()
	{
		// The page number goes up even when RetrieveBoardData returns early. The new page replaces
		// the rows shown; it is not appended to them.
		this.currentRankingPage++;
		this.RetrieveBoardData();

	}

	public virtual void ButtonShowPrizes()
	{

	}
	
	void DisplayEventInfo(LeaderboardData data)
	{
		if(this.eventBanner == null)
			return;

		if( this.eventBanner.eventTitle != null && !string.IsNullOrEmpty(data.eventText))
			this.eventBanner.eventTitle.Text = data.eventText;
				
		if( this.eventBanner.eventDate != null && !string.IsNullOrEmpty(data.eventDate1))
			this.eventBanner.eventDate.Text = "" + data.eventDate1 + " - " + data.eventDate2;
		
		if( this.eventBanner.eventBanner != null && !string.IsNullOrEmpty(data.eventImage))
		{
			// Strings of up to 200 characters are treated as an image URL. Longer ones are decoded
			// as base64 image data at 256 by 64.
			if( data.eventImage.Length <= 200 )
			{
				Debug.Log("RankingManager_DisplayImageFromURL");

				this.StartCoroutine(this.eventBanner.DisplayImageFromURL(data.eventImage));
			}
			else
			{
				Debug.Log("RankingManager_DisplayBase64EncodedImage");

				this.eventBanner.DisplayBase64EncodedImage(data.eventImage,256,64);
				Debug.Log("RankingManager_DisplayBase64EncodedImage END");
			}
		}
	}
	
	void OnRoarFetchLeaderboardComplete(Roar.CallbackInfo<LeaderboardData> info)
	{
		if(this.beingDestroyed)
		{
			return;
		}
		this.loadingCircle.gameObject.SetActive(false);
		this.alreadyFetchingBoard = false;
		this.rankingsLoadedOnce = true;
		
		// Any other code, or null data, leaves the old rows in place, although the busy flag and
		// the loading circle are already reset.
		if(info.code == 200 && info.data != null)
		{
			IList<LeaderboardEntry> scores = DefaultRoar.Instance.Leaderboards.GetLeaderboard(this.currentBoard, currentRankingPage);
			if (scores != null)
			{
				// The subclass hook runs before PopulateScrollList removes the player's own entry,
				// so overrides can still see that entry.
				OnRoarFetchLeaderboardComplete(info.data, scores);
				
				DisplayEventInfo(info.data);
				// A page shorter than rankingsPerPage is treated as the last page. For example, 13
				// entries against 20 per page hides the more button. The count includes the
				// player's entry.
				if(scores.Count < this.rankingsPerPage && this.moreButton != null )
				{
					this.moreButton.gameObject.SetActive(false);
				}
				
				PopulateScrollList(scores);				
			}
		}
	}
	
	protected virtual void OnRoarFetchLeaderboardComplete(LeaderboardData data, IList<LeaderboardEntry> list)
	{
		
	}

	protected void PopulateScrollList(IList<LeaderboardEntry> list)
	{
		if( currentBoard == string.Empty )
			return;
		
		if( list == null )
			return;
			
		rankingList.ClearList(true);
				
		// Add User Score to Top
		if(list.Count > 0 && list[list.Count - 1].player_id == PlayerData.instance.db_User_id)
		{
			LeaderboardEntry playerData = list[list.Count - 1];
			
			// A rank of zero or below shows "-". N0 adds group separators according to the current
			// culture, so 1234 can show as "1,234".
			string rank = playerData.rank <= 0 ? "-" : playerData.rank.ToString("N0");
			
			userRanking.SetData(playerData.player_id, PlayerData.instance.characterName, PlayerData.instance.currentClass, playerData.value.ToString("N0"), rank, PlayerData.instance.stagesSucceeded.ToString(), PlayerData.instance.platinumResults.ToString(), PlayerData.instance.totalMissionCompleted.ToString(), PlayerData.instance.totalAcquiredLuna.ToString("N0"), PlayerData.instance.currentLevel.ToString(), true);
			
			// The entry is removed from the list passed in, so it is not shown again among the
			// ordinary rows.
			list.RemoveAt(list.Count - 1);
		}
		else
		{
			// When the page has no entry for the player, the header row shows placeholders instead
			// of the player's stats.
			userRanking.SetData(PlayerData.instance.db_User_id, PlayerData.instance.characterName, PlayerData.instance.currentClass, "-", "-", "0", "0", "0", "0", "1", true);
		}

			
		foreach(LeaderboardEntry entry in list)
		{
				string strClass = this.GetLeaderboardExtraValue(entry.properties, "highest_class_reached").Trim();
				
				PlayerClass pc;
				// An empty class falls back to F. Any other text must exactly match a PlayerClass
				// name, or Enum.Parse throws.
				if (string.IsNullOrEmpty(strClass)) pc = PlayerClass.F;
				else if (strClass.Trim() == string.Empty) pc = PlayerClass.F;
				else pc = (PlayerClass) System.Enum.Parse(typeof(PlayerClass), strClass);
				
				GameObject dashboxOB = Instantiate(this.rankingRowPrefab) as GameObject;
				RankingCellView rankingCellView = dashboxOB.GetComponent<RankingCellView>();

		 		int cumulativeLunaOfDBUser = 0;
		    	// If the value cannot be parsed, TryParse sets it to 0, so a missing
		    	// cumulative_luna shows as "0".
		    	int.TryParse(this.GetLeaderboardExtraValue(entry.properties, "cumulative_luna") , out cumulativeLunaOfDBUser);
		        string cumulativeLunaOfDBUserString = cumulativeLunaOfDBUser.ToString("N0");
				
				rankingCellView.SetData(entry.player_id, this.GetLeaderboardExtraValue(entry.properties, "player_name"),
				                        pc,entry.value.ToString("N0"),entry.rank <= 0 ? "-" : entry.rank.ToString(),this.GetLeaderboardExtraValue(entry.properties, "stages_succeeded"), 
				                        this.GetLeaderboardExtraValue(entry.properties, "platinum_results"),
				                        this.GetLeaderboardExtraValue(entry.properties, "total_missions_completed"),
										cumulativeLunaOfDBUserString, 
				                        this.GetLeaderboardExtraValue(entry.properties, "currentLevel"),false);
		
				rankingList.AddItem(dashboxOB);
		}
		// ReClipItems is called by name one second after the rows are added.
		rankingList.Invoke("ReClipItems",1);
	}
	
	protected string GetLeaderboardExtraValue(IList<LeaderboardExtraProperties> properties, string ikey)
	{
		// The first property with a matching key wins. A missing key returns an empty string.
		foreach(LeaderboardExtraProperties prop in properties)
		{
			if(prop.ikey == ikey)
				return prop.value;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Returns F for every input; tryPoints is not read.
	/// </summary>
	public static PlayerClass GetClassByPoints(double tryPoints)
	{

		return PlayerClass.F;
	}
}
