/*
 * Runs the clothes-changing screen. It spawns a character model, loads the player's appearance
 * behind a retry overlay, and fills two scroll lists from the inventory: one holds every item of
 * the selected type sorted by the chosen key, and the other holds the equipped items. Tapping an
 * item opens the popup coroutine, whose callback checks gender, clears the slots the item covers,
 * equips it, reloads the model and rebuilds the list. currentTab and currentSort persist, so each
 * sort or filter button changes one setting and keeps the other.
 */
using UnityEngine;
using System.Linq;


public class ChangeClothesManager : MonoBehaviour
{
    public	UIButton		BackButton;

    public UIPanel				allClothesPanel;
    public UIScrollList 		allClothesScrollList;
    public GameObject			allClothesSLButtonPrefab;

	public SpriteText			currentStaminaLabel;
	public SpriteText			currentStealthLabel;
	public SpriteText			currentSpeedLabel;
    public UIPanel              currentClothesPanel;
    public UIScrollList         currentClothesScrollList;
    public GameObject           currentClothesSLButtonPrefab;

    public UIButton             sortButton;
    public UIPanel              sortPanel;
    public UIButton             filterButton;
    public UIPanel              filterPanel;

    /// <summary>
    /// Set in Awake to whichever manager woke last; the popup callback rebuilds the list through
    /// it.
    /// </summary>
    private static ChangeClothesManager _instance;
    public static ChangeClothesManager instance
    {
        get { return _instance; }
    }

    public ChangeClothesPopup           changeClothesPopup;

    public GameObject                   characterAnchor;
    public GameObject                   characterPrefab;
    public GameObject                   characterDownloadOverlay;
    public GameObject                   characterDownloadRetry;
    public SpriteText                   characterDownloadLabel;
    [HideInInspector]
    public AgentClothesInstantiater     modelClothes;

    /// <summary>
    /// Filter handlers change only currentTab and sort handlers only currentSort; every rebuild
    /// reads both, so each choice survives the other.
    /// </summary>
    [HideInInspector] public ItemType   currentTab;
    [HideInInspector] public SortType   currentSort;


    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Hides the retry button and shows the overlay before loading, and completion later arrives in
    /// OnLoadPlayerAppearanceComplete. When LoadCurrentPlayerAppearance returns true the label
    /// shows the DownloadRequired text, otherwise LoadingAsset. The sender is unused, which lets
    /// Start pass null.
    /// </summary>
    public void RetryCharacterLoad(object sender)
    {
        characterDownloadRetry.gameObject.SetActive(false);
        characterDownloadOverlay.gameObject.SetActive(true);

        bool justFallback = modelClothes.LoadCurrentPlayerAppearance(OnLoadPlayerAppearanceComplete);
        if (!justFallback)
        {
            characterDownloadLabel.Text = Language.Get("LoadingAsset", "ChangeClothesUI");
        }
        else
        {
            characterDownloadLabel.Text = Language.Get("DownloadRequired", "ChangeClothesUI");
        }
    }

    /// <summary>
    /// On success the overlay and retry button both hide; on failure both show with the failure
    /// text so the player can tap retry.
    /// </summary>
    void OnLoadPlayerAppearanceComplete(bool success)
    {
        characterDownloadRetry.gameObject.SetActive(!success);
        characterDownloadOverlay.gameObject.SetActive(!success);
        if (!success)
        {
            characterDownloadLabel.Text = Language.Get("DownloadFailed", "ChangeClothesUI");
        }
    }

    void Start()
    {
        if (!BackButton.controlIsEnabled)
        {
            BackButton.controlIsEnabled = true;
        }

        // Defaults are set before HeadButton, whose rebuild formats its button captions from them.
        currentSort = SortType.SortRarity;
        currentTab = ItemType.Hair;

        GameObject cpObj = Instantiate(characterPrefab) as GameObject;
        cpObj.transform.parent = characterAnchor.transform;
        cpObj.transform.localPosition = Vector3.zero;
        // modelClothes must be assigned before RetryCharacterLoad, which loads through it; the
        // model sits at the anchor's local origin.
        modelClothes = cpObj.GetComponent<AgentClothesInstantiater>();
        RetryCharacterLoad(null);

        HeadButton();
    }

#region Event Handling

    /// <summary>
    /// Runs the popup with two buttons and a zero timeout, so it waits for a tap; the callback
    /// receives the tapped index, 0 for Cancel and 1 for equip.
    /// </summary>
    public void DoChangeClothingPopup(ChangeClothesButton sender)
    {
        StartCoroutine(changeClothesPopup.DoDialog(0, sender.itemInstance.itemDefinition, sender.itemInstance,new string[]
        {
            Language.Get("Cancel", "CommonStrings"), Language.Get("EquipThisItemBtn", "ChangeClothesUI")
        }, (obj) =>
        {
            if (obj == 0)
            {
                AudioManager.OneShot("GUICancel");
            }
            else
            {
                AudioManager.OneShot("GUIListSelect");
                // An item tied to the other gender only plays a warning and is not equipped; any
                // other gender value passes.
                bool needsGenderChange = false;

                if (sender.itemInstance.gender == ItemGenderType.Male && !PlayerData.instance.characterIsMale)
                {
                    needsGenderChange = true;
                }

                if (sender.itemInstance.gender == ItemGenderType.Female && PlayerData.instance.characterIsMale)
                {
                    needsGenderChange = true;
                }
                if (needsGenderChange)
                {
                    AudioManager.OneShot("GUIWarning");
                    return;
                }
                // The model reload and list rebuild happen only when the equip went through, which
                // keeps the equipped markers in the list current.
                if (TryEquipItemDataInstance(sender.itemInstance))
                {
                    modelClothes.LoadCurrentPlayerAppearance(null);
                    instance.RepopulateList();
                }
            }
        }));
    }

    /// <summary>
    /// Returns the first covered slot in the order bottoms, face, hair, shoes, tops, so an item
    /// covering both tops and bottoms yields Bottoms. Null, or an item covering nothing, yields
    /// Misc, which the caller treats as nothing to do.
    /// </summary>
    private ItemType GetCoverType(ItemData item)
    {
        if (item == null)
        {
            return ItemType.Misc;
        }
        if (item.coversBottom)
        {
	        return ItemType.Bottoms;
        }
        if (item.coversFace)
        {
	        return ItemType.Face;
        }
        if (item.coversHair)
        {
	        return ItemType.Hair;
        }
        if (item.coversShoes)
        {
	        return ItemType.Shoes;
        }
        if (item.coversTop)
        {
	        return ItemType.Tops;
        }
        return ItemType.Misc;
    }

    /// <summary>
    /// Looks up the item currently equipped in a slot by its id. If that item covers another slot,
    /// the first inventory item of the covered slot is equipped. Example: if the current top also
    /// covers bottoms, GetCoverType gives Bottoms and the first bottoms item goes on.
    /// </summary>
    private void EquipFirstItemInInventoryIfNeeded(string id)
    {
        ItemDataInstance test = PlayerData.instance.equipment.GetItemInstance(id);
        ItemType coverType = GetCoverType(test);
        if (coverType != ItemType.Misc)
        {
           PlayerData.instance.equipment.EquipFirstItemInInventory(coverType);
        }
    }

    /// <summary>
    /// Returns false without changes when IsAnyEquipmentCover reports the item's slot as covered,
    /// so the caller skips the reload. Otherwise it refills the slots the outgoing item covered,
    /// then empties every slot the new item covers, then equips the new item in its own slot.
    /// Clearing after the refill matters: a refilled slot that the new item also covers is emptied
    /// again.
    /// </summary>
    private bool TryEquipItemDataInstance(ItemDataInstance item)
    {
        if (PlayerData.instance.equipment.IsAnyEquipmentCover(item.type))
        {
            return false;
        }

        switch (item.type)
        {
            case ItemType.Hair:
                EquipFirstItemInInventoryIfNeeded(PlayerData.instance.equipment.hair);
                break;
            case ItemType.Face:
                break;
            case ItemType.Tops:
                EquipFirstItemInInventoryIfNeeded(PlayerData.instance.equipment.top);
                break;
            case ItemType.Bottoms:
                EquipFirstItemInInventoryIfNeeded(PlayerData.instance.equipment.bottom);
                break;
            case ItemType.Shoes:
                EquipFirstItemInInventoryIfNeeded(PlayerData.instance.equipment.shoes);
                break;
            case ItemType.PropMainHand:
                break;
        }

        if (item.coversFace)
        {
            PlayerData.instance.equipment.Equip(null, ItemType.Face);
        }

        if (item.coversHair)
        {
            PlayerData.instance.equipment.Equip(null, ItemType.Hair);
        }

        if (item.coversBottom)
        {
            PlayerData.instance.equipment.Equip(null, ItemType.Bottoms);
        }

        if (item.coversShoes)
        {
            PlayerData.instance.equipment.Equip(null, ItemType.Shoes);
        }

        if (item.coversTop)
        {
            PlayerData.instance.equipment.Equip(null, ItemType.Tops);
        }

        PlayerData.instance.equipment.Equip(item, item.type);
        return true;
    }

    #endregion

    /// <summary>
    /// Packs equipped items into rows. A new row is made only when the current one is full, and the
    /// last row is added after the loop, so an empty loadout still adds one empty row. With a
    /// four-slot row prefab, six equipped items give rows of 4 and 2.
    /// </summary>
    private void PopulateCurrentClothesScrollList()
    {
        currentClothesScrollList.ClearList(true);
        GameObject currentClothesSLButton = Instantiate(currentClothesSLButtonPrefab) as GameObject;
        ChangeClothesListItem content = currentClothesSLButton.GetComponent<ChangeClothesListItem>();

        foreach (ItemDataInstance item in PlayerData.instance.equipment.inventory)
        {
            if (PlayerData.instance.equipment.IsEquip(item.instanceId))
            {
                if (content.IsLineFull)
                {
                    currentClothesScrollList.AddItem(content.gameObject);

                    currentClothesSLButton = Instantiate(currentClothesSLButtonPrefab) as GameObject;
                    content = currentClothesSLButton.GetComponent<ChangeClothesListItem>();
                }
                content.Add(item.instanceId, item, PlayerData.instance.equipment.IsEquip(item.instanceId));
            }
        }
        currentClothesScrollList.AddItem(content.gameObject);
    }

    public ChangeClothesButton ScrollToItemInList(string ikey)
    {
        // Matching ignores case; the first row holding a matching button is scrolled to and that
        // button is returned, otherwise null.
        ikey = ikey.ToLower();
        for (int i = 0; i < allClothesScrollList.Count; i++)
        {
            ChangeClothesListItem content = (allClothesScrollList.GetItem(i) as MonoBehaviour).GetComponent<ChangeClothesListItem>();
            for (int j = 0; j < content.Items.Length; j++)
            {
                if (content.Items[j] != null && content.Items[j].itemInstance.iKey.ToLower() == ikey)
                {
                    allClothesScrollList.ScrollToItem(allClothesScrollList.GetItem(i), 0.1f);
                    return content.Items[j];
                }
            }
        }
        return null;
    }

    private void PopulateAllClothesScrollList(ItemType type)
    {
        // Captions read currentTab and currentSort while filtering uses the type argument; every
        // caller passes currentTab, so they agree.
        filterButton.Text = string.Format(Language.Get("FilterButton", "ChangeClothesUI"), Language.Get(currentTab.ToString(), "ChangeClothesUI"));
        sortButton.Text = string.Format(Language.Get("SortButton", "ChangeClothesUI"), Language.Get(currentSort.ToString(), "ChangeClothesUI"));

		IOrderedEnumerable<ItemDataInstance> clothesToSort = null;
        // Each sort is descending, and items without an equip effect count as 0, so they land
        // below items with positive stats but above items with negative ones. An unmatched sort
        // leaves clothesToSort null and the list untouched.
        switch (currentSort)
        {
            case SortType.SortRarity:
				clothesToSort = from p in PlayerData.instance.equipment.inventory orderby (p.rarity) descending select p;
                break;
            case SortType.SortSpeed:
				clothesToSort = from p in PlayerData.instance.equipment.inventory orderby ((p.equipEffect == null) ? 0: p.equipEffect.speed) descending select p;
                break;
            case SortType.SortStamina:
				clothesToSort = from p in PlayerData.instance.equipment.inventory orderby ((p.equipEffect == null) ? 0 : p.equipEffect.stamina) descending select p;
                break;
            case SortType.SortStealth:
				clothesToSort = from p in PlayerData.instance.equipment.inventory orderby ((p.equipEffect == null) ? 0 : p.equipEffect.stealth) descending select p;
                break;
            default:
                break;
        }

        if (clothesToSort != null)
        {
            allClothesScrollList.ClearList(true);
            GameObject ChangeClothesSLButton = Instantiate(allClothesSLButtonPrefab) as GameObject;
            ChangeClothesListItem content = ChangeClothesSLButton.GetComponent<ChangeClothesListItem>();
            // Rows are packed as in the equipped list, with the last row always added.
            foreach (ItemDataInstance item in clothesToSort)
            {
                if (item.type == type)
                {
                    if (content.IsLineFull)
                    {
                        allClothesScrollList.AddItem(content.gameObject);
                        ChangeClothesSLButton = Instantiate(allClothesSLButtonPrefab) as GameObject;
                        content = ChangeClothesSLButton.GetComponent<ChangeClothesListItem>();
                    }
					content.Add(item.instanceId, item, PlayerData.instance.equipment.IsEquip(item.instanceId));
                }
            }
            allClothesScrollList.AddItem(content.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds only the all-clothes list with the kept tab and sort; the equipped list refreshes
    /// only in ShowCurrentClothingButton.
    /// </summary>
    public void RepopulateList()
    {
        PopulateAllClothesScrollList(currentTab);
    }

    public void BackButtonTapped(object sender)
    {
        LevelLoader.LoadLevel("MyPage");
    }

    private void ShowCurrentClothingButton(object sender)
	{
        allClothesPanel.Dismiss();
        currentClothesPanel.BringIn();
        PopulateCurrentClothesScrollList();

        // Stats are recalculated before they are read, so the labels match the current loadout.
        PlayerData.instance.CalculateEquipStats();
        currentSpeedLabel.Text = PlayerData.instance.speed.ToString();
        currentStaminaLabel.Text = PlayerData.instance.stamina.ToString();
        currentStealthLabel.Text = PlayerData.instance.stealth.ToString();
    }

    private void ShowAllClothingButton(object sender)
    {
        allClothesPanel.BringIn();
        currentClothesPanel.Dismiss();
    }

    private void SortRarityButton()
    {
        // Each sort handler keeps the current tab, rebuilds, then closes the sort panel.
        currentSort = SortType.SortRarity;
        PopulateAllClothesScrollList(currentTab);
        sortPanel.Dismiss();
    }

    private void SortSpeedButton()
    {
        currentSort = SortType.SortSpeed;
        PopulateAllClothesScrollList(currentTab);
        sortPanel.Dismiss();
    }

    private void SortStealthButton()
    {
        currentSort = SortType.SortStealth;
        PopulateAllClothesScrollList(currentTab);
        sortPanel.Dismiss();
    }

    private void SortStaminaButton()
    {
        currentSort = SortType.SortStamina;
        PopulateAllClothesScrollList(currentTab);
        sortPanel.Dismiss();
    }

    private void FilterButton(object sender)
    {
        filterPanel.BringIn();
    }

    private void SortButton(object sender)
    {
        sortPanel.BringIn();
    }

    private void HeadButton()
    {
        // Each filter handler sets currentTab before rebuilding because the button captions read
        // currentTab, not the argument.
        currentTab = ItemType.Hair;
        PopulateAllClothesScrollList(ItemType.Hair);
        filterPanel.Dismiss();
    }

    private void FaceButton()
	{
        currentTab = ItemType.Face;
        PopulateAllClothesScrollList(ItemType.Face);
        filterPanel.Dismiss();
    }

    private void TopButton()
    {
        currentTab = ItemType.Tops;
        PopulateAllClothesScrollList(ItemType.Tops);
        filterPanel.Dismiss();
    }

    private void BottomButton()
    {
        currentTab = ItemType.Bottoms;
        PopulateAllClothesScrollList(ItemType.Bottoms);
        filterPanel.Dismiss();
    }

    private void ShoesButton()
    {
        currentTab = ItemType.Shoes;
        PopulateAllClothesScrollList(ItemType.Shoes);
        filterPanel.Dismiss();
    }
}
