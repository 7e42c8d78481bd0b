/*
 * Fills one row of a clothes scroll list by handing item instances to a fixed array of preassigned
 * buttons in order. A private counter marks the next free slot. Each added item gets its
 * thumbnail, its equipped marker and three stat labels, and dashes replace the stats when the item
 * has no equip effect.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeClothesListItem : MonoBehaviour
{
    private int _itemCount;

    public ChangeClothesButton[] Items;

    public bool IsLineFull
    {
        get { return _itemCount >= Items.Length; }
    }

    public void Add(string clothesId, ItemDataInstance itemInstance, bool isEquip)
    {
        if (IsLineFull)
        {
            Debug.LogError("List Item has max items in line already. You cannot add more");
            return;
        }

        Items[_itemCount].itemInstance = itemInstance;
        Items[_itemCount].gameObject.SetActive(true);
        Items[_itemCount].clothesThumbnail.ShowThumbnail(itemInstance.itemDefinition, 0);
        Items[_itemCount].clothesThumbnail.RescaleThumbnail(100.0f, -1.0f);
        Items[_itemCount].isEquipText.gameObject.SetActive(isEquip);
       
       if (itemInstance.equipEffect != null)
       {
           Items[_itemCount].stealthLabel.Text = itemInstance.equipEffect.stealth.ToString();
           Items[_itemCount].staminaLabel.Text = itemInstance.equipEffect.stamina.ToString();
           Items[_itemCount].speedLabel.Text = itemInstance.equipEffect.speed.ToString();
       }
       else
       {
           Items[_itemCount].stealthLabel.Text = "-";
           Items[_itemCount].staminaLabel.Text = "-";
           Items[_itemCount].speedLabel.Text = "-";
       }
        // The counter advances only after a slot is filled, so it always equals the number of
        // shown slots.
        _itemCount += 1;
    }
}
