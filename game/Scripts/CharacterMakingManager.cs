/*
 * Runs the new-player setup screen as a chain of UI panels: an intro label scroll on panel 0, an
 * operator conversation over panel 1, name and gender entry on panel 4 with confirmation on panel
 * 5, then a closing conversation that loads the tutorial level. panelsDone records finished steps
 * and also decides which conversation may start. Both conversations share conversationParts and
 * conversationIx, which the DoConversationParts coroutine steps through, and
 * OnDialogInterfaceClosed chooses the next step from doingInitialConversation. The entered name,
 * gender and, for Japanese, the chosen prefecture are sent through SyncManager before the closing
 * conversation begins.
 */
using UnityEngine;
using System.Collections;
using System;

public class CharacterMakingManager: MonoBehaviour, IAgentNPCDialogResultTarget {	
	public UIPanelManager panelManager;
	public UIPanel[] panels;
	/// <summary>
	/// One flag per entry in panels, sized in Awake. Index 0 is the intro, 1 the initial
	/// conversation, 2 panel 2's name entry and 5 the confirmed character.
	/// </summary>
	bool[] panelsDone;
	
	public GameObject backgroundForPanel2to5;
	
	public LabelAutoMover panel0autoMover;
	public UITextField panel2TextField;
	public SpriteText panel3NameConfirmationLbl;
	public UITextField panel4TextField;
	public UIRadioBtn panel4FemaleBtn;
	public UIRadioBtn panel4MaleBtn;
	public SpriteText panel5NameConfirmationLbl;
	public PackedSprite panel5FemaleSprite, panel5MaleSprite;
	public SpriteText panel5NameLbl, panel5GenderLbl;
	
	public DialogManager dialogManager;
	
    public UIBistateInteractivePanel prefectureDropdown;
    public SpriteText dropdownText;
    public UIScrollList prefectureScrollList;
    public GameObject prefectureListItemPrefab;
    public GameObject prefectureTitleLabel;
    public GameObject prefectureDropdownGroup;

    //For Annexed Build
    public GameObject alertPanel;
    public float interval;
    public GameObject alertDialogArrow;
    /// <summary>
    /// Prefecture sent with the new character. It is assigned only in Awake for Japanese and when a
    /// dropdown item is tapped.
    /// </summary>
    private string _prefecture;

	private void Awake(){
		// Sized in Awake so the array exists before Update reads it.
		panelsDone = new bool[panels.Length];
		
		panelManager.gameObject.SetActive(true);

        //For Annexed Build - prefecture
        if (Language.CurrentLanguage() == LanguageCode.JA)
        {
            //Use Initial Prefecture Options to Carry Over to Data
            dropdownText.Text = PlayerData.PREFECTURE_LIST[0];
            // Seeds the prefecture with the first list entry, so a player who never opens the
            // dropdown still sends a value.
            _prefecture = dropdownText.Text;
        }
        else
        {
            // Other languages hide the prefecture controls entirely.
            prefectureTitleLabel.SetActive(false);
            prefectureDropdownGroup.SetActive(false);
        }

        PlayerPrefs.SetInt("UseAnnexedGameUI", 1);
	}
    private void Start()
    {
        // Brings in the intro panel only if the scene has not already left it active.
        if (!panels[0].gameObject.activeSelf)
            panels[0].BringIn();

        //Blinking Alert Panel OK Arrow
        StartCoroutine("BlinkAlertPanelArrow");
    }
	
	/// <summary>
	/// Both confirmation labels format the same Panel3TopLabelFormat string with the current
	/// newPlayerName.
	/// </summary>
	private void UpdatePanel3(){
		panel3NameConfirmationLbl.Text = String.Format( Language.Get("Panel3TopLabelFormat","CharacterMakingUI"), newPlayerName ); 
	}
	
	private void UpdatePanel5(){
		panel5NameConfirmationLbl.Text = String.Format( Language.Get("Panel3TopLabelFormat","CharacterMakingUI"), newPlayerName ); 		
	}
	
	/// <summary>
	/// Counts Panel0Done calls. The second call skips the intro even if the label is still
	/// scrolling.
	/// </summary>
	int wantToSkip = 0;
	private void Update(){
		// When the intro scroll ends on its own, this advances once, and panelsDone[0] stops
		// repeat calls.
		if ( !panelsDone[0] && panel0autoMover.isDone ){
			Panel0Done(null);
			panelsDone[0] = true;
		}
	}
	
	bool doingInitialConversation = true;
	/// <summary>
	/// Invoked by name one second after panel 0 finishes. It does nothing once the initial
	/// conversation is already marked done.
	/// </summary>
	private void StartInitialConversationPart(){
		if ( panelsDone[1] )
			return;
		
		doingInitialConversation = true;
		conversationIx = 0;
		conversationParts = new DialogManager.DialogPart[] {
			new DialogManager.DialogPart("Operator","OperatorDialog1","OperatorName"),
			new DialogManager.DialogPart("Operator","OperatorDialog2","OperatorName"),
			new DialogManager.DialogPart("Operator","OperatorDialog3","OperatorName"),
			new DialogManager.DialogPart("Operator","OperatorDialog4","OperatorName")
		};
		
		StartCoroutine( DoConversationParts() );
	}
	
	/// <summary>
	/// Runs only after Panel5Done has marked the character confirmed. Its two parts end in
	/// OnDialogInterfaceClosed loading the tutorial level.
	/// </summary>
	private void StartEndConversationPart(){
		if ( !panelsDone[5] )
			return;
		
		doingInitialConversation = false;
		conversationIx = 0;
		conversationParts = new DialogManager.DialogPart[] {
			new DialogManager.DialogPart("Operator","OperatorDialog5","OperatorName"),
			new DialogManager.DialogPart("Operator","OperatorDialog6","OperatorName")
		};
		
		StartCoroutine( DoConversationParts() );
	}
	
	private int conversationIx;
	private DialogManager.DialogPart[] conversationParts;
	/// <summary>
	/// Shows the current part and polls at each end of frame until DialogManager finishes it, then
	/// advances or stops. With four parts the index goes 0, 1, 2, 3; at 3, WillConversationContinue
	/// gives 3+1&lt;4, which is false, so the loop exits and OnDialogInterfaceClosed runs once.
	/// </summary>
	private IEnumerator DoConversationParts(){
		while (true){
			dialogManager.Dialog(Language.Get(conversationParts[conversationIx].portraitNameLocalizationKey,"CharacterMakingUI"),
				conversationParts[conversationIx].portraitResourceName,false,
				Language.Get(conversationParts[conversationIx].dialogLocalizationKey,"CharacterMakingUI"));
			
			while (dialogManager.DoingDialog())
				yield return new WaitForEndOfFrame();
			
			if (!WillConversationContinue()){
				OnDialogInterfaceWillClose();
				break;
			}
			ContinueToNextConversationPart();
		}
		
		OnDialogInterfaceClosed();
	}
	
	#region IAgentNPCDialogResultTarget implementation
	public DialogManager.DialogPart[] getDialogParts ()
	{
		return conversationParts;
	}
	#endregion
	
	#region DialogInterfaceTarget implementation
	/// <summary>
	/// After the initial conversation, marks panel 1 done and jumps straight to panel 4 with the
	/// shared background shown. Otherwise it sets the tutorial stage and level on Game.instance and
	/// loads that level.
	/// </summary>
	public void OnDialogInterfaceClosed()
	{
		if ( doingInitialConversation ){
			panelsDone[1] = true;
			panelManager.BringIn(panels[4]);
			backgroundForPanel2to5.SetActive(true);
			
		}else{
			Game.instance.activeStageName = "Stage_01";
			Game.instance.activeUnityLevelName = "Shibuya1Tutorial";
			Game.instance.activeUnityLevelLoadedFromMenu = true;
			LevelLoader.LoadLevel(Game.instance.activeUnityLevelName, true);
		}
	}
	
	public void OnDialogInterfaceWillClose()
	{
	}
	
	public bool WillConversationContinue()
	{
		return conversationIx+1 < conversationParts.Length;
	}
	
	public void ContinueToNextConversationPart()
	{
		// Clamps at the last part, so repeated calls never index past the array.
		++conversationIx;
		if (conversationIx >= conversationParts.Length)
			conversationIx = conversationParts.Length-1;
	}
	
	public string GetPortraitResourceLocation()
	{
		return Language.Get(conversationParts[conversationIx].portraitResourceName,"CharacterMakingUI");
	}
	
	public string GetDialogString()
	{
		return Language.Get(conversationParts[conversationIx].dialogLocalizationKey,"CharacterMakingUI");
	}
	
	public string GetPortraitName()
	{
		return Language.Get(conversationParts[conversationIx].portraitNameLocalizationKey,"CharacterMakingUI");
	}
	#endregion
	
	/// <summary>
	/// Called by the intro button and by Update. A tap while the label is still moving only counts
	/// toward wantToSkip. The second tap, or any call after the label has finished, plays the ring
	/// sound, vibrates only when VibrateFX is 1 (the default when unset), shows panel 1 and
	/// schedules the initial conversation.
	/// </summary>
	public void Panel0Done(object sender){
		wantToSkip++;
		if ( wantToSkip >= 2 || panel0autoMover.isDone ){
			AudioManager.OneShot("Ring");
			if (PlayerPrefs.GetInt("VibrateFX", 1) == 1)
				Handheld.Vibrate();
			panelsDone[0] = true;
			panelManager.BringIn(panels[1]);
			panels[1].gameObject.SetActive(true);
			conversationIx = 0;
			Invoke("StartInitialConversationPart", 1);
		}
	}
	
	private string newPlayerName;
	private CharacterMakingGenderSelection gender;
	
	/// <summary>
	/// Ignores an empty field. Every yen sign and backslash is then stripped, so for example "A\B"
	/// becomes "AB". The emptiness check runs before stripping, so a name made only of those
	/// characters ends up empty.
	/// </summary>
	public void Panel2Done(object sender){
		if ( panel2TextField.spriteText.PlainText.Length <= 0 )
			return;
		
		panelsDone[2] = true;
		newPlayerName = panel2TextField.spriteText.PlainText;
		
		newPlayerName = newPlayerName.Replace("¥",String.Empty);
		newPlayerName = newPlayerName.Replace("\\",String.Empty);
		
		panelManager.BringIn(panels[3]);
		UpdatePanel3();
	}
	
	public void Panel3Done(object sender){
		panelManager.BringIn(panels[4]);
	}
	
	/// <summary>
	/// Uses the same name cleanup as Panel2Done, but newPlayerName is replaced before gender is
	/// checked, so a rejected attempt still changes the stored name. Male wins when both radio
	/// buttons are set. With neither set, a warning sound plays and the alert panel opens while
	/// panel 4 stays in place.
	/// </summary>
	public void Panel4Done(object sender){
		if ( panel4TextField.spriteText.PlainText.Length <= 0 )
			return;
		
		newPlayerName = panel4TextField.spriteText.PlainText;
		
		newPlayerName = newPlayerName.Replace("¥",String.Empty);
		newPlayerName = newPlayerName.Replace("\\",String.Empty);
		
		if ( panel4MaleBtn.Value )
		{	
			gender = CharacterMakingGenderSelection.Male;
		}
		else if (panel4FemaleBtn.Value)
		{	
			gender = CharacterMakingGenderSelection.Female;
		}
		else
		{
			AudioManager.OneShot("GUIWarning");
            
            Debug.Log("Ooops!!");
            

            ShowAlertPanel();
			return;
		}
		
		panel5NameLbl.Text = newPlayerName;
		// Panel 5 shows exactly one of the two gender sprites.
		if ( gender == CharacterMakingGenderSelection.Male ){
			panel5GenderLbl.Text = Language.Get("Male","CommonStrings");
			panel5FemaleSprite.gameObject.SetActive(false);
			panel5MaleSprite.gameObject.SetActive(true);
			
		}else{	
			panel5GenderLbl.Text = Language.Get("Female","CommonStrings");
			panel5FemaleSprite.gameObject.SetActive(true);
			panel5MaleSprite.gameObject.SetActive(false);
		}
		
		panelManager.BringIn(panels[5]);
		UpdatePanel5();
	}

    public void ShowAlertPanel()
    {
        alertPanel.SetActive(true);
    }

    public void HideAlertPanel()
    {
        alertPanel.SetActive(false);
    }

    /// <summary>
    /// Started by name in Start. It toggles the arrow's renderer every interval seconds for as long
    /// as this component runs.
    /// </summary>
    public IEnumerator BlinkAlertPanelArrow()
    {
        while (true)
        {
            alertDialogArrow.renderer.enabled = !alertDialogArrow.renderer.enabled;
            yield return new WaitForSeconds(interval);
        }
    }
    /// <summary>
    /// Checks connectivity, then syncs the new character data. Only a successful connection and a
    /// successful sync hide the background, mark panel 5 done, return to panel 1, reset timeScale
    /// to 1 and start the end conversation 0.2 s later. On any failure the player stays on panel 5
    /// and nothing more happens here.
    /// </summary>
    public void Panel5Done(object sender){
		StartCoroutine(SyncManager.instance.DoCheckInternetConnection((status)=>{
            if (status == RFMConnectStatus.success)
            {
                NewCharacterData data = new NewCharacterData();
                data.CharacterName = newPlayerName;
                data.Prefecture = _prefecture;
                data.Gender = gender;
                SyncManager.instance.SyncDataBetweenServerAndLocal((isSyncSuccess) =>
                {
                    if (isSyncSuccess)
                    {
                        backgroundForPanel2to5.gameObject.SetActive(false);

                        panelsDone[5] = true;
                        panelManager.BringIn(panels[1]);
                        panels[1].gameObject.SetActive(true);
                        
                        Time.timeScale = 1f;
                       
                        Invoke("StartEndConversationPart", 0.2f);
                    }
                }, data);
            }
        }));
    }
    
    public void Panel3Cancel(object sender)
    {
        panelManager.MoveBack();
    }

    /// <summary>
    /// Going back from panel 4 refreshes panel 3's label, because Panel4Done may have changed
    /// newPlayerName.
    /// </summary>
    public void Panel4Cancel(object sender)
    {
        panelManager.MoveBack();
        UpdatePanel3(); //force new name
    }

    public void Panel5Cancel(object sender)
    {
        panelManager.MoveBack();
    }

    /// <summary>
    /// Opens the prefecture list and rebuilds it from scratch. Items are cleared, then one button
    /// is created per PlayerData.PREFECTURE_LIST entry, with the prefecture as both its text and
    /// its data, wired to DropdownPrefectureTapped. ReClipItems is invoked 0.1 s later rather than
    /// at once.
    /// </summary>
    void Dropdown()
    {
        prefectureDropdown.BringIn();
        prefectureDropdown.transform.localScale = Vector3.one;

        prefectureScrollList.ClearList(true);

        var prefectureList = PlayerData.PREFECTURE_LIST;

        foreach (var prefecture in prefectureList)
        {
            var newListItem = Instantiate(prefectureListItemPrefab) as GameObject;
            UIButton dropdownListItemButton = newListItem.GetComponent<UIButton>();
            dropdownListItemButton.AddInputDelegate(DropdownPrefectureTapped);
            dropdownListItemButton.Text = prefecture;
            dropdownListItemButton.data = prefecture;
            prefectureScrollList.AddItem(newListItem);
        }

        prefectureScrollList.Invoke("ReClipItems", 0.1f);
    }

    /// <summary>
    /// Reacts to taps only. The tapped button's data string becomes both the shown text and the
    /// prefecture sent in Panel5Done, and then the dropdown closes.
    /// </summary>
    public void DropdownPrefectureTapped(ref POINTER_INFO ptr)
    {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
        {
            var button = (UIButton)ptr.targetObj;
            string unlocked = button.data as string;
            dropdownText.Text = unlocked;
            _prefecture = unlocked;
            prefectureDropdown.Dismiss();
        }
    }

    public void SkipAlertDialogBtnTapped()
    {
        HideAlertPanel();
    }
}

/// <summary>
/// Carries the values passed to SyncDataBetweenServerAndLocal in Panel5Done.
/// </summary>
public class NewCharacterData
{
    public string CharacterName;
    public string Prefecture;
    public CharacterMakingGenderSelection Gender;
}
