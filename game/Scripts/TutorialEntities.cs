// does nothing, but sets a flag when tutorial is in progress
// can be extended to send a message to a scene object upon done
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for tutorial steps. While a tutorial is in progress, Update checks each frame: if the
/// complete flag is already stored, the step is marked done; otherwise, once the execute flag is
/// empty or stored, the Do coroutine starts. Subclasses override Do and end it through
/// OnFunctionCompleted, which sets jobDone, optionally stores the complete flag and calls Act on
/// every non-null MenuAction.
/// </summary>
public class MenuAction : MonoBehaviour{ public virtual void Act(){}}


public class TutorialEntity : MonoBehaviour {
	public MenuAction[] actionOnComplete;
	public string actionExecuteFlag = string.Empty;
	public string actionCompleteFlag = string.Empty;
	public bool saveActionCompleteFlag = true;
	protected bool jobDone;
	protected bool coroutineStarted;

	public virtual object GetSendMessageObject(){
		return this;
	}

	void OnEnable(){}
	protected void MarkSM2AsClones(GameObject obj){
		foreach(SpriteRoot sm in obj.GetComponentsInChildren<SpriteRoot>()){
			sm.isClone = true;
		}
		
		foreach(SpriteText sm in obj.GetComponentsInChildren<SpriteText>()){
			sm.isClone = true;
		}
	}
	protected virtual IEnumerator Do(){
		OnFunctionCompleted();
		yield return null;
	}
	
	public void OnFunctionCompleted(){
		jobDone = true;
		if (saveActionCompleteFlag){
			PlayerData.instance.SetTutorialFlag(actionCompleteFlag);
		}
		foreach(MenuAction action in actionOnComplete){
			if (action==null){
				continue;
			} 
			
			action.Act();	
		}
	}
	
	void Update(){
		if (jobDone) return;
		// coroutineStarted and jobDone are never reset here, so Do runs at most once per
		// component.
		if (coroutineStarted) return;
		if (PlayerData.instance.tutorialInProgress){
			if (PlayerData.instance.HaveTutorialFlag(actionCompleteFlag)){
				jobDone = true;
			} else if (string.IsNullOrEmpty(actionExecuteFlag) || PlayerData.instance.HaveTutorialFlag(actionExecuteFlag)){
				coroutineStarted = true;
				StartCoroutine("Do");
			}
		}
	}
}
