/*
 * Runs the login-bonus chain-pull screen. Start picks one chain at random as the losing one and
 * starts a sync, and ShowPanel2 creates a DokiDokiGame and fills in the reward thumbnails and
 * labels. Update watches the chain scroll lists and hands a pulled chain to
 * DoPulledChainAnimation, which either ends the game through DoFailureFlow or raises the tier,
 * plays the reward animation and asks whether to go on. allowCheckForNextPulledChain and gameOver
 * pause Update between pulls, and the alert callbacks reopen checking, end early, or claim rewards
 * and return to MyPage.
 */
using UnityEngine;
using System.Collections;

public class DokiDokiGameManager : MonoBehaviour {
	#region ChainButton panel + content sprites
	public UIPanelManager panelManager;
	
	public UIPanel gamePanel;
	public UIPanel alertContinuePanel;
	public SpriteText alertContinueMsgLabel;
	public SpriteText alertContinueTitleLabel;
	public UIPanel alertDonePanel;
	public SpriteText alertDoneMsgLabel;
	public SpriteText alertDoneTitleLabel;
	
	public CustomUIScrollList[] chains;
	
	public SpriteText[] rewardStaticLabels;
	public SpriteText[] rewardValueLabels;
	public GameObject[] rewardGetIcons;
	public GameObject[] rewardGameObjects;
	public Transform[] rewardThumbnailTransforms;

	public PackedSprite pullChainOverlaySprite;
	
	public GameObject chainGroup;
	public ParticleSystem particleSystem;
	#endregion
	
	#region Private Fields
	[System.NonSerialized]
	private bool[] playedSound;
	[System.NonSerialized]
	private int badChainIx;
	[System.NonSerialized]
	private bool gameOver;
	[System.NonSerialized]
	private DokiDokiGame dokiDokiGame;
	#endregion
	
	/// <summary>
	/// Cleared while a pull animation and its alert are showing. AlertButtonYes sets it again.
	/// </summary>
	private bool allowCheckForNextPulledChain = true;
	#region Unity Execution Functions
	private void Start(){
		StartCoroutine(FlashPullChainLabelOverlay());
		
		panelManager.initialPanel.gameObject.SetActive(true);
		// The integer Random.Range excludes its upper bound, so the losing index is 0 to
		// chains.Length-1.
		badChainIx = Random.Range(0,chains.Length);
		playedSound = new bool[chains.Length];
		
		MusicManager.Loop("LoginBonus", true, 0.2f);
		
		#region force a sync if a sync didnt occur from the LevelLoadingManager;
		// Uses a database-only sync when a token exists and otherwise requests a full sync. Any
		// exception here is caught and ignored, so Start still completes.
		try{
			if ( !string.IsNullOrEmpty(PlayerData.instance.db_Token) ){
				SyncManager.instance.SyncDatabasesOnly(null);
			}else{
				Game.instance.needSync = true;
				Game.instance.DoSync(null,false);
			}
		}catch{}
		#endregion
	}
	#endregion
	
	#region UIButton functions
	public void ShowPanel2(object sender){
		//get login bonus data
		dokiDokiGame = new DokiDokiGame();
		dokiDokiGame.Initialize();
		
		#region setup panel2
		panelManager.BringIn(1);
		
		// One thumbnail per bonus. Currency rewards use the currency's resource, consumables their
		// own thumbnail at 80% size, and other items a shared equipment thumbnail rotated 180
		// degrees about Y. Each is parented to its placeholder and its scale multiplied per axis
		// by the placeholder's, so rewardThumbnailTransforms needs at least as many entries as
		// there are bonuses.
		for (int i = 0; i < dokiDokiGame.bonusData.GetDokiDokiBonusesCount(); ++i){
			ItemData itemData;
			CurrencyType currencyType;
			int value;
			dokiDokiGame.bonusData.GetBonusDetails(i, false, out itemData, out currencyType, out value);
			
			GameObject thumbnailGo;
			if (itemData == null){
				thumbnailGo = Instantiate( PresentBoxCurrencyGift.GetResourceForCurrency(currencyType) ) as GameObject;
			}else{
				if ( itemData.isConsumable ){
					thumbnailGo = Instantiate( Resources.Load<GameObject>("ItemThumbnail/"+itemData.iKey) ) as GameObject;
					thumbnailGo.transform.localScale *= 0.8f;
				}else{
					thumbnailGo = Instantiate( Resources.Load<GameObject>("ItemThumbnail/specialItemEquipment") ) as GameObject;
					thumbnailGo.GetComponent<ClothesThumbnailDisplay>().ShowThumbnail( itemData, 0 );
					thumbnailGo.transform.localRotation = Quaternion.Euler(0,180,0);	
				}
			}
				
			GameObject placeholderGo = rewardThumbnailTransforms[i].gameObject;
			thumbnailGo.transform.parent = placeholderGo.transform;
			thumbnailGo.transform.localPosition = Vector3.zero;
			Vector3 tmp = thumbnailGo.transform.localScale;
			tmp.x *= rewardThumbnailTransforms[i].localScale.x;
			tmp.y *= rewardThumbnailTransforms[i].localScale.y;
			tmp.z *= rewardThumbnailTransforms[i].localScale.z;
			thumbnailGo.transform.localScale = tmp;
		}
		
		// Label arrays are filled for a fixed six entries, whatever the bonus count.
		for (int i = 0; i < 6; ++i){
			rewardValueLabels[i].Text = dokiDokiGame.bonusData.GetLocalizedDokiDokiGame(i);
			rewardStaticLabels[i].SetColor(Color.white);
			rewardValueLabels[i].SetColor(Color.white);
		}
		#endregion
	}
	
	public void BackToMyPage(object sender){
		if (Game.instance.fullSyncAfterChainGame){
			Game.instance.needSync = true;
		}
		MusicManager.Loop("Menu",false, 0.5f);
		LevelLoader.LoadLevel("MyPage",false);
	}
	
	private void DisableScrollerObject(CustomUIScrollList scroller){
		scroller.gameObject.SetActive(false);
	}
	
	private void ResetRewardGameObjectPos(Vector3 pos){
		// Reads the tier when called. No pull can change it while the reward animation runs,
		// because checking is paused.
		GameObject rewardGo = rewardGameObjects[dokiDokiGame.currentTier];
		rewardGo.transform.localPosition = pos;
	}
	
	private IEnumerator FlashPullChainLabelOverlay(){
		bool isZeroAlpha = true;
		// Alternates fade targets of full and zero alpha, starting a 0.3 s fade every 0.33 s and
		// fading in first.
		while(!gameOver){
            FadeSpriteAlpha.Do(pullChainOverlaySprite, EZAnimation.ANIM_MODE.To, new Color(1, 1, 1, (isZeroAlpha ? 1 : 0)),
                EZAnimation.linear, 0.3f, 0f, null, null);
		    yield return new WaitForSeconds(0.33f);
		    isZeroAlpha = !isZeroAlpha;
		}
	}
	#endregion
	
	#region AlertCallbacks
	private void AlertButtonNo(){
		//Show final (fail) panel
		alertContinuePanel.Dismiss();
		gameOver = true;
		
		// With N chains, stopping at tier N-2 or higher still plays the clear music. For example,
		// with 5 chains that means 3 or more good pulls.
		if (dokiDokiGame.currentTier >= chains.Length-2){
			MusicManager.Loop("StageClear", true, 0.2f);
		}
		
		alertDoneTitleLabel.Text = Language.Get("LoginBonus","LoginBonusUI");
		alertDoneMsgLabel.Text = Language.Get("EarlyOutDialogMessage","LoginBonusUI");
		alertDonePanel.BringIn();
	}
	
	private void AlertButtonYes(){
		allowCheckForNextPulledChain = true;
		alertContinuePanel.Dismiss();
	}
	
	private void AlertButtonOK(){
		if (Game.instance.fullSyncAfterChainGame){
			Game.instance.needSync = true;
		}
		
		gameOver = true;
		alertDonePanel.Dismiss();
		// Posts every tier reached before leaving.
		dokiDokiGame.ClaimReward(true);
		BackToMyPage(null);
	}
	
	#endregion
	
	private void Update(){
		if (!gamePanel.gameObject.activeSelf) return;
		if (gameOver) return; //dont do anything after game over;
		
		if (!allowCheckForNextPulledChain) 
			return;
		
		for (int i = 0; i < chains.Length; ++i){
			CustomUIScrollList scroller = chains[i];
			// Skips chains that were disabled after a good pull.
			if (!scroller.controlIsEnabled) continue;
			// A pull counts once the list scrolls past 0.05. Only the first newly pulled chain in
			// a frame is handled, and the return keeps a second animation from starting.
			if (scroller.ScrollPosition > 0.05f){
				if (!playedSound[i]){
					playedSound[i] = true;
					allowCheckForNextPulledChain = false;
					AudioManager.OneShot("LoginBonusPullChain");
					StartCoroutine( DoPulledChainAnimation(i, scroller) );
					return;
				}
			}
		}
	}
	private IEnumerator DoPulledChainAnimation(int i, CustomUIScrollList scroller){
		// Blocks input while the pulled list is driven linearly from its current position to 1
		// over 0.5 s. For example, starting at 0.2, it sits at 0.6 halfway through.
		UIManager.instance.blockInput = true;
		float sTime = Time.time;
		float eTime = Time.time + 0.5f;
		float sPos = scroller.ScrollPosition;
		while (Time.time < eTime){
			float ui = Time.time.Remap(sTime, eTime, 0, 1);
			scroller.ScrollPosition = sPos + ui * (1f - sPos);
			yield return new WaitForFixedUpdate();
		}
		
		UIManager.instance.blockInput = false;
		
		if ( i == badChainIx ){
			gameOver = true;
			DoFailureFlow();
		}else{
			
			// The tier rises before rewardGameObjects is indexed, so the first good pull shows
			// entry 1.
			dokiDokiGame.PullSuccess();
			
			iTween.PunchPosition( chainGroup, iTween.Hash(
				"amount", new Vector3(0,-80,0),
				"time", 0.75f,
				"islocal", true
			));
			
			scroller.controlIsEnabled  = false;
			
			// After the punch, the chain fades out and DisableScrollerObject deactivates it on
			// completion.
			iTween.ColorTo(scroller.gameObject, iTween.Hash(
				"Color", new Color(1,1,1,0),
				"Delay", 0.75f,
				"Time", 0.6f,
				"oncomplete", "DisableScrollerObject",
				"oncompletetarget", this.gameObject,
				"oncompleteparams", scroller
			));
			
			yield return new WaitForSeconds(0.5f);
			
			GameObject rewardGO = rewardGameObjects[dokiDokiGame.currentTier];
			Vector3 originalPos = rewardGO.transform.localPosition; Vector3 originalScale = rewardGO.transform.localScale;
			Vector3 startPos = originalPos;
			// The reward starts 1000 units nearer on z and slides to the panel centre at that
			// depth while doubling its scale. Later it returns, and ResetRewardGameObjectPos snaps
			// it back to its original position.
			startPos.z -= 1000;
			rewardGO.transform.localPosition = startPos;
			iTween.MoveTo(rewardGO, iTween.Hash(
				"position", new Vector3(0,0,startPos.z),
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear
			));
			
			iTween.ScaleTo(rewardGO, iTween.Hash(
				"scale", originalScale * 2f,
				"islocal", true,
				"time", 0.5f
			));
			
			yield return new WaitForSeconds(0.5f);
			
			particleSystem.Play();
			//activate reward get icon
			rewardGetIcons[dokiDokiGame.currentTier].SetActive(true);
			// The GET icon grows to double size over 0.35 s, then bounces back to its saved scale.
			Vector3 originalGETScale = rewardGetIcons[dokiDokiGame.currentTier].transform.localScale;
			iTween.ScaleBy(rewardGetIcons[dokiDokiGame.currentTier], iTween.Hash(
				"amount", new Vector3(2,2,2),
				"time", 0.35f,
				"islocal", true
			));
			
			iTween.ScaleTo(rewardGetIcons[dokiDokiGame.currentTier], iTween.Hash(
				"scale", originalGETScale,
				"delay", 0.35f,
				"time", 0.35f,
				"islocal", true,
				"easetype", iTween.EaseType.easeOutBounce
			));
			
			yield return new WaitForSeconds(0.3f);
			
			AudioManager.OneShot("LoginBonusWonItem");
			
			yield return new WaitForSeconds(3.2f);
			
			iTween.MoveTo(rewardGO, iTween.Hash(
				"position", startPos,
				"islocal", true,
				"time", 0.5f,
				"easetype", iTween.EaseType.linear,
				"oncomplete", "ResetRewardGameObjectPos",
				"oncompletetarget", this.gameObject,
				"oncompleteparams", originalPos
			));
			
			iTween.ScaleTo(rewardGO, iTween.Hash(
				"scale", originalScale,
				"islocal", true,
				"time", 0.5f
			));
			
			yield return new WaitForSeconds(0.5f);
			
			// Since one chain is the losing one, tier chains.Length-1 means every good chain was
			// pulled; for example, 5 chains end at tier 4 with the done panel. Otherwise the
			// continue panel asks whether to risk another pull.
			if ( dokiDokiGame.currentTier >= chains.Length-1 ){
				MusicManager.Loop("StageClear", true, 0.2f);
				alertDoneTitleLabel.Text = Language.Get("LoginBonus","LoginBonusUI");
				alertDoneMsgLabel.Text = Language.Get("AllBonusSuccessDialogMessage","LoginBonusUI");
				alertDonePanel.BringIn();
			}else{
				alertContinueTitleLabel.Text = Language.Get("LoginBonus","LoginBonusUI");
				alertContinueMsgLabel.Text = Language.Get("ContinueDialogMessage","LoginBonusUI");
				alertContinuePanel.BringIn();
			}
		}
	}
	
	
	
	/// <summary>
	/// Brings in panel index 2, then posts only the tier 0 bonus and resets the tier.
	/// </summary>
	private void DoFailureFlow(){
		MusicManager.Loop("Chase", true, 0.2f);
		panelManager.BringIn(2);
		dokiDokiGame.ClaimReward(false);
	}
	
}
