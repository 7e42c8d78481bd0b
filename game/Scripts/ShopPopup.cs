/*
 * Shows a modal shop item popup and returns the tapped button's index to a callback. DoDialog
 * fills the title, message and price, then shows either a consumable thumbnail or clothing stats
 * with rarity. It wires the buttons to OnButtonTap and waits frame by frame for a tap or the
 * timeout. Afterwards it hides the panel and destroys the thumbnails. The result field links the
 * two methods: -1 means no choice yet, and OnButtonTap writes the tapped index.
 */
using UnityEngine;
using System;
using System.Collections;

public class ShopPopup : RunForMoneyItemDetailPopup
{
    public SpriteText 			title;
	public SpriteText 			message_consumable;  // typically contains information about the item to be bought
	public SpriteText 			message_clothing;  // typically contains information about the item to be bought
	public SpriteText 			priceText; 	
	public BTButton[] 			buttons;
    public SpriteText           speedText;
    public SpriteText           staminaText;
    public SpriteText           stealthText;
    public UIProgressBar        rarityBar;
    public SpriteText           rarityLabel;
	public UIPanel 				dialogPanel;
    public GameObject           consumableThumbnailContainer;      
	public ClothesThumbnailDisplay clothesThumbnail;

    private   GameObject                    consumableThumbnailInstance;
    int result = -1;
	
    /// <summary>
    /// Empty or whitespace names are skipped. The prefab is loaded from Resources under
    /// "ItemThumbnail/", placed at the container's origin and doubled in scale.
    /// </summary>
    void ShowConsumableThumbnail(string resourceName)
    {
        if (resourceName.Trim() == string.Empty)
            return;

        var thumbnailPrefab = Resources.Load("ItemThumbnail/" + resourceName);
        if (thumbnailPrefab != null)
        {
            consumableThumbnailInstance = UnityEngine.Object.Instantiate(thumbnailPrefab) as GameObject;

            if (consumableThumbnailInstance)
            {
                consumableThumbnailInstance.transform.parent = consumableThumbnailContainer.transform;
                consumableThumbnailInstance.transform.localPosition = Vector3.zero;
                consumableThumbnailInstance.transform.localScale *= 2;
            }
        }
    }

	public void	OnButtonTap(System.Object sender)
	{
		// The index is found by reference comparison with the sender. An unknown sender logs an
		// error and leaves result unchanged, so the dialog keeps waiting.
		int index = 0;
		bool err = true;
		
		foreach(BTButton iButton in buttons)
		{
			if (iButton == sender)
			{
				err = false;
				break;
			}
			++index;
		}
		if (err)
		{
			Debug.LogError("RunForMoneyDialogBox button not setup properly. Check Buttons array.");
			return;
		}
			
		result = index;
	}
		

    public IEnumerator DoDialog(float timeout, string titleText, string messageText,
                                                ItemDataInstance itemInstance, ItemData itemData, string[] buttonsText, Action<int> f = null) {
		result = -1;
		title.Text = titleText;
		message_clothing.Text = "[#FF0000]" + messageText;
		message_consumable.Text = "[#FF0000]" + messageText;

		// This check must come before the loop below, which indexes buttons by the text count. Any
		// extra buttons keep their previous text and handlers.
		if (buttons.Length < buttonsText.Length)
		{
			Debug.LogError("Error in RunForMoneyDialogBox.cs - recieved buttonsText paramater length exceeds buttons array length");
			yield break;
		}

        priceText.Text = ShopManager.PriceString(itemData);

        if (itemData.isConsumable)
        {
            ShowConsumableThumbnail(itemData.iKey);
            speedText.gameObject.SetActive(false);
            staminaText.gameObject.SetActive(false);
            stealthText.gameObject.SetActive(false);
            message_clothing.gameObject.SetActive(false);
            rarityBar.gameObject.SetActive(false);
            rarityLabel.gameObject.SetActive(false);
            message_consumable.gameObject.SetActive(true);			
        }
        else
        {
            speedText.gameObject.SetActive(true);
            staminaText.gameObject.SetActive(true);
            stealthText.gameObject.SetActive(true);			
            message_clothing.gameObject.SetActive(true);		
            rarityBar.gameObject.SetActive(true);
            rarityLabel.gameObject.SetActive(true);
            message_consumable.gameObject.SetActive(false);
			
			// show stats
			speedText.Text = FormatStatText("StatSpeed", itemData.equipEffect.speed);
			staminaText.Text = FormatStatText("StatStamina", itemData.equipEffect.stamina);
            stealthText.Text = FormatStatText("StatStealth", itemData.equipEffect.stealth);
			
			rarityLabel.Text = "[#00DDFF]" + Language.Get("StatRarity", "MyPageUI") + ":";
            // Rarity divided by 5 maps onto the 0 to 1 bar, so rarity 3 gives 0.6.
            rarityBar.Value = (float)itemData.rarity / 5f;
			
			clothesThumbnail.ShowThumbnail(itemData);
        }		

		for(int i = 0; i < buttonsText.Length; ++i)
		{
			buttons[i].Text = buttonsText[i];
			buttons[i].scriptWithMethodToInvoke = this;
			buttons[i].methodToInvoke = "OnButtonTap";
		}		
		
		dialogPanel.BringIn();
		
		var startTime = Time.realtimeSinceStartup;
		// A timeout of 0 or less waits indefinitely. On timeout result stays -1 and the callback
		// receives -1. realtimeSinceStartup keeps the timeout independent of Time.timeScale.
		while (result == -1 &&  (timeout <= 0.0f || Time.realtimeSinceStartup - startTime < timeout)) {
	    	yield return new WaitForEndOfFrame();
		}
		
		dialogPanel.Dismiss();
        if (consumableThumbnailInstance)
        {
            Destroy(consumableThumbnailInstance);
            consumableThumbnailInstance = null;
        }
		// Clears the clothes thumbnail so the next item starts empty.
		clothesThumbnail.transform.DetachAndDestroyChildren();

		if (f != null)
		    f(result);
	}
}
