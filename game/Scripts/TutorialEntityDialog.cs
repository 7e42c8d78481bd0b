/*
 * Plays a tutorial conversation through a DialogManager, which is looked up in the scene if not
 * set. Do moves the manager into view and shows its panels. For each part it shows the localized
 * name and text from localizationTab, waits while DoingDialog reports true, then advances until
 * the last part. Afterwards the manager is moved out to x 2500 and the step completes. The getters
 * read the current part.
 */
using UnityEngine;
using System.Collections;

public class TutorialEntityDialog : TutorialEntity {
	public DialogManager dialogManager;
	public DialogManager.DialogPart[] conversationParts;
	int conversationIx;
	public TutorialEntityDialogPos position = TutorialEntityDialogPos.Middle;
	public string localizationTab = "CharacterMakingUI";
	Vector3 dialogMgrOutPos = new Vector3(2500, 0, 0);
	
	protected override IEnumerator Do(){
		conversationIx = 0;
		Vector3 dialogMgrInPos = Vector3.zero;
		// Middle keeps y at 0; Bottom gives -250 and Top 125.
		switch (position){
			case TutorialEntityDialogPos.Bottom:
				dialogMgrInPos += Vector3.up*-250;
				break;
			case TutorialEntityDialogPos.Top:
				dialogMgrInPos += Vector3.up*125;
				break;
		}
	
		if (dialogManager==null){
			dialogManager = FindObjectOfType(typeof(DialogManager)) as DialogManager;
		}
		dialogManager.gameObject.transform.localPosition = dialogMgrInPos;
		dialogManager.dialogPanel.gameObject.SetActive(true);
		dialogManager.characterPanel.gameObject.SetActive(true);
		// The first part is shown before any length check, so conversationParts needs at least one
		// entry.
		do{
			dialogManager.Dialog(Language.Get(conversationParts[conversationIx].portraitNameLocalizationKey, localizationTab), 
					conversationParts[conversationIx].portraitResourceName, 
					false, 
					Language.Get(conversationParts[conversationIx].dialogLocalizationKey, localizationTab));
			
			while(dialogManager.DoingDialog()){
				yield return new WaitForEndOfFrame();
			}
			
			if (WillConversationContinue() == false){
				OnDialogInterfaceWillClose();
				break;
			}
			
			ContinueToNextConversationPart();	
		}while(true);
		
		OnDialogInterfaceClosed();
		dialogManager.gameObject.transform.localPosition = dialogMgrOutPos;
		OnFunctionCompleted();
	}
	
	public DialogManager.DialogPart[] getDialogParts(){
		return conversationParts;
	}
	
	public void OnDialogInterfaceClosed(){
	}
	
	public void OnDialogInterfaceWillClose(){
	}
	
	public bool WillConversationContinue(){
		// With three parts, index 2 gives 3 < 3, which is false, so the loop ends after the third
		// part.
		return conversationIx+1<conversationParts.Length;
	}
	
	public void ContinueToNextConversationPart(){ 
		conversationIx++;
		// Clamps at the last index so the getters never read past the array.
		if (conversationIx>=conversationParts.Length){
			conversationIx = conversationParts.Length-1;
		}
	}
	
	public string GetPortraitResourceLocation(){
		return Language.Get(conversationParts[conversationIx].portraitResourceName, localizationTab);
	}
	
	public string GetDialogString(){
		return Language.Get(conversationParts[conversationIx].dialogLocalizationKey, localizationTab);
	}
	
	public string GetPortraitName(){
		return Language.Get(conversationParts[conversationIx].portraitNameLocalizationKey, localizationTab);
	}
}
