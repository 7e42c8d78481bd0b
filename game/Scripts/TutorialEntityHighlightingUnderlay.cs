/*
 * Puts a non-blocking highlight glow behind a target object, found by reference or by name with
 * per-frame GameObject.Find, and removes it once jobDone is set. Do never sets jobDone itself, so
 * some other caller of OnFunctionCompleted must.
 */
using UnityEngine;
using System.Collections;

public class TutorialEntityHighlightingUnderlay : TutorialEntity {

	public string sceneObjectByName;
	public GameObject sceneObjectByRef;
	public Vector3 glowOffset = Vector3.zero;
	public Vector2 glowSize;
	
	GameObject overlayGO;
	
	public override object GetSendMessageObject(){
		return sceneObjectByRef;
	}

	protected override IEnumerator Do(){
		// With neither a reference nor a name, Do ends and the step never completes on its own.
		if (sceneObjectByRef==null && string.IsNullOrEmpty(sceneObjectByName)){
			yield break;
		}
		
		while(sceneObjectByRef == null){
			sceneObjectByRef = GameObject.Find(sceneObjectByName);
			yield return null;
		}
		
		overlayGO = Instantiate(Resources.Load("GUI/HighlightingUnderlayWindow")) as GameObject;
		GameObject glowGO = overlayGO.transform.FindChild("Glow").gameObject;
		
		glowGO.transform.position = sceneObjectByRef.transform.position + Vector3.forward;
		glowGO.transform.Translate(glowOffset, Space.Self);
		glowGO.transform.localScale = new Vector3(glowSize.x, glowSize.y, 1f);

		while(!jobDone){
			yield return null;
		}
		Destroy(overlayGO);	
		overlayGO = null;
	}

}
