/*
 * Shows dialog text in a panel with a name and portrait, revealing it word by word and, when
 * scrollingText is set, letter by letter with typing and voice sounds. Dialog starts the DrawText
 * coroutine, which pages the text by maxTextLines and waits for a tap between pages and at the
 * end. Tap handlers only set flags that the coroutines poll each frame. Panels appear through
 * BringIn and hide through a short delayed dismiss counted down in Update.
 */
using UnityEngine;
using System.Collections;

public class DialogManager : MonoBehaviour
{
	[System.Serializable]
	public class DialogPart
	{
		public string dialogLocalizationKey;
		public string portraitNameLocalizationKey;
		public string portraitResourceName = "Generic";
		
		public Transform cameraAngle;
		
		public DialogPart(string portraitResource, string dialogKey, string portraitKey)
		{
			portraitResourceName          = portraitResource;
			dialogLocalizationKey      = dialogKey;
			portraitNameLocalizationKey          = portraitKey;
		}
	}
	
	public bool testGui;
	public float speed = 0.2f;
	public bool scrollingText = true;
	public bool allowRush = true;
	
	public PackedSprite dialogArrow;
	public PackedSprite dialogBox;
	public ManualSprite portrait;
	public SpriteText nameText;
	public SpriteText spriteText;
	public int maxTextLines = 4;
	
	public int currentVoice;
	public AudioClip[] voices;
	public bool shadow;
	
	public float voiceVolume = 0.5f;
	
	public bool autoDismiss = true;
	public bool showCharacterPanel = true;
	
	public bool persist = true;
	
	public UIManager currentManager;
	public UIPanel characterPanel;
	public UIPanel dialogPanel;
	
	private bool doingDialog = false;
	private bool dialogContinues = true;
	
	private string currentText;
	
	
	private AudioSource voiceAudioSource;
	
	
	
	private bool drawArrow = true;
	// lower value equals faster blink
	private float dialogArrowBlinkDuration = 0.8f;
	private float dialogArrowBlinkTime;
	private float dismissWaitTime = 0.1f;

	private IAgentNPCDialogResultTarget resultDelegate;
	private bool _closeBtnTapped;
	private bool _continueBtnTapped;

	/// <summary>
	/// Reading this property clears the tap, so only one check sees each continue tap;
	/// closeBtnTapped stays set until DrawText starts the next dialog.
	/// </summary>
	private bool continueBtnTapped { get {
		bool result = _continueBtnTapped;
		_continueBtnTapped       = false;
		return result;
	}}
	private bool closeBtnTapped { get { return _closeBtnTapped; } }
	
	[HideInInspector]
	public bool moveToTop {
		get; set;
	}
	
	private float dismissTime;
	
	private bool doingSequence = false;
	
	private float UpdateLastTimeSeen;
	
	private bool skipToEnd = false;
	
	private bool typingSound1 = false;
	
	
	
	public void Dialog(string nameTxt, string portraitName, bool portraitOnRight, string conversationTxt)
	{
		_Dialog(nameTxt, portraitName, portraitOnRight, conversationTxt);
	}
	
	/// <summary>
	/// Turns off autoDismiss so DrawText neither brings in nor dismisses the panels per line,
	/// keeping them up across several Dialog calls until EndSequence.
	/// </summary>
	public void StartSequence()
	{
		if (doingSequence) {
			Debug.LogWarning("Called DialogManager.StartSequence while already in dialog sequence");
		}
		SetAutoDismiss(false);
		BringIn();
		doingSequence = true;
	}
	
	public void EndSequence()
	{
		if (!doingSequence) {
			Debug.LogWarning("Called DialogManager.EndSequence while not doing a dialog sequence");
		}
		SetAutoDismiss(true);
		Dismiss();
		doingSequence = false;
	}
	
	private void SetAutoDismiss(bool auto)
	{
		autoDismiss = auto;
	}
	
	public void Dismiss()
	{
		_Dismiss();
	}
	
	public void BringIn()
	{
		_BringIn();
	}
	
	public void MoveToTop(bool top)
	{
		moveToTop = top;
	}
	
	public bool DoingDialog()
	{
		return _DoingDialog();
	}
	
	/// <summary>
	/// Loads Portraits/&lt;portraitName&gt; from Resources onto the portrait's shared material, so
	/// every renderer using that material shows it. The sprite is resized to the texture only while
	/// it is active, and a missing texture keeps the old one.
	/// </summary>
	public void SetPortrait(string portraitName)
	{	
		if (portrait == null) return;
		Texture t = Resources.Load("Portraits/" + portraitName, typeof(Texture)) as Texture;
		if (t != null) {
			portrait.renderer.sharedMaterial.mainTexture = t;
			Vector2 texSize = new Vector2(t.width, t.height);
			
			if(portrait.gameObject.activeInHierarchy) {
				portrait.Setup (portrait.width, portrait.height,
				                new Vector2(0f, texSize.y),
				                texSize);
			}
		}
		if (GameUI.instance != null) {
			portrait.renderCamera = GameUI.instance.uiCamera; 
		}
		portrait.gameObject.layer = LayerMask.NameToLayer ("GUI");
	}
	
	public void CloseBtnTapped(object sender) {
		_closeBtnTapped = true;
	}
	
	public void ContinueBtnTapped(object sender) {
		_continueBtnTapped = true;
	}
	
	void Awake() 
	{
		doingDialog = false;
		voiceAudioSource = gameObject.AddComponent("AudioSource") as AudioSource;
		currentText = "Default Text";
		moveToTop = false;
	}
	
	void Start()
	{
		if (!doingDialog) {
			_Dismiss();
		}
		UpdateLastTimeSeen = Time.realtimeSinceStartup;
	}
	
	void Update() 
	{
		// Real time is used instead of Time.deltaTime, so the dismiss countdown and arrow blink
		// keep running when Time.timeScale is 0.
		float deltaTime = Time.realtimeSinceStartup - UpdateLastTimeSeen;
		UpdateLastTimeSeen = Time.realtimeSinceStartup;
		
		
		// A pending dismiss fires once dismissTime crosses zero; a BringIn within the default 0.1
		// second wait cancels it.
		if(dismissTime > 0) {
			dismissTime -= deltaTime;
			if (dismissTime <= 0) {
				if (characterPanel != null) {
					characterPanel.Dismiss();
				}
				dialogPanel.Dismiss();
			}
		}
		
		if(doingDialog) {
			if(dialogArrow != null) {
				// The arrow flips visibility each time the 0.8 second blink timer runs out, and
				// the timer then restarts.
				if(dialogContinues) {
					if(dialogArrowBlinkTime > 0) {
						dialogArrowBlinkTime -= deltaTime;
					} else {
						drawArrow = !drawArrow;
						dialogArrowBlinkTime = dialogArrowBlinkDuration;
					}
				
				
					if(drawArrow) { dialogArrow.Hide(true); } else { dialogArrow.Hide(false); }
				} else {
					dialogArrow.Hide(true);
				}
			}
		}
	}
	
	void _PlayVoice()
	{
		if(currentVoice >= 0 && currentVoice < voices.Length) {
			// Restarts the voice clip only when it is idle or has played at least 0.07 seconds, so
			// per-letter calls don't restart it on every letter.
			if(!voiceAudioSource.isPlaying || voiceAudioSource.time >= 0.07f)
			{
				voiceAudioSource.clip = voices[currentVoice];
				voiceAudioSource.volume = voiceVolume;
				voiceAudioSource.Play();
			}
		}
	}

	private bool _DoingDialog()
	{
		return doingDialog;
	}
	
	private void _Dialog(string nameTxt, string portraitName, bool onRight, string conversationTxt)
	{	
		// A new dialog is ignored while one is drawing. DrawText sets doingDialog before its first
		// yield, so the flag is already true when this method returns.
		if(doingDialog) return;
		if (nameText != null) {
			nameText.Text = nameTxt;
		}
		if (portraitName != null) {
			dialogPanel.gameObject.SetActive(true);
			SetPortrait(portraitName);
		}
		
		StartCoroutine(DrawText(conversationTxt));
	}
	
	private void _Dismiss()
	{
		dismissTime = dismissWaitTime;
	}
	
	/// <summary>
	/// Called during the dismiss wait, this only cancels the pending dismiss and leaves the panels
	/// showing.
	/// </summary>
	private void _BringIn() {
		if (dismissTime > 0) { 
			dismissTime = 0; //in case bringin is called within wait time, then don't dismiss
			return;
		}
		if (characterPanel != null) {
			characterPanel.BringIn();
		}
		dialogPanel.BringIn();
	}
	
	private IEnumerator DrawText(string text)
	{
		_closeBtnTapped    = false;
		_continueBtnTapped = false;
		skipToEnd = false;
		
		if (autoDismiss) _BringIn ();
		doingDialog   = true;
		
		
		if(Language.CurrentLanguage() == LanguageCode.JA)
		{
			spriteText.Text = text;
			text = spriteText.DisplayString;
		}
		
		char newline = "\n"[0];
		
		// A space after each newline makes the newline end its word: 'a\nb c' splits into 'a\n',
		// 'b' and 'c'. A word after a newline is then joined without a space.
		string[] words = text.Replace("\n", "\n ").Split(" "[0]);
		currentText = string.Empty;
		
		for(int i = 0; i < words.Length; i++) {
			string word = words[i];
			
			bool addSpace = false;
			
			string temp;
			
			if(currentText.Length == 0 ) {
				temp = word.Replace("\n", string.Empty);
			} else if( currentText[currentText.Length-1] == newline ) {
				temp = currentText + word.Replace("\n", string.Empty);
			} else {
				temp = currentText + " " + word.Replace("\n", string.Empty);
				addSpace = true;
			}
			
			spriteText.Text = temp;
			// If the word would push the text past maxTextLines (a fifth line with the default 4),
			// the page is shown without it. The player is waited on, and the word then starts a
			// new page.
			if(spriteText.GetDisplayLineCount() > maxTextLines) {
				spriteText.Text = currentText;
				skipToEnd = false;

				
				yield return StartCoroutine(WaitForInput()); //wait for input to clear text
				currentText = string.Empty;
			}
			
			if(addSpace) { 
				word = " " + word; //add space on a differnet check so we can see how many lines we got
			}
			
			if(scrollingText) {
				yield return StartCoroutine(AddWordToText(word));
			} else {
				currentText += word;
			}
			
			spriteText.Text = currentText;
			
			// A close tap stops adding words, and because closeBtnTapped isn't cleared, the final
			// WaitForInput returns at once.
			if (closeBtnTapped) {
				break;
			}
		}
		
		skipToEnd = false;
		yield return StartCoroutine(WaitForInput());
		if (autoDismiss) _Dismiss();
		doingDialog = false;
		currentText = string.Empty;
	}
	
	private IEnumerator AddWordToText(string text)
	{
		// Adds the word one character at a time, updating spriteText and the voice at each step.
		// Text between [ and ] is added without delay.
		if(text.Length > 0)
		{
			bool done = false;
			int currentPosition = 0;
			bool insideTag = false;
		
			while(!done) {
				string newText = text.Substring(currentPosition, 1);
				if (!insideTag) {
					if (newText == "[") {
						insideTag = true;
					}
				}
				else if (newText == "]") {
					insideTag = false;
				}
                currentText += newText;
                currentPosition++;
				
				spriteText.Text = currentText;
		
				_PlayVoice();
				if (currentPosition >= text.Length) {
					currentPosition = text.Length;
					done = true;
				}
				else if (closeBtnTapped) {
					done = true;
				}
				else if (continueBtnTapped && allowRush) {
					skipToEnd = true;
					yield return 0;
				}
				else if(!insideTag && !skipToEnd) {
					// Waits speed seconds of real time per character (0.2 by default), then
					// alternates the two typing sounds.
					float timeWaiter=Time.realtimeSinceStartup;
						while(Time.realtimeSinceStartup < speed+timeWaiter){
							yield return new WaitForEndOfFrame();
						}
					typingSound1 = !typingSound1;
					if(typingSound1)
						AudioManager.OneShot("DialogTypingSound1");
					else
						AudioManager.OneShot("DialogTypingSound2");
				}
			}
		}
	}

	/// <summary>
	/// Checks once per frame until a continue or close tap arrives. The check consumes a continue
	/// tap but not a close tap.
	/// </summary>
	private IEnumerator WaitForInput()
	{
		while(true) {
			yield return new WaitForEndOfFrame();
			if (continueBtnTapped || closeBtnTapped) {
				break;
			}
		}
	}
}
