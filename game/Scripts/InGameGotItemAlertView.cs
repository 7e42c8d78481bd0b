/*
 * Shows an item-received panel that stays up until it is tapped. On a tap it runs the supplied
 * callback and then destroys itself.
 */
using UnityEngine;

public class InGameGotItemAlertView : MonoBehaviour {
	
	#region public variables
	public SpriteText itemNameLabel;
	public SpriteText itemDescriptionLabel;
	
	public UIPanel panel;
	
	public System.Action onComplete;
	
	#endregion
	
	public void OnTapped (object sender) {
		onComplete();
		Destroy (gameObject);
	}
	
	void Start () {
		panel.BringIn ();
	}

	/// <summary>
	/// Always returns true; the panel is created here and brought in by Start on the new instance.
	/// </summary>
	public static bool DisplayAlert(string itemName, string itemDescription, System.Action onCompleteAction) {
		GameObject inst = Instantiate(Resources.Load("GUI/InGameAlertPanelGotItem")as GameObject)as GameObject;
		InGameGotItemAlertView instScr = inst.GetComponent<InGameGotItemAlertView>();
		
		instScr.itemNameLabel.Text = itemName;
		instScr.itemDescriptionLabel.Text = itemDescription;
		instScr.onComplete = onCompleteAction;
		
		return true;
	}
}
