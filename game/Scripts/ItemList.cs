/*
 * Fills a fixed row of ItemButton slots in order and gives each filled slot a thumbnail.
 * Consumables get a per-item prefab; other items get a shared equipment display.
 */
using UnityEngine;

public class ItemList : MonoBehaviour
{
	/// <summary>
	/// The index of the next free slot, which is also the number of filled slots.
	/// </summary>
	private int itemCount = 0;
	
	public ItemButton[] Items = null;
	
	public bool IsLineFull
	{
		get
		{
			return itemCount >= Items.Length;
		}
	}
	
	/// <summary>
	/// Adding to a full row logs an error and does nothing.
	/// </summary>
	public void Add(string itemIkey, int count, ItemData itemData, ItemButtonTappedDelegate onButtonTappedCallback)
	{
		if (IsLineFull == true)
		{
			Debug.LogError("List Item has max items in line already. You cannot add more");
			return;
		}

		Items[itemCount].name = "weaponScrollList_" + itemIkey;
		Items[itemCount].iKey = itemIkey;
		Items[itemCount].gameObject.SetActive(true);
	
		Items[itemCount].itemLabelText = itemData.localizedItemName;

		// Callers that pass 0 get the label "x0".
		Items[itemCount].numberLabelText = "x"+count;
		Items[itemCount].onTappedDelegate = onButtonTappedCallback;

		GameObject thumbnailInstance = null;

		if (itemData.isConsumable == true)
		{
			// A blank iKey gets no thumbnail, and neither does a consumable with no prefab at
			// ItemThumbnail/<iKey>.
			if(itemIkey.Trim() != string.Empty)
			{
				Object itemThumbnail;

				itemThumbnail= Resources.Load("ItemThumbnail/" + itemIkey);
				
				if(itemThumbnail != null)
				{
					thumbnailInstance = Instantiate(itemThumbnail) as GameObject;
					thumbnailInstance.transform.parent = Items[itemCount].transform;

					Vector3 pos = Vector3.zero;
					pos.x = Items[itemCount].centerX;
					pos.y = Items[itemCount].centerY;
					// A z of -60 places the thumbnail at a fixed depth in front of the button.
					pos.z = -60;
					thumbnailInstance.transform.localPosition = pos;
				}
			}
		}
		else
		{
			if (itemIkey.Trim () != string.Empty) {
				Object modularObject = Resources.Load ("ItemThumbnail/specialItemEquipment");

				if (modularObject != null) {
					thumbnailInstance = Instantiate (modularObject)as GameObject;
					thumbnailInstance.transform.parent = Items [itemCount].transform;
					thumbnailInstance.transform.localPosition = Vector3.zero;

					thumbnailInstance.GetComponent<ClothesThumbnailDisplay> ().ShowThumbnail (itemData, 0);
					// The target width is 1.5 × centerX; with the default of 80, that is 120.
					thumbnailInstance.GetComponent<ClothesThumbnailDisplay> ().RescaleThumbnail (Items [itemCount].centerX * 2.0f * 0.75f, -1f);

					// The equipment model is turned 180° around y before it is positioned.
					thumbnailInstance.transform.localRotation = Quaternion.Euler (0, 180, 0);
					Vector3 pos = thumbnailInstance.transform.localPosition;
					pos.x = Items [itemCount].centerX;
					pos.y = Items [itemCount].centerY;
					pos.z = -60;
					thumbnailInstance.transform.localPosition = pos;
				}
			}
		}
	
		// This is stored even when it is null, so callers can tell that no thumbnail was made.
		Items[itemCount].thumbnailInstance = thumbnailInstance;
		itemCount += 1;
	}
}
