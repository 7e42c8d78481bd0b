/*
 * Shows a screen of the player's titles and records, loaded as an additive scene and then reused.
 * DisplayByLevelName stores the displayed and hidden callbacks in static fields, then either shows
 * the live instance again or loads the level. In the loaded level, Awake registers the instance
 * and Start calls Display. Display turns the scene root on, runs the displayed callback and
 * refreshes every label from PlayerData; Hide turns the root off and runs the hidden callback. The
 * title change panel lists earned titles as buttons, and tapping one stores its localized name as
 * the current title.
 */
using UnityEngine;

public class AchievementsTitlesManager : MonoBehaviour, IAdditiveSceneManager
{
    #region Outlets
    public GameObject sceneRoot;
    #endregion

    #region Private Properties
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is non-null only while the loaded scene exists;
    /// DisplayByLevelName uses it to decide between showing again and loading.
    /// </summary>
    private static IAdditiveSceneManager _instance;
    /// <summary>
    /// Both callbacks are static and replaced on every DisplayByLevelName call, so only the most
    /// recent caller is notified.
    /// </summary>
    private static AdditiveSceneManagerDelegate _hidCallback;
    private static AdditiveSceneManagerDelegate _displayedCallback;

    public SpriteText textBlockAchievements;
    public SpriteText textBlockRankings;

    public SpriteText currentTitleLbl;
    public SpriteText recentTitle1;
    public SpriteText recentTitle2;
    public SpriteText recentTitle3;

    public UIScrollList scrollList;

    public UIPanel titleChangePanel;
    public UIScrollList titlesScrollList;
    public UIButton titlesScrollListItemPrefab;
    #endregion

    #region Public Methods
    public static void DisplayByLevelName(string levelName, AdditiveSceneManagerDelegate onDisplayedCallbackObject, AdditiveSceneManagerDelegate onHidCallbackObject)
    {
        _hidCallback = onHidCallbackObject;
        _displayedCallback = onDisplayedCallbackObject;
        
        if (_instance != null)
        {
            _instance.Display();
        }
        else
        {
            // The scene is not shown during this call: Display runs later from the new instance's
            // Start and uses the callbacks stored above.
            Application.LoadLevelAdditive(levelName);
        }
    }
    #endregion
    
    #region MonoBehaviour Methods
    private void Awake()
    {
        _instance = this;
    }
    
    private void Start()
    {
        Display();
    }
    
    private void OnDestroy()
    {
        _instance = null;
    }
    #endregion
    
    #region IAdditiveSceneManager
    public void Display()
    {
        sceneRoot.SetActive(true);

        // The displayed callback runs before CustomDisplay refreshes the labels.
        if (_displayedCallback != null)
        {
            _displayedCallback();
        }

        CustomDisplay();
    }
    
    public void Hide()
    {
        sceneRoot.SetActive(false);
        
        if (_hidCallback != null)
        {
            _hidCallback();
        }
    }
    #endregion

    private void CustomDisplay()
    {
        currentTitleLbl.Text = PlayerData.instance.currentTitle;
        
        // Up to three recent titles are shown in order; slots with no title are set to empty text,
        // as are all three when the array is null.
        string[] recentlyAcquired = PlayerData.instance.recentlyAcquireTitles;
        
        if (recentlyAcquired != null)
        {
            if (recentlyAcquired.Length > 0)
            {
                recentTitle1.Text = recentlyAcquired[0];
            }
            else
            {
                recentTitle1.Text = string.Empty;
            }
            
            if (recentlyAcquired.Length > 1)
            {
                recentTitle2.Text = recentlyAcquired[1];
            }
            else
            {
                recentTitle2.Text = string.Empty;
            }
            
            if (recentlyAcquired.Length > 2)
            {
                recentTitle3.Text = recentlyAcquired[2];
            }
            else
            {
                recentTitle3.Text = string.Empty;
            }
        }
        else
        {
            recentTitle1.Text = string.Empty;
            recentTitle2.Text = string.Empty;
            recentTitle3.Text = string.Empty;
        }
        
        // 1245:デイリーログインボーナス取得、{0:#,0}累計{1:#,0}日
        // 1246:デイリーログインボーナス取得、連続{0:#,0}日
        // 1247:総合計{0:#,0}ルナを獲得
        // 1248:出走回数：{0:#,0}
        // 1249:成功回数：{0:#,0}
        textBlockAchievements.Text = string.Format(Language.Get("AchieveTitles_AchieveBlockValues", "MyPageUI"), PlayerData.instance.totalDailyLogin.ToString("N0"), PlayerData.instance.maxLoginStreak.ToString("N0"), PlayerData.instance.totalAcquiredLuna.ToString("N0"), PlayerData.instance.stagesPlayed.ToString("N0"), PlayerData.instance.stagesSucceeded.ToString("N0"));
        
        // Each rank arrives as a string and is shown with N0 grouping only when it parses as an
        // int, so null, empty or non-numeric ranks stay blank; for example "12345" becomes
        // "12,345" under a culture that groups with commas.
        string onTheWeeklyRank = string.Empty;
        int onTheWeeklyRankVal;
        
        if (!string.IsNullOrEmpty(PlayerData.instance.highestWeeklyRank) && int.TryParse(PlayerData.instance.highestWeeklyRank, out onTheWeeklyRankVal))
        {
            onTheWeeklyRank = onTheWeeklyRankVal.ToString("N0");
        }
        
        string onTheMonthlyRank = string.Empty;
        int onTheMonthlyRankVal;
        
        if (!string.IsNullOrEmpty(PlayerData.instance.highestMonthlyRank) && int.TryParse(PlayerData.instance.highestMonthlyRank, out onTheMonthlyRankVal))
        {
            onTheMonthlyRank = onTheMonthlyRankVal.ToString("N0");
        }
        
        string onTheChallengeRank = string.Empty;
        int onTheChallengeRankVal;
        
        if (!string.IsNullOrEmpty(PlayerData.instance.highestChallengeRank) && int.TryParse(PlayerData.instance.highestChallengeRank, out onTheChallengeRankVal))
        {
            onTheChallengeRank = onTheChallengeRankVal.ToString("N0");
        }
        
        
        // 1250:週間イベントランキング{0}位入賞
        // 1251:月刊イベントランキング{0}位入賞
        // 1252:鬼ごっこチャレンジ{0:#,0}人抜き
        // 1253:週間クエスト制覇回数：{0:#,0}
        // 1254:ガチャを引いてきた回数：{0}
        // 1255:受け取った招待数：{0}
        textBlockRankings.Text = string.Format(Language.Get("AchieveTitles_RankingBlockValues", "MyPageUI"), onTheWeeklyRank, onTheMonthlyRank, onTheChallengeRank, PlayerData.instance.totalMissionCompleted.ToString("N0"), AchieveClearStageGiveUp.Instance.Counter.ToString("N0"), AchieveInviteFriends.Instance.Counter.ToString("N0"));
    }
    
    /// <summary>
    /// Opens the change panel and refills its list, so titles earned since the last open appear.
    /// </summary>
    public void ChangeTitle(object sender)
    {
        titleChangePanel.BringIn();
        AudioManager.OneShot ("GUIListSelect");
        PopulateChangeTitlesScrollList();
    }
    
    /// <summary>
    /// Closes the panel without changing the title; the change itself happens in NewTitleTapped.
    /// </summary>
    public void AcceptChangeTitle(object sender)
    {
        AudioManager.OneShot ("GUIListSelect");
        titleChangePanel.Dismiss();
    }
    
    public void PopulateChangeTitlesScrollList()
    {
        // Clears the list before adding buttons so each open rebuilds it from the current data.
        titlesScrollList.ClearList(true);
        
        // One button per key in achievementPopupsSeen: the key goes into btn.Data and the
        // localized PlayerTitleNames text becomes the button label.
        string[] _achievements_seen = PlayerData.instance.achievementPopupsSeen.ToArray();

		foreach (string item in _achievements_seen)
        {
			GameObject go = Instantiate(titlesScrollListItemPrefab.gameObject) as GameObject;
            UIButton btn = go.GetComponent<UIButton>();
            btn.AddInputDelegate(NewTitleTapped);
            btn.Text = Language.Get(item, "PlayerTitleNames");
            // currentTitle holds the localized name, not the key, so it is compared with the
            // button text; the current title is drawn in full white and the others in 0.6 gray at
            // 0.6 alpha.
            if (btn.Text == PlayerData.instance.currentTitle) //highlight the currently selected title
            {
                btn.SetColor (new Color(1,1,1,1));
            }
            else
            {
                btn.SetColor (new Color(0.6f,0.6f,0.6f,0.6f));
            }

            btn.Data = item;
            
            titlesScrollList.AddItem(go);
        }

        //make the title buttons display properly
        titlesScrollList.Invoke("ReClipItems",0.1f);
    }
    
    /// <summary>
    /// Input delegate attached to every title button; only TAP events act, so other pointer events
    /// are ignored.
    /// </summary>
    public void NewTitleTapped(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            UIButton btn = (UIButton)ptr.targetObj;  
			string key = btn.Data as string;
			// The key in btn.Data is localized again, so the saved title matches the text that
			// PopulateChangeTitlesScrollList compares for highlighting.
			PlayerData.instance.currentTitle = Language.Get( key, "PlayerTitleNames" );
			currentTitleLbl.Text = PlayerData.instance.currentTitle;
            titleChangePanel.Dismiss();
        }
    }
    
    /// <summary>
    /// Plays the cancel sound and hides the screen, which also fires the hidden callback.
    /// </summary>
    public void BackButtonTapped(object sender)
    {
        AudioManager.OneShot ("GUICancel");
        Hide();
    }
}
