/*
 * Renders one row of the shop's sell list for an owned item instance and handles its selection.
 * SetupDisplay records whether the item is equipped, which is always false for ItemType.Other. It
 * then shows either a prefab thumbnail or a clothes thumbnail and calls UpdateDisplay. A click on
 * an equipped row does nothing beyond the sound. In multiple-selling mode a click toggles the
 * tick, and the row's instanceId is kept in ShopManager.selectedSellItems, capped at
 * ShopManager.selectableItemCount. Otherwise the sell dialog opens for this row.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopListItem_SellTab : MonoBehaviour, IShopListItem
{
	public GameObject consumableThumbnailContainer;
	public ClothesThumbnailDisplay clothesThumbnail;
	public SpriteText isEquippedLabel;
	public SpriteText nameLabel;
	public SpriteText priceLabel;
	
	public float nameLabelFontSize;
	
	bool isEquipped = false; // only clothes can be equipped. Consumable cannot be equipped.

	[HideInInspector] public ItemDataInstance item;

	/// <summary>
	/// The rule is that isChecked is true exactly when this row's instanceId is in
	/// ShopManager.selectedSellItems; the other methods update both together.
	/// </summary>
	public bool isChecked = false;
	public GameObject checkMarkSprite;
	
	public string instanceId
	{
		get { return item.instanceId; }
	}
	
	public ItemType part
	{
		get { return item.itemDefinition.type; }
	}
	
	public string GetiKey() {
		return item == null ? null : item.iKey;
	}
	
	void ShowConsumableThumbnail(string resourceName)
	{
		if(resourceName.Trim() == string.Empty) 
			return; // if there is no iKey, no need to display thumbnail
		
		UnityEngine.Object prefab = Resources.Load("ItemThumbnail/" + resourceName);
		if(prefab)
		{
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = consumableThumbnailContainer.transform;
			go.transform.localPosition = Vector3.zero;
		}
	}

	public void SetupDisplay(object newItem)
	{
		item = (ItemDataInstance)newItem;
		isEquipped = item.itemDefinition.type == ItemType.Other ? false : PlayerData.instance.equipment.IsEquip (item.instanceId);
		
		gameObject.SetActive(true);
		
		if(item.itemDefinition.type == ItemType.Other) 
		{
			ShowConsumableThumbnail(item.itemDefinition.iKey);
		}
		else
		{
			clothesThumbnail.ShowThumbnail(item);
			clothesThumbnail.RescaleThumbnail(120);
		}
		
		UpdateDisplay ();
	}
	
	public void UpdateDisplay() {
		// Every refresh clears the tick and removes the row from the shop's selected
		// list.
		if (isChecked)
			ShopManager.instance.selectedSellItems.Remove(item.instanceId);
		isChecked = false;
		checkMarkSprite.SetActive(isChecked);
		
		isEquippedLabel.gameObject.SetActive(isEquipped);
		nameLabel.Text = item.localizedItemName;
		// Only one reduction step: more than two lines drops the size by 2, otherwise the
		// configured size is restored.
		if (nameLabel.GetDisplayLineCount() > 2)
			nameLabel.SetCharacterSize(nameLabelFontSize - 2);
		else
			nameLabel.SetCharacterSize(nameLabelFontSize);
		priceLabel.Text = ShopManager.PriceString(item.itemDefinition);
	}
	
	public void ButtonClick()
	{
		AudioManager.OneShot("GUIListSelect");
		
		// Equipped items can be neither sold nor ticked.
		if (isEquipped) return;

		if(ShopManager.instance.isMultipleSellingMode)
		{
			if (IsPanelSelectable(isChecked)) {
				isChecked = !isChecked;
				checkMarkSprite.SetActive(isChecked);
				// Called after the flip, so checking adds the row and unchecking removes it.
				ChgangeSelectedItemList();
			}else{
				ShowOverSelectedAlertPopup () ;
			}
			
		}
		else
		{
			ShopManager.instance.ShowSellDialog(this);
		}
	}
	
	public void ChgangeSelectedItemList(){
		if(isChecked){
			ShopManager.instance.selectedSellItems.Add(this.item.instanceId, this);
		}else{
			ShopManager.instance.selectedSellItems.Remove(this.item.instanceId);
		}
	}
	
	public void ShowOverSelectedAlertPopup(){
		// Shows a one-button alert that includes the selection limit; the button only plays a
		// cancel sound.
		StartCoroutine(RunForMoneyDialogBox.instance.DoDialog(0, "選択数オーバー", "一度に売却できるのは"+ ShopManager.selectableItemCount +"個までです", new string[] {Language.Get("Yes", "CommonStrings")}, 
			(int j) =>{ 
				AudioManager.OneShot("GUICancel");
				return; 
			}
			, SpriteText.Anchor_Pos.Middle_Center, SpriteText.Alignment_Type.Center, 350, 525));
	}
	
	public bool IsPanelSelectable(bool isPanelSelected){
		// Passing the current tick state means unticking is always allowed. For example, with a
		// limit of 10 and 10 already selected, an unticked row returns false but a ticked one
		// returns true.
		if (ShopManager.instance.selectedSellItems.Count >= ShopManager.selectableItemCount && !isPanelSelected == true){
			return false;
		}
		return true;
	}
}
