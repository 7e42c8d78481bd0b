/*
 * Shows an item detail dialog as a coroutine. It fills the name, description, stats and a spinning
 * thumbnail, labels as many buttons as texts are given, then polls each frame until a tap records
 * a button index or the timeout passes. Taps reach OnButtonTap through the method name wired on
 * each button, and the index goes into the shared result field. Afterwards the panel closes, the
 * thumbnails are removed and the callback receives result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChangeClothesPopup : RunForMoneyItemDetailPopup
{	
	public SpriteText   itemDesc_consumable;
    public SpriteText   itemDesc_clothing;
    public SpriteText	itemName;

    public BTButton[]	buttons;

    public SpriteText   speedValue;
    public SpriteText   staminaValue;
    public SpriteText   stealthValue;
    public SpriteText   speedMod;
    public SpriteText   staminaMod;
    public SpriteText   stealthMod;

    public UIProgressBar    rarityBar;
    public SpriteText       rarityLabel;

    public UIPanel			dialogPanel;

    public GameObject			consumableThumbnailContainer;
    public ClothesThumbnailDisplay clothesThumbnail;


    private GameObject          consumableThumbnailInstance;

    /// <summary>
    /// -1 means no button chosen yet; OnButtonTap stores the tapped index here.
    /// </summary>
    private int				result = -1;

   

    /// <summary>
    /// Blank or whitespace names spawn nothing. Otherwise the prefab under ItemThumbnail is
    /// parented to the container at its origin and doubled in size, and it is kept so the dialog
    /// can destroy it on close.
    /// </summary>
    private void ShowConsumableThumbnail(string resourceName)
    {
        if(resourceName.Trim() == string.Empty)
        {
            return;
        }
        
        consumableThumbnailInstance = Instantiate(Resources.Load("ItemThumbnail/" + resourceName)) as GameObject;
        if(consumableThumbnailInstance)
        {
            consumableThumbnailInstance.transform.parent = consumableThumbnailContainer.transform;
            consumableThumbnailInstance.transform.localPosition = Vector3.zero;
            consumableThumbnailInstance.transform.localScale *= 2.0f;
        }
    }

    /// <summary>
    /// Finds the sender by reference in buttons and stores its position, which ends the DoDialog
    /// wait. A sender not in the array is logged and leaves result unchanged.
    /// </summary>
    public void OnButtonTap(object sender)
    {
        int i = 0;
        bool switchFound = false;
        foreach(BTButton button in buttons)
        {
            if((object)button == sender)
            {
                switchFound = true;
                break;
            }
            i++;
        }
        if(!switchFound)
        {
            Debug.LogError("RunForMoneyDialogBox button not setup properly. Check Buttons array.");
        }
        else
        {
            result = i;
        }
    }

    public IEnumerator DoDialog(float timeout, ItemData itemData, ItemDataInstance itemInstance, string[] buttonsText, System.Action<int> f = null)
    {
        // Resetting first stops a choice from an earlier dialog from ending this wait at once.
        result = -1;
        itemName.Text = itemData.localizedItemName;
        itemDesc_clothing.Text = itemData.localizedItemDescription;
        // Both description labels get the same text; only one stays visible, chosen by whether the
        // item is consumable.
        itemDesc_consumable.Text = itemDesc_clothing.Text;

        // More texts than buttons ends the coroutine without showing the panel or calling the
        // callback.
        if(buttons.Length < buttonsText.Length)
        {
            Debug.LogError("Error in RunForMoneyDialogBox.cs - recieved buttonsText paramater length exceeds buttons array length");
            yield break;
        }

        if (itemData.isConsumable)
        {
            ShowConsumableThumbnail(itemData.iKey);

            speedValue.gameObject.SetActive(false);
            staminaValue.gameObject.SetActive(false);
            stealthValue.gameObject.SetActive(false);

            speedMod.gameObject.SetActive(false);
            staminaMod.gameObject.SetActive(false);
            stealthMod.gameObject.SetActive(false);
            itemDesc_clothing.gameObject.SetActive(false);
            rarityBar.gameObject.SetActive(false);
            rarityLabel.gameObject.SetActive(false);

            itemDesc_consumable.gameObject.SetActive(true);
            SetObjectToSpin(consumableThumbnailContainer, 160.0f, 20.0f);

        }
        else
        {   			
			speedValue.gameObject.SetActive(true);
            staminaValue.gameObject.SetActive(true);
            stealthValue.gameObject.SetActive(true);

            speedMod.gameObject.SetActive(true);
            staminaMod.gameObject.SetActive(true);
            stealthMod.gameObject.SetActive(true);


            itemDesc_clothing.gameObject.SetActive(true);
            rarityBar.gameObject.SetActive(true);
            rarityLabel.gameObject.SetActive(true);

            itemDesc_consumable.gameObject.SetActive(false);
            speedValue.Text = itemData.equipEffect.speed.ToString();
			staminaValue.Text = itemData.equipEffect.stamina.ToString();
			stealthValue.Text = itemData.equipEffect.stealth.ToString();

            // Positive stats get a color tag and a plus sign, negative ones a different tag with
            // ToString supplying the minus, and zero stays untagged; speed 3 becomes [#00FF00]+3.
            if (itemData.equipEffect.speed > 0)
            {
                speedValue.Text = "[#00FF00]+" + speedValue.Text;
            }
            else if (itemData.equipEffect.speed < 0)
            {
                speedValue.Text = "[#FF0000]" + speedValue.Text;
            }
            if(itemData.equipEffect.stamina > 0)
            {
                staminaValue.Text = "[#00FF00]+" + staminaValue.Text;
            }
			else if (itemData.equipEffect.stamina < 0)
			{
				staminaValue.Text = "[#FF0000]" + staminaValue.Text;
			}
            if(itemData.equipEffect.stealth > 0)
            {
                stealthValue.Text = "[#00FF00]+" + stealthValue.Text;
            }
			else if (itemData.equipEffect.stealth < 0)
			{
				stealthValue.Text = "[#FF0000]" + stealthValue.Text;
			}
            int speedChange, stealthChange, staminaChange;
            PlayerData.instance.CalculateEquipDifference(itemData, out speedChange, out stealthChange, out staminaChange);

            // Zero counts as a gain, so no change shows +0 while a drop of 2 shows -2.
            if (speedChange >= 0)
            {
                speedMod.Text = "[#00DDFF]+" + speedChange;
            }
			else if (speedChange < 0)
			{
				speedMod.Text = "[#FF0000]" + speedChange;
			}
            if (staminaChange >= 0)
            {
               staminaMod.Text = "[#00DDFF]+" + staminaChange;
            }
			else if (staminaChange < 0)
			{
				staminaMod.Text = "[#FF0000]" + staminaChange;
			}
			if (stealthChange >= 0)
            {
                stealthMod.Text = "[#00DDFF]+" + stealthChange;
            }
			else if (stealthChange < 0)
			{
				stealthMod.Text = "[#FF0000]" + stealthChange;
			}
            rarityLabel.Text = "[#00DDFF]" + Language.Get("StatRarity", "MyPageUI") + ":";
            // Dividing by 5 maps rarity onto the bar, so rarity 3 fills it to 0.6.
            rarityBar.Value = itemData.rarity / 5.0f;

            clothesThumbnail.ShowThumbnail(itemData, 0);
            SetObjectToSpin(clothesThumbnail.gameObject, 160.0f, 20.0f);

        }

        // Only the first buttonsText.Length buttons are labeled and wired; extra buttons keep
        // whatever they had.
        for(int i = 0; i < buttonsText.Length; i++)
        {
            buttons[i].Text = buttonsText[i];
            buttons[i].scriptWithMethodToInvoke = this;
            buttons[i].methodToInvoke = "OnButtonTap";
        }

        dialogPanel.BringIn();

        //startTime and the check on RealtimeSinceStartup is if we ever want timeout. Set to -1 for none.
        float startTime = Time.realtimeSinceStartup;
        // A positive timeout ends the wait after that many real seconds with result still -1; real
        // time keeps counting even when the time scale is zero.
        while (result == -1 && (timeout <= 0 || Time.realtimeSinceStartup - startTime < timeout))
        {
            yield return new WaitForEndOfFrame();
        }

        dialogPanel.Dismiss();

        if(consumableThumbnailInstance)
        {
            Destroy(consumableThumbnailInstance);
            consumableThumbnailInstance = null;
        }
        // The clothing thumbnail's children are destroyed here, as the consumable instance was
        // above, so the next dialog starts with empty holders.
        clothesThumbnail.transform.DetachAndDestroyChildren(false);
        if (f != null)
        {
            f(result);
        }
    }


}
