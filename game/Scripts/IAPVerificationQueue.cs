/*
 * A persistent component that retries server verification of pending purchase entries kept in
 * PlayerData, one entry at a time. Update triggers an attempt about every ten seconds of real
 * time, while ForceVerification starts a given entry at once and stores a completion callback. The
 * doingVerification flag blocks overlapping checks: it is set before a check starts and cleared on
 * every outcome of TryToVerifyEntry, including inside the asynchronous CustomDB replies. A
 * verified entry grants its currency and refreshes whatever currency displays exist, while a
 * rejected receipt marks the entry invalid and alerts the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class IAPVerificationQueue : MonoBehaviour 
{
	/// <summary>
	/// Seconds between automatic attempts, counted from the last attempt of either kind.
	/// </summary>
	const float submissionInterval = 10.0f;
	
	/// <summary>
	/// Starts at 0, so the first automatic attempt comes once ten seconds have passed since
	/// startup.
	/// </summary>
	float _lastSubmitTime = 0;
	bool _doingVerification = false;

	/// <summary>
	/// Receives the result of the check in progress; it is invoked once per outcome and then
	/// dropped when the flag is cleared.
	/// </summary>
	System.Action<bool> _currCompletionDelegate;

	/// <summary>
	/// Read from PlayerData on every access, so the scan always sees the stored list.
	/// </summary>
	List<IAPPendingEntry> entriesToSend { 
		get {
			return PlayerData.instance.GetPendingIAPEntries();
		}
	}

	public bool doingVerification {
		get {
			return _doingVerification;
		}

		// Dropping the callback here keeps a finished check's callback from being invoked by a
		// later one.
		set {
			_doingVerification = value;
			if (!value) {
				_currCompletionDelegate = null;
			}
		}
	}

	static private IAPVerificationQueue _instance = null;
	static public IAPVerificationQueue Instance { 
		get {
			// Casting to UnityEngine.Object uses Unity's null check, which also treats a destroyed
			// component as null and so rebuilds the queue.
			if ((Object)_instance == null) {
				GameObject go = new GameObject("IAPVerificationQueue");
				Object.DontDestroyOnLoad(go);
				_instance = go.AddComponent<IAPVerificationQueue>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Only touches Instance so the queue object exists and its Update starts retrying early.
	/// </summary>
	static public void Initialize() {
		if ((Object)_instance == null) {
			_instance = Instance;
		}
	}

	public void ForceVerification(IAPPendingEntry entry, System.Action<bool> onComplete) {
		// If a check is already running, this callback replaces the stored one and receives that
		// running check's result, while the given entry is not checked now.
		_currCompletionDelegate = onComplete;
		TryVerification(entry);
	}

	public bool IsDoingVerification() {
		return doingVerification;
	}

	void Update() {
		float currTime = Time.realtimeSinceStartup;
		if (currTime-_lastSubmitTime >= submissionInterval) {
			TryVerification();
		}
	}

	void TryVerification(IAPPendingEntry specificEntry = null) {
		// Stamped before the early returns, so even a skipped attempt delays the next automatic
		// one by a full interval.
		_lastSubmitTime = Time.realtimeSinceStartup;
		if (doingVerification) {
			return;
		}
		
		// A forced entry also needs a non-empty list, which IAPManager ensures by adding the entry
		// to PlayerData before forcing it.
		if (entriesToSend == null || entriesToSend.Count <= 0) {
			return;
		}
		
		doingVerification = true;

		if (specificEntry != null) {
			TryToVerifyEntry(specificEntry, true);
		} else {
			// Starts at most one check per pass; with entries [Verified, AndroidPending,
			// iOSPending] only the AndroidPending one starts now, and statuses not listed below
			// are skipped.
			for (int i=0; i < entriesToSend.Count; i++) {
				switch(entriesToSend[i].entryStatus) {
				case IAPPendingEntry.pendingEntryStatus.developer:
					// developer entries carry no receipt, so they only count in development builds
					if (Debug.isDebugBuild) {
						TryToVerifyEntry(entriesToSend[i], false);
						return;
					}
					break;
				case IAPPendingEntry.pendingEntryStatus.iOSPending:
				case IAPPendingEntry.pendingEntryStatus.iOSInvalid:
				case IAPPendingEntry.pendingEntryStatus.AndroidPending:
				case IAPPendingEntry.pendingEntryStatus.AndroidInvalid:
					TryToVerifyEntry(entriesToSend[i], false);
					return;
				}
			}
			// Nothing eligible was started, so no reply will clear the flag and it is released
			// here.
			doingVerification = false;
		}
	}

	/// <summary>
	/// Connection-error alerts appear only for forced checks, so background retries stay silent.
	/// </summary>
	void TryToVerifyEntry(IAPPendingEntry entry, bool showConnectionErrorMsg = false) {
		switch(entry.entryStatus) {
		case IAPPendingEntry.pendingEntryStatus.developer:
			if (!Debug.isDebugBuild) {
				// developer entries have no receipt to check outside development builds
				if (_currCompletionDelegate != null) {
					_currCompletionDelegate(false);
				}
				doingVerification = false;
				break;
			}
			// don't need to check, this is just for dev
			OnIAPVerified(entry);
			if (_currCompletionDelegate != null) {
				_currCompletionDelegate(true);
			}
			doingVerification = false;
			break;
		case IAPPendingEntry.pendingEntryStatus.iOSPending:
		case IAPPendingEntry.pendingEntryStatus.iOSInvalid:
			// Success requires arg1 true and an empty error; only the exact text "Invalid Receipt"
			// counts as a rejection, and any other failure leaves the status unchanged so a later
			// pass retries it.
			CustomDB.Instance.LogIOSIAP(entry, (bool arg1, CustomDBResponse arg2) => {
				if (arg1 && string.IsNullOrEmpty(arg2.error)) {
					OnIAPVerified(entry);
					if (_currCompletionDelegate != null) {
						_currCompletionDelegate(true);
					}
					
				} else if (arg2 != null && arg2.error == "Invalid Receipt") {
					OnIAPInvalid(entry, IAPPendingEntry.pendingEntryStatus.iOSInvalid);
					
					if (_currCompletionDelegate != null) {
						_currCompletionDelegate(false);
					}
				} else {
					if (showConnectionErrorMsg) {
						// alert user that we couldnt validate the request
						// but its ok, it is connection error, so it will retry when the user comes online
						string errTitle = Language.Get("ReceiptValidationErrorTitle", "ShopUI");
						string errMsg = string.Format(Language.Get("ReceiptValidationErrorMsg", "ShopUI"), entry.terraAmount, entry.date.ToString("g", Language.CurrentCulture()));
						EtceteraAndroid.showAlert(errTitle, errMsg, Language.Get("Ok", "CommonStrings"));
					}

					Debug.LogError(arg2.error);
					if (_currCompletionDelegate != null) {
						_currCompletionDelegate(false);
					}
				}
				// Cleared only once the reply arrives, so Update cannot start a second check
				// meanwhile.
				doingVerification = false;
			});
			break;
		case IAPPendingEntry.pendingEntryStatus.AndroidPending:
		case IAPPendingEntry.pendingEntryStatus.AndroidInvalid:
			CustomDB.Instance.LogAndroidIAP(entry, (bool arg1, CustomDBResponse arg2) => {
				if (arg1 && string.IsNullOrEmpty(arg2.error)) {
					OnIAPVerified(entry);

					if (_currCompletionDelegate != null) { 
						_currCompletionDelegate(true);
					}
					
				} else if (arg2 != null && arg2.error == "Invalid Receipt") {
					OnIAPInvalid(entry, IAPPendingEntry.pendingEntryStatus.AndroidInvalid);
					
					if (_currCompletionDelegate != null) {
						_currCompletionDelegate(false);
					}
				} else {
					if (showConnectionErrorMsg) {
						// alert user that we couldnt validate the request
						// but its ok, it is connection error, so it will retry when the user comes online
						string errTitle = Language.Get("ReceiptValidationErrorTitle", "ShopUI");
						string errMsg = string.Format(Language.Get("ReceiptValidationErrorMsg", "ShopUI"), entry.terraAmount, entry.date.ToString("g", Language.CurrentCulture()));
						EtceteraAndroid.showAlert(errTitle, errMsg, Language.Get("Ok", "CommonStrings"));
					}

					if (_currCompletionDelegate != null) {
						_currCompletionDelegate(false);
					}
				}
				doingVerification = false;
			});
			break;
		// Reached by a forced entry whose status is not retryable, such as Verified.
		default:
			if (_currCompletionDelegate != null) {
				// we shouldnt be here. just inform the complete delegate that we failed.
				_currCompletionDelegate(false);
			}
			doingVerification = false;
			break;
		}
	}

	/// <summary>
	/// Marks the entry Verified before handing it to PlayerData, then alerts the player, adds the
	/// entry's currency and refreshes any open currency displays.
	/// </summary>
	void OnIAPVerified(IAPPendingEntry entry) {
		entry.entryStatus = IAPPendingEntry.pendingEntryStatus.Verified;
		PlayerData.instance.OnIAPVerified(entry);

		string productIdentifier = entry.productIdentifier;
		int purchasedTerraAmount = entry.terraAmount;

		string successTitle = Language.Get("ReceiptValidationSuccessTitle", "ShopUI");
		string successMsg = string.Format(Language.Get("ReceiptValidationSuccessMsg", "ShopUI"), entry.terraAmount, entry.date.ToString("g", Language.CurrentCulture()));
		EtceteraAndroid.showAlert(successTitle, successMsg, Language.Get("Ok", "CommonStrings"));

		// propogate changes
		PlayerData.instance.IncreaseTerra(purchasedTerraAmount, true);
		
		// tell the googe analystics manager that someone bought this thing!
		if (GameUI.instance != null) {
			GoogleAnalytics.ReportItemPurchase(productIdentifier);
		} else if (ShopManager.instance != null) {
			GoogleAnalytics.ReportItemPurchase(productIdentifier);
		} else {
			GoogleAnalytics.ReportItemPurchase(productIdentifier);
		}
		
		Game.instance.needSync = true;
		
		if (ShopManager.instance != null) {
			ShopManager.instance.UpdateCurrencyText();
		}
		
		if (GameUI.instance != null) {
			GameUI.instance.gameOverDialog.UpdateCurrencyText();
		}

		// for mypage purchase :/
		MyPageTerraPurchaser myPage = Object.FindObjectOfType<MyPageTerraPurchaser>();
		if (myPage != null) {
			myPage.OnTerraPurchased();
		}
	}

	/// <summary>
	/// A first rejection of a pending entry only changes its status in place; when the entry is
	/// already invalid, PlayerData is told, with false passed if the platform status changes. For
	/// example, AndroidPending rejected becomes AndroidInvalid without a PlayerData call, and a
	/// second rejection then calls OnIAPInvalid(entry).
	/// </summary>
	void OnIAPInvalid(IAPPendingEntry entry, IAPPendingEntry.pendingEntryStatus newStatus) {
		if (entry.entryStatus == IAPPendingEntry.pendingEntryStatus.AndroidInvalid || entry.entryStatus == IAPPendingEntry.pendingEntryStatus.iOSInvalid) {
			if (newStatus == entry.entryStatus) {
				entry.entryStatus = newStatus;
				PlayerData.instance.OnIAPInvalid(entry);
			} else {
				entry.entryStatus = newStatus;
				PlayerData.instance.OnIAPInvalid(entry, false);
			}
		} else {
			entry.entryStatus = newStatus;
		}

		// alert user
		string failTitle = Language.Get("ReceiptValidationFailTitle", "ShopUI");
		string failMsg = string.Format(Language.Get("ReceiptValidationFailMsg", "ShopUI"), entry.terraAmount, entry.date.ToString("g", Language.CurrentCulture()));
		EtceteraAndroid.showAlert(failTitle, failMsg, Language.Get("Ok", "CommonStrings"));
	}
}
