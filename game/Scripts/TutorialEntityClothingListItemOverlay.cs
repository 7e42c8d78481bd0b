/*
 * Highlights one item of the clothing list behind a blocking overlay. Do takes the item key from
 * the Inspector fields, or from fixed keys when a tut flag is set, and picks the male or female
 * key by the character's sex. It then asks ChangeClothesManager each frame to scroll to that item
 * until it returns the item's button. That object is cloned under the overlay and its UIButton or
 * UIRadioBtn is redirected here. A tap, or jobDone when the clone has no button, ends the step and
 * destroys the overlay. Unlike the blocking overlay, the clone is placed once and not moved
 * afterwards.
 */
using UnityEngine;
using System.Collections;

public class TutorialEntityClothingListItemOverlay : TutorialEntity {
	public GameObject prefab;
	public string maleClothingiKey;
	public string femaleClothingiKey;
	public bool tutHairiKey = false;
	public bool tutTopiKey = false;
	public bool tutBottomiKey = false;
	public bool tutShoesiKey = false;
	public Vector3 glowOffset = Vector3.zero;
	public Vector2 glowSize;
	public Color overlayColor = new Color(0,0,0,0.4f);
	public bool executeRealButton = false;
	
	ChangeClothesButton changeClothesButtonRef;
	string clothingiKey;
	GameObject sceneObject = null;
	GameObject duplicateGO;
	GameObject overlayGO;
	bool buttonTapped;
	
	// the responders that gets activated by this class must have the 
	// parameter for the caller, or else it will fail after it completes
	// the called sendMessage
	void OnButtonTap_UIButton(System.Object sender){
		buttonTapped = true;
		OnFunctionCompleted();
		if (executeRealButton){
			// changeClothesButtonRef is the real list entry, so forwarding runs the handler its
			// button was set up with.
			UIButton uibtn = changeClothesButtonRef.GetComponentInChildren<UIButton>();
			uibtn.scriptWithMethodToInvoke.SendMessage(uibtn.methodToInvoke, uibtn, SendMessageOptions.DontRequireReceiver);
		}
	}
	void OnButtonTap_UIRadioBtn(System.Object sender){
		buttonTapped = true;
		OnFunctionCompleted();
		if (executeRealButton){
			UIRadioBtn uibtn = changeClothesButtonRef.GetComponentInChildren<UIRadioBtn>();
			uibtn.scriptWithMethodToInvoke.SendMessage(uibtn.methodToInvoke, uibtn, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override object GetSendMessageObject(){
		return changeClothesButtonRef;
	}
	
	protected override IEnumerator Do(){
		
		// The flags are checked in order, so with several set the first one wins, e.g. hair over
		// top.
		if (tutHairiKey){
			maleClothingiKey = "hair041soft73orange";
			femaleClothingiKey = "hair019bobmeshbrown";
		} else if (tutTopiKey){
			maleClothingiKey = "tops027downjacketagray";
			femaleClothingiKey = "tops052knitsweaterblue";
		} else if (tutBottomiKey){
			maleClothingiKey = "bottoms067jerseyblue";
			femaleClothingiKey = "bottoms041buggypantsblue";
		} else if (tutShoesiKey){
			maleClothingiKey = "shoes002white";
			femaleClothingiKey = "shoes002white";
		}
		
		clothingiKey = PlayerData.instance.characterIsMale?maleClothingiKey:femaleClothingiKey;
		
		// Retries every frame with no limit until the list yields a button for clothingiKey.
		while(sceneObject==null){
			changeClothesButtonRef = ChangeClothesManager.instance.ScrollToItemInList(clothingiKey);
		
			if (changeClothesButtonRef!=null){
				sceneObject = changeClothesButtonRef.gameObject;
			}
			yield return null;
		}
		
		if (prefab==null){
			prefab = sceneObject;
		}
		
		overlayGO = Instantiate(Resources.Load("GUI/BlockingOverlayWindow")) as GameObject;
		GameObject glowGO = overlayGO.transform.FindChild("Glow").gameObject;
		overlayGO.GetComponent<SpriteBase>().SetColor(overlayColor);
		
		duplicateGO = Instantiate(prefab, sceneObject.transform.position, sceneObject.transform.rotation) as GameObject;
		MarkSM2AsClones(duplicateGO);
		
		duplicateGO.transform.parent = overlayGO.transform;
		// A z of -2 sets the clone's depth in the overlay, and the glow goes one unit further
		// along z. No scale is copied from the list entry.
		duplicateGO.transform.localPosition = new Vector3(duplicateGO.transform.localPosition.x, duplicateGO.transform.localPosition.y, -2f);
		glowGO.transform.localPosition = duplicateGO.transform.localPosition + Vector3.forward;
		glowGO.transform.Translate(glowOffset, Space.Self);
		glowGO.transform.localScale = new Vector3(glowSize.x, glowSize.y, 1f);
	
		buttonTapped = false;
		UIButton btn = duplicateGO.GetComponentInChildren<UIButton>();
		UIRadioBtn rbtn = duplicateGO.GetComponentInChildren<UIRadioBtn>();
		if (btn != null){
			TrapInput(btn);
		}
		if (rbtn != null){
			TrapInput(rbtn);
		}
		if (btn != null || rbtn != null){
			while(!buttonTapped){
				yield return null;
			}
			// last bit to make sure it's been updated properly
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			Destroy(overlayGO);	
		} else {
			// With no button on the clone, only another call to OnFunctionCompleted ends this
			// wait.
			while(!jobDone){
				yield return null;
			}
			Destroy(overlayGO);
		}
	}
	
	void TrapInput(UIButton btn){
		btn.scriptWithMethodToInvoke = this;
		btn.methodToInvoke = "OnButtonTap_UIButton";
	}
	void TrapInput(UIRadioBtn btn){
		btn.scriptWithMethodToInvoke = this;
		btn.methodToInvoke = "OnButtonTap_UIRadioBtn";
	}
}
