/*
 * After one frame, completes only when no object of the type named by levelManagerClassName
 * exists.
 */
using UnityEngine;
using System.Collections;

public class TutorialEntityIfLevelNotLoaded : TutorialEntity {
	public string levelManagerClassName;

	protected override IEnumerator Do(){
		yield return null; // time to init
		UnityEngine.Object levelManager = FindObjectOfType(System.Type.GetType(levelManagerClassName));
		if (levelManager==null){
			OnFunctionCompleted();
		}
		yield break;
	}
}
