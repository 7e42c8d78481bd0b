/*
 * Dims the screen with a blocking overlay and shows a copy of a target object above it, so only
 * the copy can be tapped. Do finds the target by reference or by name, polling GameObject.Find
 * each frame. It then clones the target under the overlay and, through TrapInput, sends the
 * clone's UIButton or UIRadioBtn input here. Until the tap, the clone and glow follow the target's
 * position every frame. A tap completes the step, can pass the call on to the real button, and
 * ends with the overlay destroyed.
 */
using UnityEngine;
using System.Collections;

public class TutorialEntityBlockingOverlay : TutorialEntity {
	
	public GameObject prefab;
	public string sceneObjectByName;
	public GameObject sceneObjectByRef;
	public Vector3 glowOffset = Vector3.zero;
	public Vector2 glowSize;
	public Color overlayColor = new Color(0,0,0,0.5f);
	public bool executeRealButton = false;
	
	GameObject duplicateGO;
	GameObject overlayGO;
	bool buttonTapped;
	
	public void OnButtonTap_Force(){
		buttonTapped = true;
		OnFunctionCompleted();
	}
	
	// the responders that gets activated by this class must have the 
	// parameter for the caller, or else it will fail after it completes
	// the called sendMessage
	void OnButtonTap_UIButton(System.Object sender){
		buttonTapped = true;
		OnFunctionCompleted();
		// Only the clone was rewired by TrapInput, so the real button still holds its original
		// script and method name, which are invoked here with the real button as argument.
		if (executeRealButton){
			UIButton uibtn = sceneObjectByRef.GetComponentInChildren<UIButton>();
			uibtn.scriptWithMethodToInvoke.SendMessage(uibtn.methodToInvoke, uibtn, SendMessageOptions.DontRequireReceiver);
		}
	}
	void OnButtonTap_UIRadioBtn(System.Object sender){
		buttonTapped = true;
		OnFunctionCompleted();
		if (executeRealButton){
			UIRadioBtn uibtn = sceneObjectByRef.GetComponentInChildren<UIRadioBtn>();
			uibtn.scriptWithMethodToInvoke.SendMessage(uibtn.methodToInvoke, uibtn, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override object GetSendMessageObject(){
		return sceneObjectByRef;
	}
	
	protected override IEnumerator Do(){
		// With only a prefab set, the scene object is looked up by the prefab's name.
		if (prefab!=null&&sceneObjectByRef==null&&string.IsNullOrEmpty(sceneObjectByName)){
			sceneObjectByName = prefab.name;
		}
		if (sceneObjectByRef==null && !string.IsNullOrEmpty(sceneObjectByName)){
			// Polls once per frame with no timeout, and Do stays suspended until an object with
			// that name exists.
			while(sceneObjectByRef == null){
				sceneObjectByRef = GameObject.Find(sceneObjectByName);
				yield return null;
			}
		}
		if (prefab==null){
			prefab = sceneObjectByRef;
		}
		
		overlayGO = Instantiate(Resources.Load("GUI/BlockingOverlayWindow")) as GameObject;
		GameObject glowGO = overlayGO.transform.FindChild("Glow").gameObject;
		overlayGO.GetComponent<SpriteBase>().SetColor(overlayColor);
		
		duplicateGO = Instantiate(prefab, sceneObjectByRef.transform.position, sceneObjectByRef.transform.rotation) as GameObject;
		MarkSM2AsClones(duplicateGO);
		
		duplicateGO.transform.parent = overlayGO.transform;
		// A local z of -2 sets the clone's depth inside the overlay; the glow sits one unit
		// further along z, then is shifted by glowOffset in its own axes.
		duplicateGO.transform.localPosition = new Vector3(duplicateGO.transform.localPosition.x, duplicateGO.transform.localPosition.y, -2f);
		duplicateGO.transform.localScale = sceneObjectByRef.transform.lossyScale;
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
				duplicateGO.transform.position = sceneObjectByRef.transform.position;
				duplicateGO.transform.localPosition = new Vector3(duplicateGO.transform.localPosition.x, duplicateGO.transform.localPosition.y, -2f);
				glowGO.transform.localPosition = duplicateGO.transform.localPosition + Vector3.forward;
				glowGO.transform.Translate(glowOffset, Space.Self);
				yield return null;
			}
			
			yield return new WaitForEndOfFrame();
			Destroy(overlayGO);	
		} else {
			// Without a button on the clone, only an outside call to OnFunctionCompleted, such as
			// OnButtonTap_Force, ends the wait.
			while(!jobDone){
				duplicateGO.transform.position = sceneObjectByRef.transform.position;
				duplicateGO.transform.localPosition = new Vector3(duplicateGO.transform.localPosition.x, duplicateGO.transform.localPosition.y, -2f);
				glowGO.transform.localPosition = duplicateGO.transform.localPosition + Vector3.forward;
				glowGO.transform.Translate(glowOffset, Space.Self);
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
