/*
 * Runs the gashapon (prize capsule) screen, which is loaded as an additive scene. The screen has
 * three tabs: a free play, a Luna-priced play and a Terra-priced play. Tab selection sets
 * selectedGashaponLevel, and the play buttons read it. They check funds and confirm through
 * dialogBox, then call LunaGashapon or TerraGashapon, which roll, grant and charge every play at
 * once and save. Each of those then starts a timed coroutine that plays the reveal effects and
 * ends in a Finish method that shows the winnings. _isRaffleInProgress stays true from the
 * confirmed play until the result dialog is closed, so taps are ignored throughout the whole run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GashaponManager : MonoBehaviour, IAdditiveSceneManager
{
    /// <summary>
    /// Task id looked up in LocalTaskDatabase for the Luna pool's cost and reward ids. The free
    /// play also draws from this pool.
    /// </summary>
    public const string lunaGashapon = "gashaponbronze";
    /// <summary>
    /// Task id looked up in LocalTaskDatabase for the Terra pool's cost and reward ids.
    /// </summary>
    public const string terraGashapon = "gashaponsilver";

    public GameObject sceneRoot;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so DisplayByLevelName can tell whether the scene is
    /// already loaded.
    /// </summary>
    private static IAdditiveSceneManager _instance;

    /// <summary>
    /// Static so the callbacks survive until the additive scene has loaded and its Start calls
    /// Display.
    /// </summary>
    private static AdditiveSceneManagerDelegate _hidCallback;
    private static AdditiveSceneManagerDelegate _displayedCallback;

    // Gashapon panel UI items
    public UIPanel framePanelLuna;
    public UIPanel topBGPanelLuna;
    public UIPanel bottomBGPanelLuna;
    public UIPanel framePanelTerra;
    public UIPanel topBGPanelTerra;
    public UIPanel bottomBGPanelTerra;
    public UIPanel whiteoutPanel;
    public UIRadioBtn tab01;
    public SpriteText tab01NormalTxt;
    public SpriteText tab01DisabledTxt;
    public UIRadioBtn tab02;
    public SpriteText tab02NormalTxt;
    public SpriteText tab02DisabledTxt;
    public UIRadioBtn tab03;
    public SpriteText lunaValue;
    public SpriteText terraValue;
    public SpriteText exchangeValue;
    public UIButton playGashaponBtn;
    public UIButton playGashaponBtnSingle;
    public UIButton playGashapon10Btn;
    public GameObject prepaidTerraIcon;
    public GameObject prepaidLunaIcon;
    public SpriteText prepaidAmountLbl;

    public SpriteText playGashaponDetailsLbl;

    // Gashapon panel UI data
    private enum gashaponLevel { none = 0, free, luna, terra };

    /// <summary>
    /// The tab the play buttons act on. It is set by CustomDisplay, by the Tab methods and by
    /// SwitchToTab3_Tutorial.
    /// </summary>
    private gashaponLevel selectedGashaponLevel;

    public GashaponWinningPopup winningPopup;
    public GashaponWinningList winningList;

    /// <summary>
    /// Reveal effect prefabs, one array per tier. Both reveal coroutines pick a random entry from
    /// the array matching _sfxRarity, so each array used needs at least one entry.
    /// </summary>
    public GameObject[] terraFXPrefabRarity1;
    public GameObject[] terraFXPrefabRarity2;
    public GameObject[] terraFXPrefabRarity3;
    public GameObject[] terraFXPrefabRarity4;
    public GameObject[] terraFXPrefabRarity5;
    public RunForMoneyDialogBox dialogBox;
    /// <summary>
    /// Set true by FinishLunaGashapon and false when a run starts. It stops the coroutine and
    /// SkipLuna from finishing the same run twice.
    /// </summary>
    private bool _skipLuna = false;

    /// <summary>
    /// Terra counterpart of _skipLuna, set by FinishTerraGashapon and cleared when a run starts.
    /// </summary>
    private bool _skipTerra = false;
    /// <summary>
    /// Tells SkipLuna and SkipTerra which kind of run is active, so only the matching skip handler
    /// acts.
    /// </summary>
    private bool _doingLunaGashapon;
    private bool _doCost;
    /// <summary>
    /// Last item granted in the current run. It is what the single-item reveal and the winning
    /// popup show.
    /// </summary>
    private ItemData _itemToGrant;
    /// <summary>
    /// Reveal effect instance. It is destroyed by the coroutine, or by the Finish method when the
    /// run is skipped.
    /// </summary>
    private GameObject _sfxGO;
    /// <summary>
    /// Temporary camera that holds the spinning item during DoShowItem. It is tracked so a skip can
    /// destroy it mid-animation.
    /// </summary>
    private GameObject _showItemGO;
    /// <summary>
    /// Play count confirmed in a ten-play dialog. Single plays leave it at 0, and Finish resets it.
    /// Any value above 1 makes Finish show the list instead of the single popup.
    /// </summary>
    private int _numPlays;
    private bool _isRaffleInProgress;
    /// <summary>
    /// Highest target rarity rolled in the current run, starting at 1. It picks which effect tier
    /// the reveal uses, and both Finish methods reset it.
    /// </summary>
    private int _sfxRarity = 1;

    /// <summary>
    /// Every item granted in the current run, in roll order. It is replaced with a new list at the
    /// start of each run and passed to winningList for multi-plays.
    /// </summary>
    private List<ItemData> _itemList = new List<ItemData>();

    // Use this for initialization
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

    /// <summary>
    /// Stores both callbacks before displaying. If the scene is not loaded yet, Display runs later
    /// from the new scene's Start, and the callbacks must already be in place when it fires.
    /// </summary>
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
            Application.LoadLevelAdditive(levelName);
        }
    }

    /// <summary>
    /// Activates the scene root and fires the displayed callback before CustomDisplay picks the
    /// starting tab.
    /// </summary>
    public void Display()
    {
        sceneRoot.SetActive(true);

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

    /// <summary>
    /// Forces the Terra tab and enables all three tabs whatever the player's tickets. CustomDisplay
    /// would instead disable tabs that have no tickets.
    /// </summary>
    public void SwitchToTab3_Tutorial()
    {
        selectedGashaponLevel = gashaponLevel.terra;

        tab01.Value = selectedGashaponLevel == gashaponLevel.free;
        tab02.Value = selectedGashaponLevel == gashaponLevel.luna;
        tab03.Value = selectedGashaponLevel == gashaponLevel.terra;

        tab01.controlIsEnabled = true;
        tab01NormalTxt.gameObject.SetActive(true);
        tab01DisabledTxt.gameObject.SetActive(false);

        tab02.controlIsEnabled = true;
        tab02NormalTxt.gameObject.SetActive(true);
        tab02DisabledTxt.gameObject.SetActive(false);

        tab03.controlIsEnabled = true;

        Tab03Text();
        UpdateCurrencyText();
    }

    /// <summary>
    /// Picks the starting tab in priority order. Free is chosen while freeGashaponTicket &gt; 0,
    /// otherwise Luna while lunaGashaponTicket &gt; 0, otherwise Terra. For example, with 0 free
    /// tickets and 2 Luna tickets the Luna tab opens.
    /// </summary>
    private void CustomDisplay()
    {
        if (PlayerData.instance.freeGashaponTicket <= 0)
        {
            selectedGashaponLevel = gashaponLevel.luna;

            if (PlayerData.instance.lunaGashaponTicket <= 0)
            {
                selectedGashaponLevel = gashaponLevel.terra;
            }
        }
        else
        {
            selectedGashaponLevel = gashaponLevel.free;
        }

        tab01.Value = selectedGashaponLevel == gashaponLevel.free;
        tab02.Value = selectedGashaponLevel == gashaponLevel.luna;
        tab03.Value = selectedGashaponLevel == gashaponLevel.terra;

        // The free and Luna tabs are disabled, and show their disabled label, whenever their
        // ticket count is zero or less. The Terra tab is always enabled.
        if (PlayerData.instance.freeGashaponTicket <= 0)
        {
            tab01.controlIsEnabled = false;
            tab01NormalTxt.gameObject.SetActive(false);
            tab01DisabledTxt.gameObject.SetActive(true);
        }
        else
        {
            tab01.controlIsEnabled = true;
            tab01NormalTxt.gameObject.SetActive(true);
            tab01DisabledTxt.gameObject.SetActive(false);
        }

        if (PlayerData.instance.lunaGashaponTicket <= 0)
        {
            tab02.controlIsEnabled = false;
            tab02NormalTxt.gameObject.SetActive(false);
            tab02DisabledTxt.gameObject.SetActive(true);
        }
        else
        {
            tab02.controlIsEnabled = true;
            tab02NormalTxt.gameObject.SetActive(true);
            tab02DisabledTxt.gameObject.SetActive(false);
        }

        tab03.controlIsEnabled = true;


        // selectedGashaponLevel is never none here, because the code above always assigns one of
        // the other three values.
        switch (selectedGashaponLevel)
        {
            case gashaponLevel.none:
                break;
            case gashaponLevel.free:
                Tab01Text();
                break;
            case gashaponLevel.luna:
                Tab02Text();
                break;
            case gashaponLevel.terra:
                Tab03Text();
                break;
            default:
                break;
        }

        UpdateCurrencyText();
    }

    /// <summary>
    /// The free tab shows only the single-play button; there is no ten-play option and no prepaid
    /// indicator.
    /// </summary>
    private void Tab01Text()
    {
        playGashaponBtn.Text = Language.Get("FreeGashaponBtn", "GashaponUI");
        playGashaponBtnSingle.Text = Language.Get("FreeGashaponBtn", "GashaponUI");
        playGashaponDetailsLbl.Text = Language.Get("FreeGashaponExplanation", "GashaponUI");
        playGashaponBtn.gameObject.SetActive(false);
        playGashaponBtnSingle.gameObject.SetActive(true);
        playGashapon10Btn.gameObject.SetActive(false);
        prepaidLunaIcon.gameObject.SetActive(false);
        prepaidTerraIcon.gameObject.SetActive(false);
        prepaidAmountLbl.gameObject.SetActive(false);
    }

    public void Tab01()
    {
        selectedGashaponLevel = gashaponLevel.free;
        AudioManager.OneShot("GUIListSelect");
        Tab01Text();
    }

    private void Tab02Text()
    {
        playGashaponBtn.Text = Language.Get("LunaGashaponBtn", "GashaponUI");
        // The explanation text takes the current Luna cost as its format argument, so it follows
        // the task data.
        playGashaponDetailsLbl.Text = string.Format(Language.Get("LunaGashaponExplanation", "GashaponUI"),
            GetLunaGashaponCost().ToString());
        playGashaponBtn.gameObject.SetActive(true);
        playGashaponBtnSingle.gameObject.SetActive(false);
        playGashapon10Btn.gameObject.SetActive(true);
        prepaidLunaIcon.gameObject.SetActive(false);
        prepaidAmountLbl.gameObject.SetActive(false);
        prepaidTerraIcon.gameObject.SetActive(false);
        UpdateCurrencyText();
    }

    public void Tab02()
    {
        selectedGashaponLevel = gashaponLevel.luna;
        AudioManager.OneShot("GUIListSelect");
        Tab02Text();
    }

    private void Tab03Text()
    {
        playGashaponBtn.Text = Language.Get("TerraGashaponBtn", "GashaponUI");
        // The Terra explanation is formatted with the current Terra cost. This tab also shows the
        // prepaid icon and count, which UpdateCurrencyText fills in.
        playGashaponDetailsLbl.Text = string.Format(Language.Get("TerraGashaponExplanation", "GashaponUI"),
            GetTerraGashaponCost().ToString());
        playGashaponBtn.gameObject.SetActive(true);
        playGashaponBtnSingle.gameObject.SetActive(false);
        playGashapon10Btn.gameObject.SetActive(true);
        prepaidAmountLbl.gameObject.SetActive(true);
        prepaidTerraIcon.gameObject.SetActive(true);
        prepaidLunaIcon.gameObject.SetActive(false);
        UpdateCurrencyText();
    }

    public void Tab03()
    {
        selectedGashaponLevel = gashaponLevel.terra;
        AudioManager.OneShot("GUIListSelect");
        Tab03Text();
    }

    /// <summary>
    /// Returns false with no message while a dialog is already open, which also stops a second
    /// confirmation from stacking. Luna needs at least one Luna ticket and a balance of at least
    /// one play's cost. Terra passes if any prepaid plays remain, even when the Terra balance is
    /// below the cost. Each failure shows its own warning dialog and sound.
    /// </summary>
    private bool HaveEnoughToPlay(gashaponLevel level)
    {
        if (dialogBox.IsDoingDialog())
            return false;
        if (level == gashaponLevel.luna)
        {
            if (PlayerData.instance.lunaGashaponTicket <= 0)
            {
                StartCoroutine(dialogBox.DoDialog(0f, Language.Get("LunaTerraCantPlayMsg", "GashaponUI"),
                    Language.Get("LunaLimitCantPlayMsg", "GashaponUI"), new string[1] { Language.Get("Ok", "CommonStrings") },
                    null, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
                AudioManager.OneShot("GUIWarning");
                return false;
            }

            if (PlayerData.instance.luna < GetLunaGashaponCost())
            {
                // Luna not big enough for the gacha
                StartCoroutine(dialogBox.DoDialog(0f,
                                               Language.Get("NotEnoughLuna_Title", "GashaponUI"),
                                               Language.Get("NotEnoughLuna_Msg", "GashaponUI"),
                                               new string[1] { Language.Get("Ok", "CommonStrings") }, null,
                                               SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
                                               350f, 525f));
                AudioManager.OneShot("GUIWarning");
                return false;
            }
        }
        else if (level == gashaponLevel.terra)
        {
            if (PlayerData.instance.terraGashaponPrepaidAmount <= 0 && PlayerData.instance.terra < GetTerraGashaponCost())
            {
                // Terra not big enough for the gacha
                StartCoroutine(dialogBox.DoDialog(0f,
                                               Language.Get("NotEnoughTerra_Title", "GashaponUI"),
                                               Language.Get("NotEnoughTerra_Msg", "GashaponUI"),
                                               new string[1] { Language.Get("Ok", "CommonStrings") }, null,
                                               SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center,
                                               350f, 525f));
                AudioManager.OneShot("GUIWarning");
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Integer division, so partial plays are dropped. For example, 3500 Luna at a cost of 1000
    /// gives 3.
    /// </summary>
    private int LunaPlaysAvailable()
    {
        return PlayerData.instance.luna / GetLunaGashaponCost();
    }

    private int TerraPlaysAvailable()
    {
        // Prepaid plays are added on top of what the balance buys. For example, 2 prepaid plus 7
        // Terra at a cost of 3 gives 2 + 2 = 4.
        return PlayerData.instance.terraGashaponPrepaidAmount + PlayerData.instance.terra / GetTerraGashaponCost();
    }

    public void PlayGashapon10Tapped(object sender)
    {
        AudioManager.OneShot("GUIListSelect");
        // Ignores taps during a run. The free tab has no ten-play option.
        if (_isRaffleInProgress)
        {
            return;
        }
        if (selectedGashaponLevel == gashaponLevel.free)
        {
            return;
        }

        if (selectedGashaponLevel == gashaponLevel.luna)
        {
            if (HaveEnoughToPlay(gashaponLevel.luna))
            {
                // The count is capped at 10 and then at the Luna ticket count. For example, a
                // balance worth 12 plays with 4 tickets yields 4.
                int numPlays = LunaPlaysAvailable();
                if (numPlays > 10)
                {
                    numPlays = 10;
                }
                if (numPlays > PlayerData.instance.lunaGashaponTicket)
                {
                    numPlays = PlayerData.instance.lunaGashaponTicket;
                }
                _numPlays = numPlays;
                // When the count is not exactly 10, the text key gets an "n" suffix. The amount
                // shown is the count multiplied by the per-play cost.
                StartCoroutine(dialogBox.DoDialog(0f,
                    Language.Get("Gashapon", "CommonStrings"),
                    string.Format(Language.Get(
                        string.Concat("ConfirmLunaGashapon10", (numPlays != 10 ? "n" : string.Empty)), "GashaponUI"),
                        numPlays, numPlays * GetLunaGashaponCost()),
                    new string[2] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
                     obj =>
                     {
                         if (obj == 1)
                         {
                             // The flag is set only once the player picks Yes (button index 1). No
                             // leaves the state untouched.
                             _isRaffleInProgress = true;
                             LunaGashapon(true, numPlays);
                             UpdateCurrencyText();
                         }
                     }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
                // luna ten x confirmation popup
            }
        }
        else if (selectedGashaponLevel == gashaponLevel.terra)
        {
            if (HaveEnoughToPlay(gashaponLevel.terra))
            {
                // Capped at 10, counting prepaid plays as available. Terra has no ticket limit.
                int numPlays = TerraPlaysAvailable();
                if (numPlays > 10)
                {
                    numPlays = 10;
                }
                // Copied to the field so FinishTerraGashapon can decide between the list and the
                // single popup after the run.
                _numPlays = numPlays;
                // terra ten x confirmation popup
                StartCoroutine(dialogBox.DoDialog(0f,
                   Language.Get("Gashapon", "CommonStrings"),
                   string.Format(Language.Get(
                       string.Concat("ConfirmTerraGashapon10", (numPlays != 10 ? "n" : string.Empty)), "GashaponUI"), numPlays,
                       numPlays * GetTerraGashaponCost()),
                   new string[2] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
                    obj =>
                    {
                        if (obj == 1)
                        {
                            _isRaffleInProgress = true;
                            TerraGashapon(true, numPlays);
                            UpdateCurrencyText();
                        }
                    }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
            }
        }
    }

    public void PlayGashaponTapped(object sender)
    {
        AudioManager.OneShot("GUIListSelect");
        if (_isRaffleInProgress)
        {
            return;
        }
        // The free play runs through LunaGashapon with doCost false, which draws from the Luna
        // pool and sets the free ticket to 0. Tab 1 is disabled at once to match.
        if (selectedGashaponLevel == gashaponLevel.free)
        {
            if (PlayerData.instance.freeGashaponTicket > 0)
            {
                _isRaffleInProgress = true;
                LunaGashapon(false);
                tab01.controlIsEnabled = false;
                tab01NormalTxt.gameObject.SetActive(false);
                tab01DisabledTxt.gameObject.SetActive(true);
            }
        }
        else if (selectedGashaponLevel == gashaponLevel.luna)
        {
            if (HaveEnoughToPlay(gashaponLevel.luna))
            {
                string gachaCost = string.Format(Language.Get("LunaPriceTag", "CommonStrings"), GetLunaGashaponCost());
                // luna single confirmation popup
                StartCoroutine(dialogBox.DoDialog(0f,
                    Language.Get("Gashapon", "CommonStrings"),
                    string.Format(Language.Get("ConfirmLunaGashapon", "GashaponUI"),
                        gachaCost),
                    new string[2] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
                     obj =>
                     {
                         if (obj == 1)
                         {
                             _isRaffleInProgress = true;
                             LunaGashapon(true);
                         }
                     }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
            }
        }
        else if (selectedGashaponLevel == gashaponLevel.terra)
        {
            if (HaveEnoughToPlay(gashaponLevel.terra))
            {
                string gachaCost = null;
                // With prepaid plays left, the price tag shows one prepaid play instead of the
                // Terra cost. This matches TerraGashapon, which spends prepaid plays first.
                if (PlayerData.instance.terraGashaponPrepaidAmount > 0)
                {
                    gachaCost = string.Format(Language.Get("TerraGachaPrepaidPriceTag", "CommonStrings"), 1);
                }
                else
                {
                    gachaCost = string.Format(Language.Get("TerraPriceTag", "CommonStrings"), GetTerraGashaponCost());
                }
                // terra single confirmation popup
                StartCoroutine(dialogBox.DoDialog(0f,
  Language.Get("Gashapon", "CommonStrings"),
  string.Format(Language.Get("ConfirmTerraGashapon", "GashaponUI"),
      gachaCost),
  new string[2] { Language.Get("No", "CommonStrings"), Language.Get("Yes", "CommonStrings") },
   obj =>
   {
       if (obj == 1)
       {
           _isRaffleInProgress = true;
           TerraGashapon(true);
       }
   }, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350f, 525f));
            }
        }
    }

    /// <summary>
    /// Refreshes the balance labels. The prepaid count label is only updated while the Terra tab is
    /// selected.
    /// </summary>
    public void UpdateCurrencyText()
    {
        lunaValue.Text = PlayerData.instance.luna.ToString("N0");
        terraValue.Text = PlayerData.instance.terra.ToString("N0");

        if (selectedGashaponLevel == gashaponLevel.terra)
        {
            prepaidAmountLbl.Text = "x" + PlayerData.instance.terraGashaponPrepaidAmount;
        }

        int numPlays = 0;
        if (selectedGashaponLevel == gashaponLevel.luna)
        {
            numPlays = LunaPlaysAvailable();
        }
        else if (selectedGashaponLevel == gashaponLevel.terra)
        {
            numPlays = TerraPlaysAvailable();
        }
    }

    /// <summary>
    /// Falls back to 3 when the Terra task is missing. The task is looked up on every call, so
    /// callers always see current data.
    /// </summary>
    public int GetTerraGashaponCost()
    {
        LocalTask localTask = LocalTaskDatabase.Instance.GetItem(terraGashapon);
        return (localTask == null ? 3 : localTask.terraCost);
    }

    /// <summary>
    /// Rolls, grants and charges all plays at once, before any animation starts. A times value
    /// below 1 is raised to 1. overridePossibleRewards replaces the task's reward list, and
    /// autoSave false leaves the final save to the caller.
    /// </summary>
    public void TerraGashapon(bool doCost, int times = 1, string[] overridePossibleRewards = null, bool autoSave = true)
    {
        if (times < 1) times = 1;


        _isRaffleInProgress = true;

        string[] itemsPossible;
        if (overridePossibleRewards != null)
        {
            itemsPossible = overridePossibleRewards;
        }
        else
        {
            LocalTask localTask = LocalTaskDatabase.Instance.GetItem(terraGashapon);

            // Returning here leaves _isRaffleInProgress set and starts no animation.
            if (localTask == null)
            {
                Debug.LogError("The Terra Gashapon task does not exist!");
                return;
            }

            itemsPossible = localTask.itemRewardIds;
        }

        _skipLuna = _skipTerra = false;
        _doCost = doCost;
        _doingLunaGashapon = false;

        // The loop runs with delayPlayerPrefsSave raised and lowers it afterwards, before the
        // optional single save.
        PlayerData.instance.delayPlayerPrefsSave = true;
        _itemList = new List<ItemData>();

        for (int i = 0; i < times; i++)
        {
            if (itemsPossible == null || itemsPossible.Length == 0)
            {
                Debug.LogError("The Terra Gashapon task does not award any items!");

                // An empty or missing reward list grants this fixed item key for each play.
                _itemToGrant = ItemDatabase.Instance.GetItem("bottoms022denimshortblue");
            }
            else
            {
                // Terra target rarity split: a roll below 0.8 gives 3 (80%), below 0.95 gives 4
                // (15%), and anything else gives 5 (5%). A roll of 0.9, for example, targets
                // rarity 4.
                int targetRarity = 3;
                float randomRoll = Random.value;
                if (randomRoll < 0.8f)
                {
                    targetRarity = 3;
                }
                else if (randomRoll < 0.95f)
                {
                    targetRarity = 4;
                }
                else
                {
                    targetRarity = 5;
                }

                // Keeps the highest tier rolled in the run, so a ten-play with one rarity-5 roll
                // plays the tier-5 effect.
                if (_sfxRarity < targetRarity)
                {
                    _sfxRarity = targetRarity;
                }

                List<ItemData> itemListToPickFrom = new List<ItemData>();
                List<ItemData> preferredItemList = new List<ItemData>();

                foreach (var itemID in itemsPossible)
                {
                    var tickedItem = ItemDatabase.Instance.GetItem(itemID);
                    if (tickedItem == null)
                        continue;

                    // Gender-specific items that do not match the player's character are dropped.
                    // Consumables are kept whatever their gender.
                    if (tickedItem.isConsumable == false)
                    {
                        if (tickedItem.gender == ItemGenderType.Male && PlayerData.instance.characterIsMale == false)
                        {
                            continue;
                        }
                        else if (tickedItem.gender == ItemGenderType.Female && PlayerData.instance.characterIsMale == true)
                        {
                            continue;
                        }
                    }

                    if (tickedItem != null)
                        itemListToPickFrom.Add(tickedItem);

                    // Item rarity is rounded to the nearest integer before comparing, so 3.4
                    // counts as 3.
                    if (tickedItem != null && Mathf.RoundToInt(tickedItem.rarity) == targetRarity)
                    {
                        preferredItemList.Add(tickedItem);
                    }
                }

                //If we have some item that match rarity roll, use that first. otherwise pick any from the possible.
                if (preferredItemList.Count <= 0)
                {
                    // When no item matches the rolled rarity, any eligible item is picked
                    // uniformly. This means the rarity roll only biases the pick.
                    _itemToGrant = itemListToPickFrom[Random.Range(0, itemListToPickFrom.Count)];
                }
                else
                {
                    _itemToGrant = preferredItemList[Random.Range(0, preferredItemList.Count)];
                }
            }

            // Each prize is granted as a present box stamped with the local time of the grant.
            PlayerData.instance.GrantPresentBox(_itemToGrant, "TerraRafflePresent", DateTime.Now.ToString("yyyy-MM-dd H:mm"));
            _itemList.Add(_itemToGrant);

            if (_doCost)
            {
                // Prepaid plays are used up one per play before the Terra balance is touched. Once
                // prepaid reaches 0, DecreaseTerra is passed the negated cost for each remaining
                // play.
                if (PlayerData.instance.terraGashaponPrepaidAmount > 0)
                {
                    PlayerData.instance.terraGashaponPrepaidAmount--;
                }
                else 
                {
                    PlayerData.instance.DecreaseTerra(-GetTerraGashaponCost());
                }
            }

            GoogleAnalytics.ReportTerraRaffle(_itemToGrant.iKey);
        }


        PlayerData.instance.delayPlayerPrefsSave = false;

        if (autoSave)
        {
            PlayerData.instance.SavePlayerDataToPlayerPrefs();
        }

        UpdateCurrencyText();
        // Started by name, so the coroutine can also be stopped by name. SkipTerra instead stops
        // all coroutines.
        StartCoroutine("DoTerraGashapon", times);
    }

    private IEnumerator DoTerraGashapon(int times)
    {
        // Input is blocked for the 1.5 seconds while the interstitial panels come in, then
        // released so the skip can be tapped.
        UIManager.instance.blockInput = true;
        ShowFullScreenInterstitial(true);
        yield return new WaitForSeconds(1.5f);
        UIManager.instance.blockInput = false;

        AudioManager.OneShot("RaffleSE");
        // _sfxRarity at or below 1 uses tier 1, values 2 to 4 use their own tier, and anything
        // higher uses tier 5.
        if (_sfxRarity <= 1)
        { 
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity1[UnityEngine.Random.Range(0, terraFXPrefabRarity1.Length)]);
        }
        else if (_sfxRarity == 2)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity2[UnityEngine.Random.Range(0, terraFXPrefabRarity2.Length)]);
        }
        else if (_sfxRarity == 3)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity3[UnityEngine.Random.Range(0, terraFXPrefabRarity3.Length)]);
        }
        else if (_sfxRarity == 4)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity4[UnityEngine.Random.Range(0, terraFXPrefabRarity4.Length)]);
        }
        else
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity5[UnityEngine.Random.Range(0, terraFXPrefabRarity5.Length)]);
        }

        yield return new WaitForSeconds(0.5f);

        topBGPanelTerra.Dismiss();
        bottomBGPanelTerra.Dismiss();

        // Waits one second less than the effect's destroyTime, which also puts the whiteout before
        // that time. The effect is then destroyed here.
        yield return new WaitForSeconds(_sfxGO.GetComponent<SM_destroyThisTimedCS>().destroyTime - 1f);

        whiteoutPanel.BringIn();
        // Two frames pass after the whiteout is brought in before the effect object is destroyed.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Destroy(_sfxGO);
        _sfxGO = null;
        yield return new WaitForSeconds(0.5f);

        // Only a single play gets the spinning item reveal. Multi-plays go straight to the list.
        if (times == 1)
        {
            yield return StartCoroutine(DoShowItem(_itemToGrant));
            yield return new WaitForSeconds(1.33f);
        }

        // After a skip, FinishTerraGashapon has already run and set _skipTerra, so it is not run a
        // second time.
        if (!_skipTerra)
        {
            FinishTerraGashapon();
        }
    }

    /// <summary>
    /// Shared end of a Terra run, reached either from the coroutine or from SkipTerra. It removes
    /// any leftover effect or reveal camera and leaves the whiteout up behind the result dialog.
    /// The dialog's close callback dismisses the interstitial and whiteout and clears
    /// _isRaffleInProgress, so taps stay blocked until then.
    /// </summary>
    private void FinishTerraGashapon()
    {
        if (_sfxGO != null)
        {
            Destroy(_sfxGO);
            _sfxGO = null;
        }

        if (_showItemGO != null)
        {
            Destroy(_showItemGO);
            _showItemGO = null;
        }

        topBGPanelTerra.Dismiss();
        bottomBGPanelTerra.Dismiss();
        whiteoutPanel.BringIn();
        _skipTerra = true;
        _sfxRarity = 1;
        UpdateCurrencyText();
        // Calling Tab03 reselects the Terra tab and refreshes its texts and labels, and it also
        // plays the tab select sound.
        Tab03();
        
        if (_numPlays > 1)
        {
            StartCoroutine(winningList.DoDialog(0f, _itemList ,
             obj =>
             {
                 DismissFullScreenInterstitial(true);
                 whiteoutPanel.Dismiss();
                 _isRaffleInProgress = false;
             }));
        }
        else
        {
            // A single play shows _itemToGrant, which is the only item granted in that run.
            StartCoroutine(winningPopup.DoDialog(0f, _itemToGrant,
                obj =>
                {
                    DismissFullScreenInterstitial(true);
                    whiteoutPanel.Dismiss();
                    _isRaffleInProgress = false;
                }));

        }

        _numPlays = 0;

        // If the game flag asks for it, a full sync is requested after every finished run.
        if (Game.instance.fullSyncAfterGacha)
        {
            Game.instance.needSync = true;
        }
    }

    /// <summary>
    /// Acts only during a Terra run that has not finished yet. StopAllCoroutines ends the reveal
    /// and any DoShowItem it was waiting on before the run is finished directly.
    /// </summary>
    public void SkipTerra(object sender)
    {
        if (!_skipTerra && !_doingLunaGashapon)
        {
            StopAllCoroutines();
            FinishTerraGashapon();
        }
    }

    /// <summary>
    /// Falls back to 1000 when the Luna task is missing.
    /// </summary>
    public int GetLunaGashaponCost()
    {
		LocalTask localTask = LocalTaskDatabase.Instance.GetItem(lunaGashapon);
        return (localTask == null ? 1000 : localTask.lunaCost);
    }

    /// <summary>
    /// Used for both the paid Luna play and the free play. The difference is doCost: a paid play
    /// spends a Luna ticket and the cost per play, while a free play sets freeGashaponTicket to 0.
    /// Every play is rolled and granted before the animation starts, and the result is always
    /// saved.
    /// </summary>
    public void LunaGashapon(bool doCost, int times = 1, string[] overridePossibleRewards = null)
    {
        if (times < 1) times = 1;

        _isRaffleInProgress = true;

        string[] itemsPossible;
        if (overridePossibleRewards != null)
        {
            itemsPossible = overridePossibleRewards;
        }
        else
        {
            LocalTask localTask = LocalTaskDatabase.Instance.GetItem(lunaGashapon);

            if (localTask == null)
            {
                Debug.LogError("The Luna Gashapon task does not exist!");
                return;
            }

            itemsPossible = localTask.itemRewardIds;
        }


        _skipLuna = _skipTerra = false;
        _doCost = doCost;
        _doingLunaGashapon = true;

        PlayerData.instance.delayPlayerPrefsSave = true;
        _itemList = new List<ItemData>();

        for (int i = 0; i < times; i++)
        {
            if (itemsPossible == null || itemsPossible.Length == 0)
            {
                Debug.LogError("The Terra Gashapon task does not award any items!");

                _itemToGrant = ItemDatabase.Instance.GetItem("bottoms022denimshortblue");
            }
            else
            {
                // Luna target rarity split: below 0.40 gives 1 (40%), below 0.85 gives 2 (45%),
                // below 0.95 gives 3 (10%), and anything else gives 4 (5%). A roll of 0.5, for
                // example, targets rarity 2.
                int targetRarity = 1;
                float randomRoll = Random.value;
                if (randomRoll < 0.40f)
                {
                    targetRarity = 1;
                }
                else if (randomRoll < 0.85f)
                {
                    targetRarity = 2;
                }
                else if (randomRoll < 0.95f)
                {
                    targetRarity = 3;
                }
                else
                {
                    targetRarity = 4;
                }
                if (_sfxRarity < targetRarity)
                {
                    _sfxRarity = targetRarity;
                }

                List<ItemData> itemListToPickFrom = new List<ItemData>();

                foreach (var itemID in itemsPossible)
                {
                    var tickedItem = ItemDatabase.Instance.GetItem(itemID);
                    if (tickedItem == null)
                        continue;

                    if (tickedItem.isConsumable == false)
                    {
                        if (tickedItem.gender == ItemGenderType.Male && PlayerData.instance.characterIsMale == false)
                        {
                            continue;
                        }
                        else if (tickedItem.gender == ItemGenderType.Female && PlayerData.instance.characterIsMale == true)
                        {
                            continue;
                        }
                    }

                    // Unlike the Terra pool, only items whose rounded rarity equals the target are
                    // eligible, with no fallback to other rarities.
                    if (tickedItem != null && Mathf.RoundToInt(tickedItem.rarity) == targetRarity)
                    {
                        itemListToPickFrom.Add(tickedItem);
                    }
                }

                // If no eligible item has the rolled rarity, the run stops. The state is saved and
                // reset, _isRaffleInProgress is cleared and no animation plays. Plays already
                // granted earlier in the loop stay granted and charged.
                if (itemListToPickFrom.Count <= 0)
                {
                    PlayerData.instance.delayPlayerPrefsSave = false;
                    PlayerData.instance.SavePlayerDataToPlayerPrefs();
                    UpdateCurrencyText();
                    _sfxRarity = 1;
                    _numPlays = 0;
                    _isRaffleInProgress = false;
                    return;
                }

                _itemToGrant = itemListToPickFrom[Random.Range(0, itemListToPickFrom.Count)];
            }

            PlayerData.instance.GrantPresentBox(_itemToGrant, "LunaRafflePresent", DateTime.Now.ToString("yyyy-MM-dd H:mm"));
            _itemList.Add(_itemToGrant);

            // Each paid play spends one Luna ticket and passes the negated cost to IncreaseLuna.
            if (_doCost)
            {
                GoogleAnalytics.ReportLunaRaffle(_itemToGrant.iKey);
                PlayerData.instance.lunaGashaponTicket--;
                PlayerData.instance.IncreaseLuna(-GetLunaGashaponCost());
            }
            else
            {
                GoogleAnalytics.ReportFreeRaffle(_itemToGrant.iKey);
                // The ticket is set to 0 rather than decremented, so any number of free tickets is
                // consumed by one free play.
                PlayerData.instance.freeGashaponTicket = 0;
            }
        }

        PlayerData.instance.delayPlayerPrefsSave = false;
        PlayerData.instance.SavePlayerDataToPlayerPrefs();
        UpdateCurrencyText();
        // Started by name like the Terra coroutine. The reveal effects are drawn from the same
        // tier arrays as Terra, chosen by _sfxRarity.
        StartCoroutine("DoLunaGashapon", times);
    }

    private IEnumerator DoLunaGashapon(int times)
    {
        // Same timeline as the Terra reveal, except that the Luna panels are used and there is a
        // fixed 6.75 second wait before the whiteout.
        UIManager.instance.blockInput = true;
        ShowFullScreenInterstitial(false);
        yield return new WaitForSeconds(1.5f);
        UIManager.instance.blockInput = false;

        AudioManager.OneShot("RaffleSE");

        if (_sfxRarity <= 1)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity1[UnityEngine.Random.Range(0, terraFXPrefabRarity1.Length)]);
        }
        else if (_sfxRarity == 2)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity2[UnityEngine.Random.Range(0, terraFXPrefabRarity2.Length)]);
        }
        else if (_sfxRarity == 3)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity3[UnityEngine.Random.Range(0, terraFXPrefabRarity3.Length)]);
        }
        else if (_sfxRarity == 4)
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity4[UnityEngine.Random.Range(0, terraFXPrefabRarity4.Length)]);
        }
        else
        {
            _sfxGO = (GameObject)Instantiate(terraFXPrefabRarity5[UnityEngine.Random.Range(0, terraFXPrefabRarity5.Length)]);
        }


        yield return new WaitForSeconds(0.5f);

        topBGPanelLuna.Dismiss();
        bottomBGPanelLuna.Dismiss();
        yield return new WaitForSeconds(6.75f);

        whiteoutPanel.BringIn();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Destroy(_sfxGO);
        _sfxGO = null;
        yield return new WaitForSeconds(0.5f);

        if (times == 1)
        {
            yield return StartCoroutine(DoShowItem(_itemToGrant));
            yield return new WaitForSeconds(1.33f);
        }

        // After a skip, FinishLunaGashapon has already run, so the coroutine does not call it
        // again.
        if (!_skipLuna)
        {
            FinishLunaGashapon();
        }
    }

    /// <summary>
    /// Luna counterpart of FinishTerraGashapon. It cleans up, reselects the Luna tab through Tab02,
    /// and shows either the list or the single popup. The popup's close callback releases
    /// _isRaffleInProgress.
    /// </summary>
    private void FinishLunaGashapon()
    {
        if (_sfxGO != null)
        {
            Destroy(_sfxGO);
            _sfxGO = null;
        }

        if (_showItemGO != null)
        {
            Destroy(_showItemGO);
            _showItemGO = null;
        }

        topBGPanelLuna.Dismiss();
        bottomBGPanelLuna.Dismiss();
        whiteoutPanel.BringIn();
        _skipLuna = true;
        _sfxRarity = 1;
        UpdateCurrencyText();
        Tab02();

        if (_numPlays > 1)
        {
            StartCoroutine(winningList.DoDialog(0f, _itemList,
             obj =>
             {
                 DismissFullScreenInterstitial(false);
                 whiteoutPanel.Dismiss();
                 _isRaffleInProgress = false;
             }));
        }
        else
        {
            StartCoroutine(winningPopup.DoDialog(0f, _itemToGrant,
                obj =>
                {
                    DismissFullScreenInterstitial(false);
                    whiteoutPanel.Dismiss();
                    _isRaffleInProgress = false;
                }));
        }

        _numPlays = 0;
        if (Game.instance.fullSyncAfterGacha)
        {
            Game.instance.needSync = true;
        }
    }

    /// <summary>
    /// Acts only during a Luna run, including a free play, that has not finished yet.
    /// </summary>
    public void SkipLuna(object sender)
    {
        if (!_skipLuna && _doingLunaGashapon)
        {
            StopAllCoroutines();
            FinishLunaGashapon();
        }
    }

    /// <summary>
    /// Brings in the frame and both background panels of the chosen variant. The reveal coroutines
    /// later dismiss the background panels on their own, and the frame stays until the result
    /// dialog closes.
    /// </summary>
    public void ShowFullScreenInterstitial(bool terraVersion)
    {
        if (terraVersion)
        {
            framePanelTerra.BringIn();
            topBGPanelTerra.BringIn();
            bottomBGPanelTerra.BringIn();
        }
        else
        {
            framePanelLuna.BringIn();
            topBGPanelLuna.BringIn();
            bottomBGPanelLuna.BringIn();
        }
    }


    public void DismissFullScreenInterstitial(bool terraVersion)
    {
        if (terraVersion)
        {
            framePanelTerra.Dismiss();
            topBGPanelTerra.Dismiss();
            bottomBGPanelTerra.Dismiss();
        }
        else
        {
            framePanelLuna.Dismiss();
            topBGPanelLuna.Dismiss();
            bottomBGPanelLuna.Dismiss();
        }
    }

    public void BackButtonTapped(object sender)
    {
        AudioManager.OneShot("GUICancel");
        Hide();
    }

    /// <summary>
    /// Passes two page addresses to Constants.OpenURL.
    /// </summary>
    public void ShowCurrentPrizesPage(object sender)
    {
        Constants.OpenURL(
            "http://prizes.example/sp/gacha/gacha_list_head_en.html",
            "http://prizes.example/sp/gacha/gacha_list_head.html"
        );
    }

    /// <summary>
    /// Shows the won item spinning in front of a temporary camera. The camera is placed far from
    /// the scene origin, renders at depth 999 and clears only depth, so the item draws over the
    /// current view. The item grows from 0.01 to 10 times scale in 1 second while turning 1440
    /// degrees (four turns) over 2.25 seconds. It then shrinks to zero over 1 second, and the
    /// camera is destroyed along with everything parented to it. The tweens ignore the time scale.
    /// </summary>
    private IEnumerator DoShowItem(ItemData item)
    {
        if (item.isConsumable)
        {
            // Consumables load their acquirable-object prefab under the item's key, and the spin
            // and scale are applied to its world mesh child.
            GameObject itemParentGO = InstantiateEntity("ItemAcquirableObjectPrefabs/" + item.iKey).gameObject;
            GameObject itemGO = itemParentGO.GetComponent<EntityAcquirableObject>().worldMeshGameObject;

            GameObject tmpCamera = new GameObject("TempCamera");
            // Stored before the animation so a skip can destroy the camera mid-reveal. It is
            // cleared here before the normal destroy.
            _showItemGO = tmpCamera;
            Camera camera = tmpCamera.AddComponent<Camera>();
            camera.depth = 999;
            camera.farClipPlane = 20;
            camera.fieldOfView = 50;
            camera.clearFlags = CameraClearFlags.Depth;
            camera.transform.rotation = Quaternion.identity;

            tmpCamera.transform.position = new Vector3(-5000, -1000, 5000);
            itemParentGO.transform.parent = tmpCamera.transform;

            itemGO.transform.localPosition = Vector3.zero;
            itemGO.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
            itemGO.transform.localRotation = Quaternion.Euler(20, 0, 0);

            itemParentGO.transform.localRotation = Quaternion.Euler(0, 180f, 0);
            itemParentGO.transform.localScale = Vector3.one;
            itemParentGO.transform.localPosition = Vector3.forward * 15f;

            if (itemGO.animation) itemGO.animation.Stop();

            iTween.RotateAdd(itemParentGO, iTween.Hash("amount", new Vector3(0, 1440, 0), "time", 2.25f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart));
            iTween.ScaleTo(itemGO, iTween.Hash("scale", Vector3.one * 10, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart));

            yield return new WaitForSeconds(2.25f);

            iTween.ScaleTo(itemGO, iTween.Hash("scale", Vector3.zero, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart));

            yield return new WaitForSeconds(1);

            _showItemGO = null;
            Destroy(tmpCamera);
        }
        else
        {
            // Other items use a thumbnail prefab inside a rotator and scaler pair, so the spin and
            // the scale tweens act on separate transforms.
            GameObject itemRotatorGO = new GameObject("ItemRotator");
            GameObject itemScalerGO = new GameObject("ItemScaler");
            GameObject itemGO = Instantiate(Resources.Load<GameObject>("ItemThumbnail/specialItemEquipment"), Vector3.zero, Quaternion.identity) as GameObject;
            itemGO.GetComponent<ClothesThumbnailDisplay>().ShowThumbnail(item, -1);
            GameObject tmpCamera = new GameObject("TempCamera");
            _showItemGO = tmpCamera;
            Camera camera = tmpCamera.AddComponent<Camera>();
            camera.depth = 999;
            camera.farClipPlane = 20;
            camera.fieldOfView = 50;
            camera.clearFlags = CameraClearFlags.Depth;
            camera.transform.rotation = Quaternion.identity;

            itemRotatorGO.transform.parent = tmpCamera.transform;
            itemScalerGO.transform.parent = itemRotatorGO.transform;

            itemGO.transform.parent = itemScalerGO.transform;

            itemRotatorGO.transform.localRotation = Quaternion.Euler(0, 180f, 0);
            itemRotatorGO.transform.localScale = Vector3.one;
            itemRotatorGO.transform.localPosition = Vector3.forward * 10f;
            itemScalerGO.transform.localRotation = Quaternion.identity;
            itemScalerGO.transform.localScale = Vector3.one;
            itemScalerGO.transform.localPosition = Vector3.zero;

            // The camera is moved after its children are parented, so they move with it and keep
            // their local offsets.
            tmpCamera.transform.position = new Vector3(-10000, -10000, 10000);

            iTween.RotateAdd(itemRotatorGO, iTween.Hash("amount", new Vector3(0, 1440, 0), "time", 2.25f, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart));
			itemScalerGO.transform.localScale = new Vector3(.01f, .01f, .01f);
            iTween.ScaleTo(itemScalerGO, iTween.Hash("scale", Vector3.one * 10, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart));

            yield return new WaitForSeconds(2.25f);

            iTween.ScaleTo(itemScalerGO, iTween.Hash("scale", Vector3.zero, "time", 1, "islocal", true, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutQuart));

            yield return new WaitForSeconds(1);

            _showItemGO = null;
            Destroy(tmpCamera);
        }
    }

    #region Utility

    /// <summary>
    /// Loads the prefab at the given Resources path, instantiates it and returns its Entity
    /// component. GetComponent returns null when the instance has no Entity.
    /// </summary>
    private Entity InstantiateEntity(string resourcePath)
    {
        GameObject go = Instantiate(Resources.Load<GameObject>(resourcePath)) as GameObject;
        Entity entity = go.GetComponent<Entity>();
        return entity;
    }

    #endregion
}
