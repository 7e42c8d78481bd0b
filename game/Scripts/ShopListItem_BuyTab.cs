/*
 * Renders one row of the shop's buy list from a ShopDataEntry and opens the purchase dialog when
 * the row is clicked. SetupDisplay must run first: it stores the entry and fills the key, name and
 * description. It then picks a thumbnail and background and calls UpdateDisplay, which writes
 * every label. Entries of the terra purchase type take a separate path. For them, Update polls the
 * in-app purchase manager each frame until a store product with a matching id supplies a price,
 * then redraws the row.
 */
using UnityEngine;
using BestHTTP;
using System;

public class ShopListItem_BuyTab : MonoBehaviour, IShopListItem {
	public SpriteText nameLabel;
	public SpriteText costLabel;
	public SpriteText descLabel;
	public SpriteText ownedStaticLabel;
	public SpriteText ownedAmountLabel;
	public GameObject thumbnailContainer;
	public PackedSprite bgSprite;
	
	public ShopDataEntry item;
	
	[HideInInspector] public string itemName;
	[HideInInspector] public string itemDesc;
	[HideInInspector] public string itemiKey;
	
	public float defaultDescCharSize = 24;

	/// <summary>
	/// Stays empty until Update finds the store price; while empty, the name label shows only the
	/// item name.
	/// </summary>
	string productPrice = string.Empty;
	
	public string GetiKey() {
		return item == null ? null : item.ikey;
	}
	
	void ShowThumbnail(string resourceName) {
		if (resourceName.Trim() == string.Empty) return; // if there is no iKey, no need to display thumbnail
		
		// Lookup order: first a prefab named exactly after the key. Failing that, non-consumables
		// and the two listed prepaid keys get the equipment prefab, and everything else gets the
		// downloadable one.
		UnityEngine.Object prefab = Resources.Load("ItemThumbnail/" + resourceName);
		// Shadows the item field and is only set when no prefab matched the name directly.
		ItemData item = null;
		if (prefab == null) {
			item = ItemDatabase.Instance.GetItem(resourceName);
			if (item != null && (!item.isConsumable || item.iKey == "continuePrepaid" || item.iKey == "worldUnlockPrepaid"))
				prefab = Resources.Load("ItemThumbnail/specialItemEquipment");
			else
				prefab = Resources.Load("ItemThumbnail/downloadableThumbnail");
		}
		
		if (prefab) {
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = thumbnailContainer.transform;
			go.transform.localPosition = Vector3.zero;
			
			if (go.GetComponent<DownloadableThumbnail>() != null) {
				string thumbnailURL = resourceName;
				// Builds the URL from the key, ignoring case on the scheme check. For example,
				// "img.png" becomes roarAPIUrl + "/img.png", "/img.png" is appended as is, and
				// "http..." is used unchanged.
				if (!thumbnailURL.ToLower().StartsWith("http"))
					thumbnailURL = DefaultRoar.roarAPIUrl + (thumbnailURL.StartsWith("/") ? thumbnailURL : "/" + thumbnailURL);
				
				StartCoroutine(go.GetComponent<DownloadableThumbnail>().DisplayImageFromURL(thumbnailURL, new Vector2(80, 80)));
			} else if (go.GetComponent<ClothesThumbnailDisplay>() != null) {
				go.GetComponent<ClothesThumbnailDisplay>().ShowThumbnail(item);
				go.GetComponent<ClothesThumbnailDisplay>().RescaleThumbnail(100);
			} else 
				go.transform.localScale *= 1.35f;
		}
	}
	
	public void SetupDisplay(object newItem) {
		gameObject.SetActive(true);
		item = (ShopDataEntry)newItem;
		
		if (!item.IsTerraPurchaseType()) {
			itemiKey = item.ikey;
			itemName = item.GetLocalizedName();
			itemDesc = item.GetLocalizedDesc();
			if (!String.IsNullOrEmpty(item.thumbnailIkey))
				ShowThumbnail(item.thumbnailIkey);
			
			if (item.costType == CurrencyType.Luna) {
				bgSprite.PlayAnim ("Luna");
			} else if (item.costType == CurrencyType.Terra) {
				bgSprite.PlayAnim ("Terra");				
			}
		} else {
			// For store purchases the key comes from data, because Update compares this value with
			// the store product ids.
			itemiKey = item.data;
			itemName = item.GetLocalizedName();
			itemDesc = item.GetLocalizedDesc();
			
			ShowThumbnail("itunestera");
			
			bgSprite.PlayAnim ("Luna");						
		}
		
		UpdateDisplay();
	}
	
	public void UpdateDisplay() {
		nameLabel.Text = string.IsNullOrEmpty(productPrice) ? itemName : productPrice + "  " + itemName;
		costLabel.Text = item == null ? string.Empty : ShopManager.PriceString(item);
		
		// Adds a colour tag only when the text has no "[#" tag yet, so repeated redraws do not
		// stack prefixes.
		if (!itemDesc.Contains("[#"))
			itemDesc = "[#00D2FF]" + itemDesc;
		
		descLabel.Text = itemDesc;
		descLabel.characterSize = defaultDescCharSize;
		// Shrinks by 10% of the default size per step until the text fits above the background's
		// bottom or the size is no longer above 10. With a default of 24 the sizes run 24, 21.6,
		// 19.2 and so on down to 12, then 9.6, where the loop stops.
		while (descLabel.UnclippedBottomRight.y + descLabel.transform.localPosition.y < -bgSprite.height && descLabel.characterSize > 10)
			descLabel.SetCharacterSize(descLabel.characterSize - defaultDescCharSize * 0.1f);
		
		if (item.IsTerraPurchaseType()) {
			ownedStaticLabel.Text = Language.Get("OwnedAmount", "ShopUI");
			ownedAmountLabel.Text = PlayerData.instance.terra.ToString();
		} else {
			// The owned count comes from equipment by thumbnail key, but the three currency keys
			// are replaced by the player's balances.
			int ownedItemCount = PlayerData.instance.equipment.GetNumberOfItemByIKey(item.thumbnailIkey);
			if (item.thumbnailIkey == "currencyTerraGachaPrepaid")
				ownedItemCount = PlayerData.instance.terraGashaponPrepaidAmount;
			else if (item.thumbnailIkey == "currencyLuna")
				ownedItemCount = PlayerData.instance.luna;
			else if (item.thumbnailIkey == "currencyTerra")
				ownedItemCount = PlayerData.instance.terra;
			
			// A zero count for a key unknown to the item database blanks both owned labels instead
			// of showing 0.
			if (ownedItemCount == 0 && ItemDatabase.Instance.GetItem(item.thumbnailIkey) == null) {
				ownedAmountLabel.Text = string.Empty;
				ownedStaticLabel.Text = string.Empty;
				return;
			}
			
			ownedStaticLabel.Text = Language.Get("OwnedAmount", "ShopUI");
			ownedAmountLabel.Text = ownedItemCount.ToString();
		}
	}
	
	void Update() {
		if (item.IsTerraPurchaseType()) {
			// The price lookup repeats every frame until it succeeds; after that only the terra
			// balance is refreshed.
			if (string.IsNullOrEmpty(productPrice)) {
				var products = IAPManager.instance.GetDownloadedProducts();
				if (products != null)
					foreach (GoogleSkuInfo skuItem in products)
						if (skuItem.productId == itemiKey) {
							productPrice = skuItem.price;
							UpdateDisplay();
							break;
						}
			}
			
			ownedAmountLabel.Text = PlayerData.instance.terra.ToString();
		}
	}
	
	public void ButtonClick() {
		AudioManager.OneShot("GUIListSelect");
		// Passes the row itself so the dialog can read the entry and the labels' values.
		ShopManager.instance.ShowPurchaseDialog(this);
	}
}
