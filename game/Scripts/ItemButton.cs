/*
 * Represents one inventory slot button. Its properties write to the labels when those labels are
 * present. ButtonClick equips a consumable item by iKey and then notifies the owner.
 */
using UnityEngine;

public class ItemButton : MonoBehaviour
{
	public SpriteText itemLabel = null;
	public SpriteText numberLabel = null;
	public EntityAcquirableObject representedEntity = null;
	public ItemButtonTappedDelegate onTappedDelegate = null;

	public GameObject thumbnailInstance = null;

	//itenData에 있는 iKey를 string에 저장.
	public string iKey = string.Empty;

	//ItemDataset으로 thumbnail꾸밀 때 사용
	public float centerX = 80f;
	public float centerY = -80f;
	//-----------------------

	public string itemLabelText
	{
		set
		{
			if( itemLabel != null ){ itemLabel.Text = value; }
		}
	}
	
	public string numberLabelText
	{
		set
		{
			// Setting the count also makes the number label visible.
			if( numberLabel != null ){ numberLabel.Text = value; numberLabel.gameObject.SetActive(true); }
		}
	}
	
	/// <summary>
	/// Only consumable items are handled. If the player holds a weapon, it must unequip first; if
	/// that fails, a warning sound plays and the tapped delegate is not called.
	/// </summary>
	void ButtonClick()
	{
		ItemData tempItem = ItemDatabase.Instance.GetItem(iKey);

		if (tempItem != null && tempItem.isConsumable)
		{
			if (Stage.instance.playerAgent.currentWeaponInHand != null)
			{
				if (!Stage.instance.playerAgent.currentWeaponInHand.UnequipFromAgent(Stage.instance.playerAgent))
				{
					AudioManager.OneShot("GUIWarning");
					return;
				}
			}
			
			Stage.instance.playerAgent.EquipWeaponByIKey(iKey, false);
		}
		else
		{
			Debug.Log("no iKey or not consumable");
			return;
		}

		if( onTappedDelegate != null )
		{
			onTappedDelegate();
		}
	}
}
