/*
 * Holds one clothing item's display references. When clicked, it passes itself to the
 * ChangeClothesManager instance to open the clothing popup.
 */
using UnityEngine;

public class ChangeClothesButton : MonoBehaviour {
	
	[HideInInspector]
	public ItemDataInstance itemInstance;

	public ClothesThumbnailDisplay clothesThumbnail;
	
	public SpriteText isEquipText;
	
	public SpriteText speedLabel;
	public SpriteText staminaLabel;
	public SpriteText stealthLabel;
	
	public void ButtonClick(){
		ChangeClothesManager.instance.DoChangeClothingPopup(this);
	}
}
