/*
 * Runs the daily login bonus presentation and records the reward as claimed. A regular run shows
 * six entries of the current month's calendar and slides them one slot. A new-player run shows ten
 * entries from a fixed list. Both start paths grant the reward and save player data before any
 * animation starts, then launch DoStartLoginBonus. That coroutine scales the panel in, animates
 * the current cell and its reward thumbnails, then shows either the close button or the DokiDoki
 * game button. Skipping stops every coroutine and lets FinishLoginBonusAnimations snap everything
 * to the same end state the coroutine would reach.
 */
using UnityEngine;
using System.Collections;

public class LoginBonusManager : MonoBehaviour
{
	public GameObject bonusCellViewPrefab;
	public GameObject bonusParticleSystem;
	public Transform guiElementsParentTransform;
	public Transform maskingElementsParentTransform;

	public Camera maskingCamera;

	public GameObject panel;
	public GameObject normalBG;
	public GameObject newBG;
	public float zPos = -500f;	// want small, but above all cropping planes

	/// <summary>
	/// Slot transforms for the regular run. Cell i starts at slot i+1 and slides to slot i, so at
	/// least seven are needed for the six cells.
	/// </summary>
	public Transform[] bonusEntryPosTransforms;
	public Transform bonusGivingAniTransform;

	public Transform	playerAvatarTransform;
	private GameObject	_playerAvatar;

	public AnimationClip walkAnimation;
	public AnimationClip winAnimation;
	public AnimationClip idleAnimation;

	/// <summary>
	/// The previously claimed entry, shown in the first regular slot. It is null after a month
	/// change.
	/// </summary>
	private LoginBonusEntry _lastEntry;
	private LoginBonusEntry _currentEntry;
	private LoginBonusCellView _currentEntryCellView;

	private LoginBonusEntry[] _allBonusEntries;
	private LoginBonusCellView[] _allBonusCellViews;

	public SpriteText bonusNumLabel;
	public SpriteText loginBonusTitleLabel;
	public SpriteText mainMsgTextLabel;
	public UIButton closeButton;
	public UIButton skipButton;
	public UIButton dokiDokiGameButton;

	/// <summary>
	/// Set by SkipButtonTap and read by DoStartLoginBonus so the walk animation is not started
	/// after a skip.
	/// </summary>
	bool skip = false;
	/// <summary>
	/// True from a start call until the coroutine or FinishLoginBonusAnimations ends. It gates the
	/// test button, the close button and skipping.
	/// </summary>
	bool doingBonus = false;
	bool doingNewBonus = false;

	public bool testRealDataGUI = false;

	/// <summary>
	/// Slot transforms for the new-player run, one per entry, so ten are needed.
	/// </summary>
	public Transform[] bonusEntryPosTransformsForNewBonus;
	/// <summary>
	/// The local position the current cell returns to after its enlarged reveal.
	/// FinishLoginBonusAnimations also snaps the cell back here.
	/// </summary>
	public Vector3 currentEntryHomePosition;

	/// <summary>
	/// Raised before each panel tween and cleared by iTweenCompleteGeneric. DoStartLoginBonus polls
	/// it every 0.1 seconds to wait for the tween to end.
	/// </summary>
	private bool iTweenActive = false;
	private GameObject instantiatedPS;
	/// <summary>
	/// Movers for reward thumbnails that fly out of the current cell. CreateEffectObject sizes it
	/// to the current entry's bonus count.
	/// </summary>
	private GameObject[] instantiatedThumbnails;

	/// <summary>
	/// Test-only button that forces a regular run, shown only when testRealDataGUI is set.
	/// </summary>
	void OnGUI()
	{
		if (testRealDataGUI)
		{
			GUILayout.BeginArea(new Rect(10,20,200,30));
			if (!doingBonus && GUILayout.Button("ログインボーナス"))
			{
				// If the saved position is past the month's last position plus four, it is reset
				// to 0 so the six lookups start from the beginning. For example, a maximum of 28
				// and a saved position of 33 resets it.
				if (PlayerData.instance.lastLoginBonusPos > LoginBonusDataManager.GetMaxPosFor(PlayerData.instance.lastLoginBonusMonth) + 4)
				{
					PlayerData.instance.lastLoginBonusPos = 0;
				}
				
				SyncManager.isEligibleForLoginBonus = true;
				
				TryStartLoginBonus();
			}
			GUILayout.EndArea();
		}
	}
	
	public void OnDokiDokiGameButtonTapped (object sender)
	{
		LevelLoader.LoadLevel("DokiDokiGame", false);
	}

	public void CloseButtonTap (object sender)
	{
		// Closing is refused while an animation is running. Skipping or letting the coroutine
		// finish clears doingBonus.
		if (doingBonus) return;

		if (MyPageManager.instance != null)
		{
			MyPageManager.instance.UpdateGiftBadge();
		}
		
		panel.transform.position = new Vector3(2000, -2000, 5000);
		maskingCamera.gameObject.SetActive(false);
		panel.gameObject.SetActive(false);

		// After closing, MyPageManager runs the next login bonus if one is still due, otherwise
		// the news panel.
		if (SyncManager.isEligibleForLoginBonus)
			MyPageManager.instance.TryStartLoginBonus();
		else
			MyPageManager.instance.StartNewsPanel();
	}
	
	public void SkipButtonTap (object sender)
	{
		if (doingBonus)
		{
			skip = true;

			// This also stops any nested ShowItems or ShowItemsComeOut coroutine. Their tweens are
			// stopped and their objects are removed by FinishLoginBonusAnimations.
			StopAllCoroutines();
			skipButton.gameObject.SetActive(false);

			FinishLoginBonusAnimations(doingNewBonus);
		}
	}
	
	public void TryStartLoginBonus()
	{
		if (!SyncManager.isEligibleForLoginBonus)
		{
			return;
		}
		
		if (!LoginBonusDataManager.HasData())
		{
			return;
		}

		skip = false;
		doingBonus = true;
		ChangePanelBackground();

		skipButton.gameObject.SetActive(true);
		dokiDokiGameButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);

		panel.transform.position = new Vector3(2000, -2000, 5000);
		panel.gameObject.SetActive(true);
		maskingCamera.gameObject.SetActive(true);
		mainMsgTextLabel.gameObject.SetActive(false);

		// Looked up with the saved month before the month check below, so it stays set only when
		// the month has not changed.
		_lastEntry = LoginBonusDataManager.GetEntryFor(PlayerData.instance.lastLoginBonusMonth, PlayerData.instance.lastLoginBonusPos);
		
		int currentMonth = System.DateTime.Now.Month;
		// A new month restarts the calendar at position 0 and leaves the first slot empty.
		if (currentMonth != PlayerData.instance.lastLoginBonusMonth)
		{
			PlayerData.instance.lastLoginBonusPos = 0;
			PlayerData.instance.lastLoginBonusMonth = currentMonth;

			_lastEntry = null;
		}
		
		// The position claimed today. For example, a saved position of 3 makes today 4, and the
		// six cells show positions 3 through 8.
		int newPos = PlayerData.instance.lastLoginBonusPos + 1;
		
		_currentEntry = LoginBonusDataManager.GetEntryFor(currentMonth, newPos);

		// Index 0 is the last claimed entry, 1 is today's, and 2 to 5 are the next four. Lookups
		// past the month's end are passed to GetEntryFor as they are.
		_allBonusEntries = new LoginBonusEntry[6] {
			_lastEntry,
			_currentEntry,
			LoginBonusDataManager.GetEntryFor(currentMonth, newPos+1),
			LoginBonusDataManager.GetEntryFor(currentMonth, newPos+2),
			LoginBonusDataManager.GetEntryFor(currentMonth, newPos+3),
			LoginBonusDataManager.GetEntryFor(currentMonth, newPos+4)
		};

		// destroy any instances that we might be lingering there from before
		if (_allBonusCellViews != null)
		{
			// Removes the cells from a previous run so repeated starts do not stack cell views.
			foreach (LoginBonusCellView lbcv in _allBonusCellViews)
			{
				Destroy(lbcv.gameObject);
			}
		}

		// create anew
		_allBonusCellViews = new LoginBonusCellView[6];
		for (int i=0; i<_allBonusEntries.Length; i++)
		{
			// create the new cell view
			_allBonusCellViews[i] = (Instantiate(bonusCellViewPrefab) as GameObject).GetComponent<LoginBonusCellView>();
			
			// give it the data
			_allBonusCellViews[i].SetData(_allBonusEntries[i], i==0);
			
			// add it to the panel
			_allBonusCellViews[i].transform.parent = maskingElementsParentTransform;

			// move to the right position for the current time
			_allBonusCellViews[i].transform.localPosition = bonusEntryPosTransforms[i+1].transform.localPosition;

			// move to the right scale for the current time
			_allBonusCellViews[i].transform.localScale = bonusEntryPosTransforms[i+1].transform.localScale;

			// rotate to the right rotation for the current time
			_allBonusCellViews[i].transform.localRotation = bonusEntryPosTransforms[i+1].transform.localRotation;
		}

		// Today's cell is always index 1 in the regular layout.
		_currentEntryCellView = _allBonusCellViews[1];

		// Slot 1 is where index 1 ends up after the slide, not where it starts.
		currentEntryHomePosition = bonusEntryPosTransforms[1].transform.localPosition;

		// Create the player avatar
		if(_playerAvatar == null)
		{
			// The avatar is created once and reused. Later runs only reactivate it.
			_playerAvatar = Instantiate(MyPageManager.instance.characterPrefab) as GameObject;

			_playerAvatar.transform.parent = playerAvatarTransform;

			_playerAvatar.transform.localPosition = Vector3.zero;
			_playerAvatar.transform.localRotation = Quaternion.identity;
			_playerAvatar.transform.localScale /= 3f;

			_playerAvatar.GetComponent<AgentClothesInstantiater>().LoadCurrentPlayerAppearance(
				delegate(bool obj) {

					Renderer[] rendererList = _playerAvatar.GetComponentsInChildren<Renderer>(true);
					foreach(Renderer renderer in rendererList)
					{
						// The callback puts every avatar renderer on the masking parent's layer,
						// matching the cell views under that parent.
						renderer.gameObject.layer = maskingElementsParentTransform.gameObject.layer;
					}
				}
			);
			
		}
		else
		{
			_playerAvatar.SetActive(true);
		}

		playerAvatarTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);

		bonusNumLabel.Text = string.Format(Language.Get("MyPageBonusNumFormat", "LoginBonusUI"), newPos);

		loginBonusTitleLabel.Text = Language.Get("MyPageLoginBonusTitle", "LoginBonusUI");

		// The present-box grant and the new position and month are written between
		// delayPlayerPrefsSave true and false, then saved once. The reward is therefore stored
		// before the animation, and skipping or closing cannot undo it.
		PlayerData.instance.delayPlayerPrefsSave = true;
		if (_currentEntry != null)
		{
			_currentEntry.DoAllBonusesToPresentBox(true);
		}
		SyncManager.isEligibleForLoginBonus = false;
		PlayerData.instance.lastLoginBonusPos = newPos;
		PlayerData.instance.lastLoginBonusMonth = currentMonth;
		PlayerData.instance.delayPlayerPrefsSave = false;
		PlayerData.instance.SavePlayerDataToPlayerPrefs();

		StartCoroutine(DoStartLoginBonus());
	}

	public void TryStartLoginBonusForNewPlayer()
	{
		skip = false;
		doingBonus = true;
		doingNewBonus = true;
		ChangePanelBackground(true);

		skipButton.gameObject.SetActive(true);
		dokiDokiGameButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);

		panel.transform.position = new Vector3(2000, -2000, 5000);
		panel.gameObject.SetActive(true);
		maskingCamera.gameObject.SetActive(true);
		mainMsgTextLabel.gameObject.SetActive(false);

		// Days logged in since the tutorial, used as a zero-based index into the ten entries. It
		// must be 0 to 9 or the lookups below go out of range. For example, 12 total logins with
		// 10 at the tutorial gives index 2, and the label reads 3.
		int totalDailyCounter = PlayerData.instance.totalDailyLogin - PlayerData.instance.totalDailyLoginAtDoneTutorial;
		int bonusCounter = totalDailyCounter+1;
		
		// Every new-player entry comes from fixed month key 5, positions 1 to 10, whatever the
		// current month.
		_allBonusEntries = new LoginBonusEntry[10] {
			LoginBonusDataManager.GetEntryFor(5, 1),
			LoginBonusDataManager.GetEntryFor(5, 2),
			LoginBonusDataManager.GetEntryFor(5, 3),
			LoginBonusDataManager.GetEntryFor(5, 4),
			LoginBonusDataManager.GetEntryFor(5, 5),
			LoginBonusDataManager.GetEntryFor(5, 6),
			LoginBonusDataManager.GetEntryFor(5, 7),
			LoginBonusDataManager.GetEntryFor(5, 8),
			LoginBonusDataManager.GetEntryFor(5, 9),
			LoginBonusDataManager.GetEntryFor(5, 10)
		};

		_currentEntry = _allBonusEntries[totalDailyCounter];

		// destroy any instances that we might be lingering there from before
		if (_allBonusCellViews != null)
		{
			foreach (LoginBonusCellView lbcv in _allBonusCellViews)
			{
				Destroy(lbcv.gameObject);
			}
		}

		// create anew
		_allBonusCellViews = new LoginBonusCellView[10];
		for (int i=0; i<_allBonusEntries.Length; i++)
		{
			// create the new cell view
			_allBonusCellViews[i] = (Instantiate(bonusCellViewPrefab) as GameObject).GetComponent<LoginBonusCellView>();
			
			// give it the data
			_allBonusCellViews[i].SetData(_allBonusEntries[i], i<totalDailyCounter, true);
			
			// add it to the panel
			_allBonusCellViews[i].transform.parent = maskingElementsParentTransform;

			_allBonusCellViews[i].transform.localPosition = bonusEntryPosTransformsForNewBonus[i].transform.localPosition;
			_allBonusCellViews[i].transform.localScale = bonusEntryPosTransformsForNewBonus[i].transform.localScale;
			_allBonusCellViews[i].transform.localRotation = bonusEntryPosTransformsForNewBonus[i].transform.localRotation;
		}
		
		_currentEntryCellView = _allBonusCellViews[totalDailyCounter];
		
		currentEntryHomePosition = bonusEntryPosTransformsForNewBonus[totalDailyCounter].transform.localPosition;

		// The number label is moved onto the slot transform so it stays put while the cell moves.
		// It is put back under the cell at the end of the coroutine or in
		// FinishLoginBonusAnimations.
		_currentEntryCellView.numberLabel.transform.parent = bonusEntryPosTransformsForNewBonus[totalDailyCounter].transform;

		// The new-player run shows no avatar.
		if(_playerAvatar != null)
		{
			_playerAvatar.SetActive(false);
		}

		playerAvatarTransform.localRotation = Quaternion.Euler(0f, 90f, 0f);
		
		bonusNumLabel.Text = string.Format(Language.Get("MyPageBonusNumFormat", "LoginBonusUI"), bonusCounter);
		
		loginBonusTitleLabel.Text = Language.Get("MyPageNewLoginBonusTitle", "LoginBonusUI");

		PlayerData.instance.delayPlayerPrefsSave = true;
		// 本日分のログインボーナスがあれば、事前にプレゼントボックスに足しておく
		if (_currentEntry != null)
		{
			_currentEntry.DoAllBonusesToPresentBox(true);
		}
		
		// Only the new-player flag is cleared. The saved regular calendar position is left as it
		// was.
		SyncManager.instance.isEligibleForNewLoginBonus = false;
		
		PlayerData.instance.delayPlayerPrefsSave = false;
		PlayerData.instance.SavePlayerDataToPlayerPrefs();

		StartCoroutine(DoStartLoginBonus(true));
	}


	public void ChangePanelBackground(bool isNewLoginBonus = false)
	{
		normalBG.SetActive(!isNewLoginBonus);
		newBG.SetActive(isNewLoginBonus);
	}

	/// <summary>
	/// Puts the panel into the finished state of DoStartLoginBonus after a skip. It stops tweens,
	/// snaps transforms, removes thumbnails and particles, sets the message and chooses the exit
	/// button.
	/// </summary>
	private void FinishLoginBonusAnimations(bool isNewLoginBonus = false)
	{
		// stop all the animations now cos we skipping
		iTween.Stop(panel);
		panel.transform.position = new Vector3(0f, 0f, zPos);

		panel.transform.localScale = Vector3.one;


		iTween.Stop(_currentEntryCellView.gameObject);

		if (!isNewLoginBonus) {
			for (int i = 0; i < _allBonusEntries.Length; i++) {
				// Each regular cell snaps to slot i, the same target its slide tween uses.
				iTween.Stop (_allBonusCellViews [i].gameObject);
				_allBonusCellViews [i].transform.localPosition = bonusEntryPosTransforms [i].transform.localPosition;

			}
		}

		iTweenActive = false;
		
		playerAvatarTransform.localRotation = Quaternion.Euler(0f, -180f, 0f);
		if (!isNewLoginBonus) {
			if (_currentEntry == null || _currentEntry.bonusType == LoginBonusTypes.NONE) {
				// The avatar is idle when there is no reward and plays the win animation when
				// there is one, as at the end of the animated path.
				_playerAvatar.animation.Play(idleAnimation.name);
			} else {
				_playerAvatar.animation.Play(winAnimation.name);
			}
		}
		_currentEntryCellView.transform.localPosition = currentEntryHomePosition;
		_currentEntryCellView.transform.localScale = Vector3.one;

		// Puts back the number label that the new-player path moved onto a slot transform.
		_currentEntryCellView.numberLabel.transform.parent = _currentEntryCellView.transform;

		if(instantiatedThumbnails != null)
		{
			// Entries may already be null where ShowItemsComeOut removed them.
			for(int i=0;i<instantiatedThumbnails.Length;i++)
			{
				if(instantiatedThumbnails[i] != null)
				{
					Destroy(instantiatedThumbnails[i]);
				}
			}
		}
		instantiatedThumbnails = null;


		DestroyEffectObject();

		if (_currentEntry == null || _currentEntry.bonusType == LoginBonusTypes.NONE)
		{
			mainMsgTextLabel.gameObject.SetActive(false);
		}
		else
		{
			mainMsgTextLabel.gameObject.SetActive(true);
			mainMsgTextLabel.Text = string.Format(Language.Get("MyPageBonusGetMsg", "LoginBonusUI"), _currentEntry.GetLocalizedMyPageBonusList());
			mainMsgTextLabel.SetColor(new Color(0f, 0.823f, 1f, 1f));
		}

		// Passes true, unlike the animated path, which calls OpenBox() with no argument.
		_currentEntryCellView.OpenBox(true);
		skipButton.gameObject.SetActive(false);
		
		// An entry with DokiDoki data gets the game button instead of the close button. A null
		// entry always gets the close button.
		if (_currentEntry == null || string.IsNullOrEmpty(_currentEntry.dokiDokiData))
		{
			dokiDokiGameButton.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(true);
		}
		else
		{
			closeButton.gameObject.SetActive(false);
			dokiDokiGameButton.gameObject.SetActive(true);
		}
		skip = false;
		doingBonus = false;
		doingNewBonus = false;
	}
	
	/// <summary>
	/// Target of the oncomplete callbacks on the panel tweens. It releases the polling loops in
	/// DoStartLoginBonus.
	/// </summary>
	private void iTweenCompleteGeneric()
	{
		iTweenActive = false;
	}
	
	private IEnumerator DoStartLoginBonus(bool isNewLoginBonus = false)
	{
		// Waits until the end of the frame after the start call before touching the panel.
		yield return new WaitForEndOfFrame();
		// Input is blocked through the scale-in and punch and released before the reward sequence.
		// That leaves the skip button usable from then on.
		UIManager.instance.blockInput = true;

		// slide it in
		if (!isNewLoginBonus) {
		} else {
			// The new-player run places every entry's thumbnails on the cells before the panel
			// appears.
			yield return StartCoroutine ("ShowItems");
		}

		panel.transform.position = new Vector3(0f, 0f, zPos);
		// The panel grows from 0.001 to full scale over one second.
		panel.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		iTween.ScaleTo(panel, iTween.Hash("scale", Vector3.one, "isLocal", true, "time", 1f, "easetype", iTween.EaseType.easeInExpo, "oncomplete", "iTweenCompleteGeneric", "oncompletetarget", gameObject));
		iTweenActive = true;
		while (iTweenActive) yield return new WaitForSeconds(0.1f);

		// golden rule
		panel.transform.localScale = Vector3.one;

		// punch it
		iTween.PunchScale(panel, iTween.Hash("amount", new Vector3(0.2f, 0.2f, 0.2f), "time", 1f, "oncomplete", "iTweenCompleteGeneric", "oncompletetarget", gameObject));
		// The punch adds up to 0.2 to each axis and settles back to the full scale restored just
		// above.
		iTweenActive = true;
		while (iTweenActive) yield return new WaitForSeconds(0.1f);

		// ok, inputs relevant now
		UIManager.instance.blockInput = false;

		if (!isNewLoginBonus)
		{
			if (!skip)
			{
				_playerAvatar.animation.Play(walkAnimation.name);
			}
		}

		// pales effect
		if (!isNewLoginBonus) {
			for (int i = 0; i < _allBonusEntries.Length; i++) {
				// Staggered slide: cell i starts after 0.25*(i+1) seconds and moves for one
				// second. Cell 0 starts at 0.25 s, and cell 5 starts at 1.5 s and arrives at 2.5
				// s.
				iTween.MoveTo(_allBonusCellViews [i].gameObject, iTween.Hash("position", bonusEntryPosTransforms [i].transform.localPosition, "isLocal", true, "delay", 0.25f * (i + 1), "time", 1f, "easetype", iTween.EaseType.linear));
			}
		}
		// The reward step starts 1.6 seconds in, while the later cells are still sliding.
		yield return new WaitForSeconds(1.6f);

		playerAvatarTransform.localRotation = Quaternion.Euler(0f, -180f, 0f);
		if (_currentEntry == null || _currentEntry.bonusType == LoginBonusTypes.NONE)
		{
			if(!isNewLoginBonus)
			{
				_playerAvatar.animation.Play(idleAnimation.name);
			}

			mainMsgTextLabel.gameObject.SetActive(false);
		}
		else
		{
			if(!isNewLoginBonus)
			{
				_playerAvatar.animation.Play(winAnimation.name);
			}
			
			yield return new WaitForSeconds(1f);

			// Today's cell moves to the giving point and doubles in size over 0.8 seconds.
			iTween.MoveTo(_currentEntryCellView.gameObject, iTween.Hash("position", bonusGivingAniTransform.transform.localPosition, "isLocal", true, "delay", 0, "time", 0.8f, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(_currentEntryCellView.gameObject, iTween.Hash("scale", new Vector3(2,2,2), "isLocal", true, "time", 0.8f));

			if(isNewLoginBonus)
			{
				// particles
				yield return new WaitForSeconds(0.79f);
				// Particles start 0.79 seconds in, just before the 0.8-second move ends.
				CreateEffectObject(true);
			}
			
			mainMsgTextLabel.gameObject.SetActive(true);
			mainMsgTextLabel.Text = string.Format(Language.Get("MyPageBonusGetMsg", "LoginBonusUI"), _currentEntry.GetLocalizedMyPageBonusList());
			// The message starts fully transparent and fades to the same blue that
			// FinishLoginBonusAnimations sets directly.
			mainMsgTextLabel.SetColor(new Color(1,1,1,0f));
			FadeText.Do(mainMsgTextLabel, EZAnimation.ANIM_MODE.To, new Color(0f, 0.823f, 1f, 1f), EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.Linear), 0.6f, 0.2f, null, null);


			yield return new WaitForSeconds(0.8f);
			
			_currentEntryCellView.OpenBox();
			
			yield return new WaitForSeconds(1.6f);

			if(!isNewLoginBonus)
			{
				// Only the regular run flies thumbnails out of the opened box. The new-player run
				// already showed them in ShowItems.
				yield return StartCoroutine("ShowItemsComeOut");
			}

			
			if(isNewLoginBonus)
			{
				yield return new WaitForSeconds(5f);
				// In the new-player run, the particles created above stay for 5 seconds before
				// they are removed.
				DestroyEffectObject();
			}

			iTween.MoveTo(_currentEntryCellView.gameObject, iTween.Hash("position", currentEntryHomePosition, "isLocal", true, "delay", 0, "time", 0.33f, "easetype", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(_currentEntryCellView.gameObject, iTween.Hash("scale", new Vector3(1,1,1), "isLocal", true, "time", 0.33f));

			// Waits 0.34 seconds, just past the 0.33-second return, so the label is moved back
			// only after the cell has settled.
			yield return new WaitForSeconds(0.34f);

			_currentEntryCellView.numberLabel.transform.parent = _currentEntryCellView.transform;

		}

		skipButton.gameObject.SetActive(false);

		// Same exit-button choice as FinishLoginBonusAnimations.
		if (_currentEntry == null || string.IsNullOrEmpty(_currentEntry.dokiDokiData))
		{
			closeButton.gameObject.SetActive(true);
			dokiDokiGameButton.gameObject.SetActive(false);
		}
		else
		{
			closeButton.gameObject.SetActive(false);
			dokiDokiGameButton.gameObject.SetActive(true);
		}
		skip = false;
		doingBonus = false;
		doingNewBonus = false;
	}

	/// <summary>
	/// Flies one thumbnail per bonus of today's entry from the cell's start transform to its end
	/// transform, one after another.
	/// </summary>
	private IEnumerator ShowItemsComeOut()
	{
		// Must run before the loop, because it allocates instantiatedThumbnails with one slot per
		// bonus.
		CreateEffectObject(false);

		for(int i=0 ; i < _currentEntry.GetMyPageBonusesCount() ; i++)
		{
			ItemData itemData;
			CurrencyType currType;
			int currVal;

			// A null itemData means the bonus is currency and currType selects its prefab.
			_currentEntry.GetBonusDetails(i, true, out itemData, out currType, out currVal);

			GameObject thumbnailMover = new GameObject("Thumbnail Mover");
			thumbnailMover.transform.ResetTransformLocally();

			GameObject thumbnailObj;

			if(itemData == null)
			{
				thumbnailObj = Instantiate(PresentBoxCurrencyGift.GetResourceForCurrency(currType)) as GameObject;

			}
			else
			{
				if (itemData.isConsumable)
				{
					thumbnailObj = Instantiate(Resources.Load<GameObject>("ItemThumbnail/"+itemData.iKey)) as GameObject;
					// Consumables use a prefab named by the item key and are shrunk to 70%.
					thumbnailObj.transform.localScale *= 0.7f;
				}
				else
				{
					// Non-consumables share one equipment prefab, which ShowThumbnail fills in and
					// which is turned 180 degrees about Y.
					thumbnailObj = Instantiate(Resources.Load<GameObject>("ItemThumbnail/specialItemEquipment")) as GameObject;
				
					thumbnailObj.GetComponent<ClothesThumbnailDisplay>().ShowThumbnail(itemData, 0);

					thumbnailObj.transform.localRotation = Quaternion.Euler(0, 180f, 0);
				}
			}
			// The thumbnail sits at the mover's origin, so the tweens move and scale only the
			// mover.
			thumbnailObj.transform.parent = thumbnailMover.transform;
			thumbnailObj.transform.localPosition = Vector3.zero;

			thumbnailMover.transform.parent = _currentEntryCellView.thumbAniTransformStart.parent;
			thumbnailMover.transform.CopyTransformLocally(_currentEntryCellView.thumbAniTransformStart);
			thumbnailMover.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

			Renderer[] rendererList = thumbnailObj.GetComponentsInChildren<Renderer>(true);
			foreach(Renderer renderer in rendererList)
			{
				// Renderers take the start transform's layer so they match the cell's layer.
				renderer.gameObject.layer = _currentEntryCellView.thumbAniTransformStart.gameObject.layer;
			}

			instantiatedThumbnails[i] = thumbnailMover;
			
			// The path runs from the start, to 1.75 units above it, to the end over 3 seconds. The
			// scale-up lasts 1.9 seconds, and the punch starts at 2 seconds and plays the item
			// sound.
			iTween.MoveTo(thumbnailMover, iTween.Hash("path", new Vector3[]{_currentEntryCellView.thumbAniTransformStart.localPosition, _currentEntryCellView.thumbAniTransformStart.localPosition+new Vector3(0f, 1.75f, 0f), _currentEntryCellView.thumbAniTransformEnd.localPosition}, "movetopath", false, "time", 3, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
			iTween.ScaleTo(thumbnailMover, iTween.Hash("scale", _currentEntryCellView.thumbAniTransformEnd.localScale, "time", 1.9f, "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));
			iTween.PunchScale(thumbnailMover, iTween.Hash("amount", _currentEntryCellView.thumbAniTransformEnd.localScale/3f, "time", 1, "delay", 2,
			                                              "onstarttarget", gameObject, "onstart", "PlayGotItemSound",
			                                              "isLocal", true, "easeType", iTween.EaseType.easeOutExpo));

			// After the first item, each previous thumbnail is removed 0.5 seconds into the next
			// one's flight. Each one therefore lives 3.5 seconds, and items start 3 seconds apart.
			if(i > 0)
			{
				yield return new WaitForSeconds(0.5f);
				if(instantiatedThumbnails[i-1] != null)
				{
					Destroy(instantiatedThumbnails[i-1]);
				}
				instantiatedThumbnails[i-1] = null;

				yield return new WaitForSeconds(2.5f);
			}
			else
			{
				yield return new WaitForSeconds(3f);
			}
		}

		yield return new WaitForSeconds(0.5f);
		// The last thumbnail is removed here because the loop only ever removes the previous one.
		if(instantiatedThumbnails != null && instantiatedThumbnails[instantiatedThumbnails.Length-1] != null)
		{
			Destroy(instantiatedThumbnails[instantiatedThumbnails.Length-1]);
		}

		instantiatedThumbnails = null;
		yield return new WaitForSeconds(2.5f);

		DestroyEffectObject();
	}

	
	/// <summary>
	/// Places the thumbnail of every bonus of every shown entry directly at that cell's end
	/// transform, with no motion. These movers are not recorded in instantiatedThumbnails.
	/// </summary>
	private IEnumerator ShowItems()
	{
		for(int j=0; j < _allBonusEntries.Length; j++)
		{
			for(int i=0 ; i < _allBonusEntries[j].GetMyPageBonusesCount() ; i++)
			{
				ItemData itemData;
				CurrencyType currType;
				int currVal;
				
				_allBonusEntries[j].GetBonusDetails(i, true, out itemData, out currType, out currVal);
				
				// The name carries the entry index j.
				GameObject thumbnailMover = new GameObject("Thumbnail Mover"+ j.ToString());
				thumbnailMover.transform.ResetTransformLocally();
				
				GameObject thumbnailObj;
				
				if(itemData == null)
				{
					thumbnailObj = Instantiate(PresentBoxCurrencyGift.GetResourceForCurrency(currType)) as GameObject;
					
				}
				else
				{
					if (itemData.isConsumable)
					{
						thumbnailObj = Instantiate(Resources.Load<GameObject>("ItemThumbnail/"+itemData.iKey)) as GameObject;
						thumbnailObj.transform.localScale *= 0.7f;
					}
					else
					{
						thumbnailObj = Instantiate(Resources.Load<GameObject>("ItemThumbnail/specialItemEquipment")) as GameObject;
						
						thumbnailObj.GetComponent<ClothesThumbnailDisplay>().ShowThumbnail(itemData, 0);

						thumbnailObj.transform.localRotation = Quaternion.Euler(0, 180f, 0);
					}
				}
				thumbnailObj.transform.parent = thumbnailMover.transform;
				thumbnailObj.transform.localPosition = Vector3.zero;
				
				// Copies the end transform, so each thumbnail appears already in its final place.
				thumbnailMover.transform.parent = _allBonusCellViews[j].thumbAniTransformEnd.parent;
				thumbnailMover.transform.CopyTransformLocally(_allBonusCellViews[j].thumbAniTransformEnd);

				Renderer[] rendererList = thumbnailObj.GetComponentsInChildren<Renderer>(true);
				foreach(Renderer renderer in rendererList)
				{
					renderer.gameObject.layer = _allBonusCellViews[j].thumbAniTransformStart.gameObject.layer;
				}

			}
		}

		// After a short pause, any particle object left from earlier is removed.
		yield return new WaitForSeconds(0.01f);

		if(instantiatedPS != null)
		{
			Destroy(instantiatedPS);
		}

		instantiatedPS = null;
	}

	/// <summary>
	/// Spawns particles at the current cell's effect transform. It also resets
	/// instantiatedThumbnails to the size of the current entry's bonus list, which ShowItemsComeOut
	/// depends on.
	/// </summary>
	public void CreateEffectObject(bool isNewLoginBonus)
	{
		instantiatedPS = Instantiate(bonusParticleSystem) as GameObject;

		instantiatedPS.transform.position = _currentEntryCellView.particleEffectTransform.position;
		instantiatedPS.transform.rotation = _currentEntryCellView.particleEffectTransform.rotation;

		instantiatedThumbnails = new GameObject[_currentEntry.GetMyPageBonusesCount()];
	}

	/// <summary>
	/// Removes the particles if present and clears the reference, so repeated calls do nothing
	/// harmful.
	/// </summary>
	public void DestroyEffectObject()
	{
		if(instantiatedPS != null)
		{
			Destroy(instantiatedPS);
		}

		instantiatedPS = null;
	}

	/// <summary>
	/// Called by name through the punch tween's onstart callback in ShowItemsComeOut.
	/// </summary>
	void PlayGotItemSound()
	{
		AudioManager.OneShot("GotItem");
	}
}
