/*
 * Fills a fixed row of slots from left to right. Each Add passes one object to the next slot's
 * IShopListItem.SetupDisplay until every Items slot is used, after which further adds are logged
 * and dropped.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ShopListItemRowManager : MonoBehaviour{
	public bool IsLineFull
	{
		get { return itemCount >= Items.Length; }
	}

	private int itemCount;
	public MonoBehaviour[] Items;

	public IShopListItem GetItemAtIx(int ix)
	{
		if(ix < 0 || ix >= Items.Length){
			return null;
		}
		return Items[ix] as IShopListItem;
	}

	public void Add(object newItem)
	{
		if(IsLineFull){
			Debug.LogError("List Item has max items in line already. You cannot add more");
			return;
		}
		(Items[itemCount] as IShopListItem).SetupDisplay(newItem);
		itemCount++;
	}
}
