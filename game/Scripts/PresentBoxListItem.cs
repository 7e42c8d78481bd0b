/*
 * A present box row that can show two presents side by side. DisplayInfo1 and DisplayInfo2 each
 * fill one slot from either a currency gift or an item instance and keep that object in id or id2.
 * DisplayInfo2 also reveals the second slot. ButtonClick and ButtonClick2 accept the stored
 * present by its runtime type, then ask the scene's PresentBoxManager to refresh its list.
 */
using UnityEngine;

public class PresentBoxListItem : MonoBehaviour 
{
	public SpriteText NameLabel;
	public SpriteText DescLabel;
	public SpriteText TimeLabel;
	public ClothesThumbnailDisplay ThumbnailDisplay;

	public SpriteText Name2Label;
	public SpriteText Desc2Label;
	public SpriteText Time2Label;
	public ClothesThumbnailDisplay ThumbnailDisplay2;

	public GameObject SecondItem;

	[HideInInspector]
	public object id;

	[HideInInspector]
	public object id2;

	public string Name
	{
		set
		{
			NameLabel.Text = value;
		}
	}
	public string Description
	{
		set
		{
			DescLabel.Text = value;
		}
	}
	public string Time
	{
		set
		{
			TimeLabel.Text = value;
		}
	}

	public string Name2
	{
		set
		{
			Name2Label.Text = value;
		}
	}
	public string Description2
	{
		set
		{
			Desc2Label.Text = value;
		}
	}
	public string Time2
	{
		set
		{
			Time2Label.Text = value;
		}
	}

	public void DisplayInfo1(PresentBoxCurrencyGift item)
	{
		Name = item.localizedItemName;
		// Reasons that are keys in the PresentBoxUI table are localized; anything else is shown as
		// is.
		if (Language.Has(item.presentReason, "PresentBoxUI")) {
			Description = Language.Get (item.presentReason, "PresentBoxUI");
		} else {
			Description = item.presentReason;
		}
		Time = item.presentTimeGiven;
		id = item;
	}

	public void DisplayInfo1(ItemDataInstance item)
	{
		// Names are cut to 15 characters in Japanese and 26 otherwise, e.g. a 30-character English
		// name keeps its first 26.
		if(Language.CurrentLanguage() == LanguageCode.JA)
		{
			if(item.localizedItemName.Length > 15)
				Name = item.localizedItemName.Substring(0, 15);
			else
				Name = item.localizedItemName;
		}
		else
		{
			if(item.localizedItemName.Length > 26)
				Name = item.localizedItemName.Substring(0, 26);
			else
				Name = item.localizedItemName;
		}

		if (Language.Has(item.presentReason, "PresentBoxUI")) {
			Description = Language.Get (item.presentReason, "PresentBoxUI");
		} else {
			Description = item.presentReason;
		}
		Time = item.presentTimeGiven;
		id = item;
	}

	public void DisplayInfo2(PresentBoxCurrencyGift item)
	{
		Name2 = item.localizedItemName;
		if (Language.Has(item.presentReason, "PresentBoxUI")) {
			Description2 = Language.Get (item.presentReason, "PresentBoxUI");
		} else {
			Description2 = item.presentReason;
		}
		Time2 = item.presentTimeGiven;
		id2 = item;
		// The second slot is revealed only here, so a row filled by DisplayInfo1 alone shows one
		// present.
		SecondItem.SetActive (true);
	}

	public void DisplayInfo2(ItemDataInstance item)
	{
		if(Language.CurrentLanguage() == LanguageCode.JA)
		{
			if(item.localizedItemName.Length > 15)
				Name2 = item.localizedItemName.Substring(0, 15);
			else
				Name2 = item.localizedItemName;
		}
		else
		{
			if(item.localizedItemName.Length > 26)
				Name2 = item.localizedItemName.Substring(0, 26);
			else
				Name2 = item.localizedItemName;
		}

		if (Language.Has(item.presentReason, "PresentBoxUI"))
        {
			Description2 = Language.Get (item.presentReason, "PresentBoxUI");
		}
        else
        {
			Description2 = item.presentReason;
		}
		Time2 = item.presentTimeGiven;
		id2 = item;
		SecondItem.SetActive (true);
	}

	void ButtonClick()
	{
		AudioManager.OneShot("GUIListSelect");
		// Types are compared exactly, so a subclass of either type matches neither branch; the
		// list still refreshes.
		if(id.GetType() == typeof(ItemDataInstance))
		{
			ItemDataInstance dataInstance = (ItemDataInstance)id;
			// Clearing isPresent marks the item as no longer a present. Casino coins are also
			// consumed right away, and then the data is saved.
			dataInstance.isPresent = false;

			if (ShopDataManager.isCasinoCoin(id as ItemData))
			{
				PlayerData.instance.equipment.Consume(dataInstance.instanceId);
			}

			PlayerData.instance.SavePlayerDataToPlayerPrefs();
		}
		else if(id.GetType() == typeof(PresentBoxCurrencyGift))
		{

			((PresentBoxCurrencyGift)id).AcceptPresent(true);
		}

		// The list refreshes only if a PresentBoxManager exists in the scene; otherwise the row
		// stays as it is.
		PresentBoxManager manager = FindObjectOfType<PresentBoxManager>();
		if (manager != null)
		{
			manager.RefreshList();
		}
	}

	void ButtonClick2()
	{
		AudioManager.OneShot("GUIListSelect");
		// Same flow as ButtonClick, for the second slot and id2.
		if(id2.GetType() == typeof(ItemDataInstance))
		{
			ItemDataInstance dataInstance = (ItemDataInstance)id2;
			dataInstance.isPresent = false;

			if (ShopDataManager.isCasinoCoin(id2 as ItemData))
			{
				PlayerData.instance.equipment.Consume(dataInstance.instanceId);
			}

			PlayerData.instance.SavePlayerDataToPlayerPrefs();
		}
		else if(id2.GetType() == typeof(PresentBoxCurrencyGift))
		{
			((PresentBoxCurrencyGift)id2).AcceptPresent(true);
		}
		
		PresentBoxManager manager = FindObjectOfType<PresentBoxManager>();
		if (manager != null)
		{
			manager.RefreshList();
		}
	}
}
