/*
 * Waits for a chosen input event on a target's real UIButton. An input delegate sets wasTapped on
 * a matching event and removes itself, and Do then completes the step. A target without a UIButton
 * never completes.
 */
using UnityEngine;
using System.Collections;

public class TutorialEntityHookUIButton : TutorialEntity {

	public GameObject sceneObjectByRef;
	public string sceneObjectByName;
	public POINTER_INFO.INPUT_EVENT waitForEvent = POINTER_INFO.INPUT_EVENT.TAP;
	
	UIButton uibutton;
	bool wasTapped;
	
	public override object GetSendMessageObject(){
		return sceneObjectByRef;
	}

	protected override IEnumerator Do(){
		if (sceneObjectByRef==null && string.IsNullOrEmpty(sceneObjectByName)){
			yield break;
		}
		
		while(sceneObjectByRef == null){
			sceneObjectByRef = GameObject.Find(sceneObjectByName);
			yield return null;
		}
		
		wasTapped = false;
		uibutton = sceneObjectByRef.GetComponent<UIButton>();
		if (uibutton!=null){
			uibutton.AddInputDelegate(BtnInputDelegate);
		
			while(!wasTapped){
				yield return null;
			}
			
			OnFunctionCompleted();
		}
	}
	
	public void BtnInputDelegate(ref POINTER_INFO ptr){
		// Other events pass unnoticed; by default the step waits for TAP.
		if (ptr.evt == waitForEvent){
			wasTapped = true;
			uibutton.RemoveInputDelegate(BtnInputDelegate);
		}
	}
}
