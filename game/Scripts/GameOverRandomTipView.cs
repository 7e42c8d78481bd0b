/*
 * Sets a control's and a SpriteText's text to a random localized tip keyed baseKey plus a number.
 */
using UnityEngine;

public class GameOverRandomTipView : MonoBehaviour {

	public SpriteText spriteText;
	public AutoSpriteControlBase ezguiControl;
	public string baseKey;
	public string sheetTitle;
	
	public int minTipNumber;
	public int maxTipNumber;
	
	public void GetNewTip()
	{
		if (ezguiControl == null || spriteText == null) {
			ezguiControl = GetComponent<AutoSpriteControlBase>();
			spriteText   = GetComponent<SpriteText>();
		}
		
		SetRandomText();
	}
	
	void SetRandomText()
	{
		if (spriteText != null) {
			// The int Random.Range excludes its maximum, so min 1 and max 5 give keys ending 1 to
			// 4. Each target draws its own number.
			spriteText.Text = Language.Get(baseKey + Random.Range(minTipNumber, maxTipNumber).ToString(), sheetTitle);
		}
		if (ezguiControl != null) {
			ezguiControl.Text    = Language.Get(baseKey + Random.Range(minTipNumber, maxTipNumber).ToString(), sheetTitle);
		}
	}
	
}
