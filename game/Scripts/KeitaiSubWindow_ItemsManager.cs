/*
 * Fills the phone items window's scroll list with rows of item buttons. Tab 1 lists the stage's
 * acquired items; tab 2 lists the consumables in the player's inventory. Each tab handler rebuilds
 * the whole list, and a tap on any item button closes the window.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
public class KeitaiSubWindow_ItemsManager : MonoBehaviour {
	//UI elements
	public UIPanel			EZGUIPanel;
	public UIScrollList		scrollList;
	
	public GameObject		itemButtonPrefab;

	public GameObject  joystick;

	public UIRadioBtn tab1Button;
	public UIRadioBtn tab2Button;

	//item-related
	public bool testGUI = false;

	void ItemsPanelItemButtonTapped()
	{
		GameUI.instance.keitaiItemsManager.CloseButtonTapped(null);
	}

	public void Tab1()
	{
		PopulateScrolllist (true);
	}

	//Tab1 method for UIButton events
	public void Tab1(object sender)
	{
		PopulateScrolllist (true);
	}

	public void Tab2()
	{
		PopulateScrolllist (false);
	}

	//Tab2 method for UIButton events
	public void Tab2(object sender)
	{
		PopulateScrolllist (false);
	}

	public void Display(GameUIWindow_KeitaiHomeManager callback)
	{
		// The selected tab is read from the first radio button's current value.
		PopulateScrolllist (tab1Button.Value);
	}
	
	public void CloseButtonTapped(object sender)
	{
		AudioManager.OneShot("GUIListSelect");
		// Passing true to ClearList destroys the old row objects as well as removing them.
		scrollList.ClearList(true);
		EZGUIPanel.Dismiss();
	}

	//---------------------------------------------------------
	private void PopulateScrolllist(bool tab1)
	{
		// The first row is created before the list is cleared. A new row is started each time the
		// current one fills, so with four-slot rows, five items make two rows.
		GameObject itemButtonInst = Instantiate(itemButtonPrefab)as GameObject;
		ItemList itemList = itemButtonInst.GetComponent<ItemList>();

		scrollList.ClearList(true);
		
		if (tab1 == true)
		{
			List<ItemData> itemDataList = Stage.instance.GetPlayerAcquiredItemsItemData();
			int y = 0;

			foreach (ItemData il in itemDataList)
			{
				if (il == null)
				{
					Debug.LogError("Null error in itemDataList (GameUI_KeitaiItemsManager)");
				}
				else
				{
					if (itemList.IsLineFull == true)
					{
						scrollList.AddItem(itemList.gameObject);
						itemButtonInst = Instantiate(itemButtonPrefab)as GameObject;
						itemList = itemButtonInst.GetComponent<ItemList>();
					}
					
					itemList.Add(il.iKey, 0,il, ItemsPanelItemButtonTapped);

					y++;
				}
			}
			// The last row is always added, even if it holds no items.
			scrollList.AddItem(itemList.gameObject);//add the last line
		}

		else
		{
			#region ItemList

			ReadOnlyCollection<ItemDataInstance> itemDataList = PlayerData.instance.equipment.inventory;
			int y2 = 0;

			foreach (ItemDataInstance il in itemDataList)
				
			{
				if (il == null)
				{
					Debug.LogError("Null error in itemDataList (GameUI_KeitaiItemsManager)");
				}
				else
				{
                    ItemData Temp;
                    if (il.itemDefinition == null) {
                        // If the definition is missing, the instance itself is used as the item
                        // data, and an error is logged.
                        Temp = il;
                        Debug.LogError("ItemDataInstance member variable itemDefinition is null for " + il.name);
                    } else {
                        Temp = il.itemDefinition;
                    }

                    if (!Temp.isConsumable)
                    {
                        continue;
                    }

                    if (itemList.IsLineFull == true)
					{
						scrollList.AddItem(itemList.gameObject);
						itemButtonInst = Instantiate(itemButtonPrefab)as GameObject;
						itemList = itemButtonInst.GetComponent<ItemList>();
					}

					itemList.Add(Temp.iKey, 0, Temp, ItemsPanelItemButtonTapped);
					y2++;
				}
			}



			scrollList.AddItem(itemList.gameObject);//add the last line
		
			#endregion
		}
	}
}
