using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// Persistent singleton that downloads the login-bonus calendar and refreshes it on a timer.
/// </summary>
public class LoginBonusDataManager : MonoBehaviour {
	
	private static string DATA_URL {
		get {
			// The tick count makes each URL unique, so caches do not return an old copy.
			return "http://game-news.example/LoginBonusData.txt?nocache=" + System.DateTime.Now.Ticks;
		}
	}

	private static bool dataDownloaded = false; // this gets toggled if even an empty data gets downloaded
	
	private static LoginBonusEntry[] bonusesData = null; // null until data is downloaded
	
	private static LoginBonusDataManager _instance = null;
	private static LoginBonusDataManager instance { get {
			if(_instance == null) {
				GameObject obj = new GameObject("MyPageLoginBonusDataManager", typeof (LoginBonusDataManager));
				_instance = obj.GetComponent<LoginBonusDataManager>();
				UnityEngine.Object.DontDestroyOnLoad(obj);
				// The download starts when the object is first created, so the first access to the
				// instance also begins fetching.
				_instance._DownloadData();
			}
			return _instance;
		}}

	static float lastUpdateTime = -1f;
	
	bool currentlyDownloading = false;

	void Awake() {
		// The getter already set _instance before Awake ran, so a self-match means this is the
		// same object and nothing more is needed.
		if (this == _instance) {
			// we already are done, just disregard this
			return;
		}
		
		if (_instance != null) {
			// destroy this, we already exist
			Destroy (gameObject);
		}
		else {
			_instance = this;
			DontDestroyOnLoad(gameObject);
			_instance._DownloadData();
		}
	}
	
	public static void Initialize() {
		if (_instance == null) {
			_instance = instance;
		}
	}
	
	public static LoginBonusEntry[] GetAllBonusesData() {
		if (dataDownloaded == false) {
			// we havent downloaded or done our first attempt for whatever reason. redo
			instance._DownloadData();
		}

		if (bonusesData != null) {
			return bonusesData;
		}
		return null;
	}
	
	//---------------------------------------------------------------------
	// Public Methods
	//---------------------------------------------------------------------
	
	public static void DownloadData() {
		instance._DownloadData ();
	}
	
	public static bool HasData() {
		return dataDownloaded;
	}

	public static bool IsDownloading() {
		return instance.IsDownloadingData();
	}

	public static LoginBonusEntry GetEntryFor(int month, int day) {
		// Only checks the range 1–31; dates such as 31 February pass and simply find no entry.
		if (day <= 0 || day >= 32) {
			return null;
		}

		if (month <= 0 || month >= 13) {
			return null;
		}

		if (bonusesData != null) {
			foreach(LoginBonusEntry entry in bonusesData) {
				if (entry == null) {
					continue;
				}
				if (entry.dateMonth == month && entry.dateDay == day) {
					return entry;
				}
			}
		}

		return null;
	}

	public static int GetMaxPosFor(int month) {
		if (month <= 0 || month >= 13) {
			return -1;
		}
		
		if (bonusesData != null) {
			// Returns -1 when the month has no entries or no data has arrived.
			int maxPos = -1;
			foreach(LoginBonusEntry entry in bonusesData) {
				if (entry == null) {
					continue;
				}
				if (entry.dateMonth == month && entry.dateDay > maxPos) {
					maxPos = entry.dateDay;
				}
			}
			return maxPos;
		}
		
		return -1;
	}

	public static void DownloadAgainIfOld(float ifOlderThanSeconds) {
		instance._DownloadAgainIfOld(ifOlderThanSeconds);
	}
	
	//---------------------------------------------------------------------
	// Private Methods
	//---------------------------------------------------------------------

	public void _DownloadAgainIfOld(float ifOlderThanSeconds) {
		// Right after startup, lastUpdateTime is -1, so any threshold of zero or more triggers a
		// download.
		if (Time.realtimeSinceStartup - lastUpdateTime > ifOlderThanSeconds) {
			_DownloadData();
		}
	}

	public void _DownloadData() {
		StartCoroutine(DoDownloadData());
	}
	
	void Update() {
		// -1 means no download has ever started; otherwise refreshes run every 3 hours, or every
		// 60 seconds until data has arrived.
		if (lastUpdateTime == -1f) {
			// still downloading, dont retry until this download fails/succeeds
			return;
		}

		if (HasData() == true) {
			// data is at least present, so run along
			if ((Time.realtimeSinceStartup - lastUpdateTime) > (60 * 60 * 3)) {
				// i've last run this task 3 hours ago, so its pretty safe to do it again
				_DownloadData();
			}
		} else {
			// we havent downloaded any data, we need to figure out if the download failed
			if (Time.realtimeSinceStartup - lastUpdateTime > 60) {
				// give it some time to download
				_DownloadData();
			}
		}
	}

	public bool IsDownloadingData() {
		return currentlyDownloading;
	}

	protected IEnumerator DoDownloadData() {
		if (currentlyDownloading) {
			yield break;
		}
		
		currentlyDownloading = true;
		// Marking the time at the start means failed attempts are also spaced out by the retry
		// interval.
		lastUpdateTime = Time.realtimeSinceStartup;
		
		string url = DATA_URL;

		using(WWW www = new WWW(url)) {
			yield return www;
			
			currentlyDownloading = false;
			
			// After a network error, dataDownloaded stays false, so the 60-second retry in Update
			// keeps running.
			if (!string.IsNullOrEmpty(www.error)) {
				yield break;
			} else {
				try {
					LoginBonusEntry[] newBonusdata = JsonMapper.ToObject<LoginBonusEntry[]>(www.text);
					
					if (newBonusdata != null) {
						// overwrite existing data
						bonusesData = new LoginBonusEntry[newBonusdata.Length];
						newBonusdata.CopyTo(bonusesData, 0);
						
						dataDownloaded = true;
						
						lastUpdateTime = Time.realtimeSinceStartup;
					}
				} catch (System.Exception) {
					Debug.LogError("Error reading LoginBonus data!");
					// Bad JSON still counts as downloaded, which stops fast retries and keeps the
					// data from before.
					dataDownloaded = true;

					lastUpdateTime = Time.realtimeSinceStartup;
				}
			}
		}
	}

}
