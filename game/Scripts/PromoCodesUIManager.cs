/*
 * Downloads the promo list from the API, shows each entry as a row with a banner image, and sends
 * a typed code to the server. PromoCodesUIManager fetches the list once, parses it with LitJson,
 * and fills the scroll list with PromoCodeCellView rows taken from a reusable pool. Each row loads
 * its banner either from a URL or from inline Base64 data. A row tap reaches the manager through a
 * scene search, copies the row into the static selected cell and switches SettingsManager to the
 * entry panel. Submissions are spaced at least five seconds apart, and a success triggers a
 * delayed sync.
 */
using System.Collections;
using UnityEngine;
using LitJson;

public class PromoCodeCellView : MonoBehaviour{
	public SpriteText promoTitle;
	public SpriteText promoDate;
	public GameObject promoBanner;
	public GameObject loadingCircle;
	public Material promoBannerDefaultMaterial;
	public UIButton enterButton;
	
	
	/// <summary>
	/// Set by the manager for each row; it is not serialized, so it stays out of the inspector and
	/// scene data.
	/// </summary>
	[System.NonSerialized]
	public PromoCodeEntry entryData;
	
	/// <summary>
	/// The first flag stops a second URL load while one is running. lastImageLoaded skips reloading
	/// the image already shown and is set only after a successful load, so a failed image is tried
	/// again.
	/// </summary>
	bool doingLoadImageCoroutine;
	string lastImageLoaded;
	bool beingDestroyed;
	
	
	
	
	void OnDestroy(){
		// Checked by DisplayImageFromURL after its download finishes, so a destroyed row's
		// components are not touched.
		beingDestroyed = true;
	}
	
	
	void Awake(){
		if(enterButton != null){
			// The button calls OnButtonTapped on this component by method name.
			enterButton.scriptWithMethodToInvoke = this;
			enterButton.methodToInvoke = "OnButtonTapped";
		}
	}
	
	/// <summary>
	/// Mirrors another row's title, date, banner visibility and material into this cell, and hides
	/// the spinner because nothing loads here.
	/// </summary>
	public void CopyDisplay(PromoCodeCellView cellView){
		promoTitle.Text = cellView.promoTitle.Text;
		promoDate.Text = cellView.promoDate.Text;
		promoBanner.gameObject.SetActive(cellView.promoBanner.gameObject.activeSelf);
		promoBanner.renderer.material = cellView.promoBanner.renderer.material;
		loadingCircle.gameObject.SetActive(false);
	}
	
	public void OnButtonTapped(object sender){
		PromoCodesUIManager sm = GameObject.FindObjectOfType(typeof(PromoCodesUIManager)) as PromoCodesUIManager;
		if(sm != null){
			sm.OnEnterButtonTapped(this);
		}
	}
	
	
	
	
	public void DisplayBase64EncodedImage(string image, int w, int h){
		// Comparing the full string skips decoding when the same data arrives again.
		if(lastImageLoaded == image){ return; }
		Material newMat = null;
		try{
			byte[]imageDataBytes = System.Convert.FromBase64String(image);
			Texture2D image2d = new Texture2D(w, h);
			// LoadImage resizes the texture to the decoded image, so w and h only set the starting
			// size.
			image2d.LoadImage(imageDataBytes);
		
			newMat = new Material(promoBannerDefaultMaterial);
			newMat.mainTexture = image2d;
		}
		catch(System.Exception){
			newMat = null;
		}
		if(newMat == null){
			promoBanner.gameObject.SetActive(false);
			loadingCircle.gameObject.SetActive(false);
		}
		else{
			lastImageLoaded = image;
			promoBanner.renderer.material = newMat;
			loadingCircle.gameObject.SetActive(false);
			promoBanner.gameObject.SetActive(true);
		}
	}
	
	public IEnumerator DisplayImageFromURL(string urlToLoad){
		if(doingLoadImageCoroutine){ yield break; }
		if(lastImageLoaded == urlToLoad){ yield break; }
		doingLoadImageCoroutine = true;
		// The lower-case check also matches https. Other values are treated as paths on the API
		// host: img/a.png and /img/a.png both become the base URL plus /img/a.png.
		if(!urlToLoad.ToLower().StartsWith("http")){
			urlToLoad = DefaultRoar.roarAPIUrl + (urlToLoad.StartsWith("/")?urlToLoad:("/" + urlToLoad));
		}
		using(WWW www = new WWW(urlToLoad)){
			// Polls once per frame until the request finishes.
			while(www.isDone == false){
				yield return new WaitForEndOfFrame();
			}
			if(beingDestroyed){ yield break; }
			doingLoadImageCoroutine = false;
			Material newMat = null;
			// A request error is logged and the banner hidden; the busy flag is already cleared,
			// so a later call can retry.
			if(string.IsNullOrEmpty(www.error)){
				try{
					newMat = new Material(promoBannerDefaultMaterial);
					newMat.mainTexture = www.textureNonReadable;
				}
				catch(System.Exception){
				}
			}
			else{
				Debug.LogError(www.error);
			}
			if(newMat == null){
				promoBanner.gameObject.SetActive(false);
				loadingCircle.gameObject.SetActive(false);
			}
			else{
				lastImageLoaded = urlToLoad;
				promoBanner.renderer.material = newMat;
				loadingCircle.gameObject.SetActive(false);
				promoBanner.gameObject.SetActive(true);
			}
		}
	}
}

public class PromoCodesUIManager : MonoBehaviour {
	
	public GameObject cellRowPrefab;
	public UIScrollList scrollList;
	public GameObject loadingCircle;
	public PromoCodeCellView selectedCodeStaticCell;
	public UITextField codeInputField;
	public SpriteText codeInputResultLabel;
	public UIButton codeSubmitButton;
	
	/// <summary>
	/// Pool that supplies row views, built with CreateCellRowInstance as its factory.
	/// </summary>
	ListReusabeObjects<PromoCodeCellView> cellRowInstanes;
	
	PromoCodeEntry[] promoCodeEntries;
	
	string enteredCode = string.Empty;
	PromoCodeEntry selectedEntry;
	float lastDownloadTime;
	float lastCodeSubmitTime;
	bool submittingCode;
	/// <summary>
	/// Once dataDownloaded is true, DoUpdateDisplay never downloads again for this component;
	/// downloadingData blocks overlapping downloads.
	/// </summary>
	bool dataDownloaded;
	bool beingDestroyed;
	bool downloadingData;
	
	
	
	
	void OnDestroy(){
		beingDestroyed = true;
		downloadingData = false;
	}
	
	void OnDisable(){
		// Deactivating the GameObject stops its coroutines, so the flag is cleared here to keep an
		// interrupted download from blocking later ones.
		downloadingData = false;
	}
	
	void Start () {
		cellRowInstanes = new ListReusabeObjects<PromoCodeCellView>(25, new ListReusabeObjects<PromoCodeCellView>.CreateNewInstance(CreateCellRowInstance));
	}	
	
	public void OnEnterButtonTapped(object sender){
		// Only an exact PromoCodeCellView counts as a row tap; any other sender clears the
		// selection and hides the static cell.
		if(sender.GetType() == typeof(PromoCodeCellView)){
			OnCellViewEnterButtonTapped((PromoCodeCellView)sender);
		}
		else{
			selectedCodeStaticCell.gameObject.SetActive(false);
			selectedEntry = null;
		}
		// Earlier result text is cleared only when an entry is selected.
		if(selectedEntry != null){
			codeInputResultLabel.Text = string.Empty;
		}
		codeSubmitButton.gameObject.SetActive(true);
		
		SettingsManager sm = GameObject.FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
		if(sm != null){
			// Switches to the code entry panel.
			sm.PromoCodeEntryButtonTap(null);
		}
	}
	
	public void OnSubmitButtonTap(object sender){
		enteredCode = codeInputField.spriteText.PlainText;
		// Strips yen signs, backslashes and both kinds of quote, then writes the cleaned text back
		// to the field.
		enteredCode = enteredCode.Replace("¥", string.Empty);
		enteredCode = enteredCode.Replace("\\", string.Empty);
		enteredCode = enteredCode.Replace("\"", string.Empty);
		enteredCode = enteredCode.Replace("'", string.Empty);
		codeInputField.Text = enteredCode;
		if(enteredCode.Length <= 0){ return; }
		// submittingCode is set before any delay, so taps during the wait or the request are
		// ignored.
		if(submittingCode){ return; }
		submittingCode = true;
		codeInputResultLabel.Text = string.Empty;
		
		LoadingWindow.instance.Enable(true);
		LoadingWindow.instance.ShowText(string.Empty);
		
		// Keeps five seconds between sends. If the last send was at 100 and it is now 102, the
		// send runs 3 seconds later, at 105.
		if((Time.realtimeSinceStartup - lastCodeSubmitTime) < 5f){
			Invoke("FinishSubmitButtonTap", 5f - (Time.realtimeSinceStartup - lastCodeSubmitTime));
		}
		else{
			FinishSubmitButtonTap();
		}
	}
	
	void FinishSubmitButtonTap(){
		codeSubmitButton.gameObject.SetActive(false);
		// The time is recorded when the request actually goes out, and the five-second check
		// measures from that point.
		lastCodeSubmitTime = Time.realtimeSinceStartup;
		CustomDB.Instance.SubmitPromoCode(enteredCode, delegate(bool arg1, CustomDBResponse arg2) {
			LoadingWindow.instance.Enable(false);
			codeSubmitButton.gameObject.SetActive(true);
		submittingCode = false;
		// arg1 reports whether the request got through. With no error, the server's return text
		// (or OK!) is shown, the button stays hidden, and a sync runs 1.5 seconds later. A reply
		// carrying an error shows that error, and a failed request shows the connection message.
		if(arg1 && string.IsNullOrEmpty(arg2.error)){
				codeInputResultLabel.Text = string.IsNullOrEmpty(arg2.return_value)?"OK!":arg2.return_value;
				codeSubmitButton.gameObject.SetActive(false);
				Invoke("DelayedSync", 1.5f);
		}
		else if(arg1){
			codeInputResultLabel.Text = arg2.error;
		}
		else{
				codeInputResultLabel.Text = Language.Get("ConnectionError", "CommonStrings");
		}
		});
	}
	
	private void DelayedSync(){
		// Without a database token the whole game state is synced. With one, admin commands are
		// synced and the MyPage display is refreshed if that manager is in the scene.
		if(string.IsNullOrEmpty(PlayerData.instance.db_Token)){
			PlayerData.instance.equipment.ForceInventoryToSync();
			Game.instance.needSync = true;
			Game.instance.DoSync();
		}
		else{
			SyncManager.instance.SyncAdminCommands(delegate(bool obj) {
				MyPageManager mpm = (MyPageManager)GameObject.FindObjectOfType(typeof(MyPageManager));
				if(mpm != null){
					PlayerData.instance.CalculateEquipStats();
					mpm.DisplayInfo();
					mpm.UpdateGiftBadge();
				}
			});
		}
	}
	
	void OnCellViewEnterButtonTapped(PromoCodeCellView cellView){
		selectedEntry = cellView.entryData;
		if(selectedEntry != null){
			selectedCodeStaticCell.gameObject.SetActive(true);
			selectedCodeStaticCell.CopyDisplay(cellView);
		}
		else{
			selectedCodeStaticCell.gameObject.SetActive(false);
		}
		codeSubmitButton.gameObject.SetActive(true);
	}
	
	PromoCodeCellView CreateCellRowInstance(){
		GameObject rowGO = Instantiate(cellRowPrefab) as GameObject;
		return rowGO.GetComponent<PromoCodeCellView>();
	}
	
	
	public void UpdateDisplay(){
		// This also stops any row image loads, since those coroutines run on this manager;
		// downloadingData is reset so the stopped download does not block the new one.
		StopAllCoroutines();
		downloadingData = false;
		StartCoroutine("DoUpdateDisplay");
	}
	
	void RefreshScrollListContents(){
		loadingCircle.gameObject.SetActive(false);
		scrollList.ClearList(false);
		for(int i = 0; i < promoCodeEntries.Length; ++i){
			PromoCodeEntry entry = promoCodeEntries[i];
			// Entries with this reason are never listed.
			if(entry.promoreason == "DeveloperPresent")
				continue;
			PromoCodeCellView row = cellRowInstanes.NewReusableObject();
			row.gameObject.SetActive(true);
			row.entryData = entry;
			if(row.promoTitle != null){
				row.promoTitle.Text = entry.GetLocalizedText();
			}
			if(row.promoDate != null){
				row.promoDate.Text = entry.promodate1 + " - " + entry.promodate2;
			}
			if(row.promoBanner != null){
				row.loadingCircle.gameObject.SetActive(true);
				row.promoBanner.gameObject.SetActive(false);
				// Image strings of 200 characters or fewer are taken as URLs and longer ones as
				// Base64 data. An empty string only hides the spinner and leaves the banner off.
				if(string.IsNullOrEmpty(entry.GetLocalizedImage())){
					row.loadingCircle.gameObject.SetActive(false);
				}
				else if(entry.GetLocalizedImage().Length <= 200){
					StartCoroutine(row.DisplayImageFromURL(entry.GetLocalizedImage()));
				}
				else{
					row.DisplayBase64EncodedImage(entry.GetLocalizedImage(), 128, 128);
				}
			}
			scrollList.AddItem(row.gameObject);
		}
		// Returns the view to the top after refilling.
		scrollList.ScrollListTo(0.0f);
		scrollList.ReClipItemsIn3Frames();
	}
	
	IEnumerator DoUpdateDisplay(){
		if(downloadingData){ yield break; }
		if(dataDownloaded){ yield break; }
		downloadingData = true;
		loadingCircle.gameObject.SetActive(true);
		using(WWW www = new WWW(DefaultRoar.roarAPIUrl + "/promocodes/list/")){
			// Waits for the request to finish; if the manager was destroyed meanwhile, nothing
			// else runs.
			yield return www;
			if(beingDestroyed){ yield break; }
			lastDownloadTime = Time.realtimeSinceStartup;
			downloadingData = false;
			if(!string.IsNullOrEmpty(www.error)){
				Debug.LogError("Network Error: " + www.error);
				loadingCircle.gameObject.SetActive(false);
			}
			else{
				try{
					// Parsed entries are copied into a fresh array and the list is rebuilt 0.2
					// seconds later. A null result, a parse exception or a network error leaves
					// dataDownloaded false, so the next UpdateDisplay tries again.
					PromoCodeEntry[] newPromoCodeEntries = JsonMapper.ToObject<PromoCodeEntry[]>(www.text, false);
					if(newPromoCodeEntries != null){
						promoCodeEntries = new PromoCodeEntry[newPromoCodeEntries.Length];
						newPromoCodeEntries.CopyTo(promoCodeEntries, 0);
						dataDownloaded = true;
						Invoke("RefreshScrollListContents", 0.2f);
					}
					else{
						loadingCircle.gameObject.SetActive(false);
					}
				}
				catch(System.Exception){
					loadingCircle.gameObject.SetActive(false);
				}
			}
		}
	}
}
