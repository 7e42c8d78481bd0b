using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using LitJson;

/// <summary>
/// Persistent singleton that downloads news items, builds the ticker text and refreshes any
/// NewsReciever in the scene.
/// </summary>
public class NewsDataManager : MonoBehaviour {

	private static string DATA_URL {
		get {
			return "http://game-news.example/newstexta119.txt?nocache=" + System.DateTime.Now.Ticks;
		}
	}
	
	private static bool dataDownloaded = false; // this gets toggled if even an empty data gets downloaded
	
	private static NewsItem[] newsData = null; // null until news is downloaded
	
	private static string tickerString = null; // null until news is downloaded
	
	private static NewsDataManager _instance = null;
	private static NewsDataManager instance { get {
			if(_instance == null) {
				GameObject obj = new GameObject("NewsListManager", typeof (NewsDataManager));
				_instance = obj.GetComponent<NewsDataManager>();
				UnityEngine.Object.DontDestroyOnLoad(obj);
				_instance._DownloadData();
			}
			return _instance;
		}}

	static float lastUpdateTime = -1f;

	bool currentlyDownloading = false;

	void Awake() {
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

	public static string GetNewsTickerString() {
		
		if (dataDownloaded == false) {
			// we havent downloaded or done our first attempt for whatever reason. redo
			instance._DownloadData();
		}

		// Empty until news arrives; never returns null.
		if (tickerString != null) {
			return tickerString;
		}
		return string.Empty;
	}
	
	public static NewsItem[] GetAllNewsItems() {
		
		if (dataDownloaded == false) {
			// we havent downloaded or done our first attempt for whatever reason. redo
			instance._DownloadData();
		}

		if (newsData != null) {
			return newsData;
		}
		return null;
	}
	
	//---------------------------------------------------------------------
	// Public Methods
	//---------------------------------------------------------------------
	
	public static void DownloadNewsIfOld(float ifOlderThanSeconds) {
		instance._DownloadNewsIfOld(ifOlderThanSeconds);
	}
	
	//---------------------------------------------------------------------
	// Private Methods
	//---------------------------------------------------------------------
	
	public void _DownloadNewsIfOld(float ifOlderThanSeconds) {
		if (Time.realtimeSinceStartup - lastUpdateTime > ifOlderThanSeconds) {
			_DownloadData();
		}
	}
	
	public void _DownloadData() {
		StartCoroutine(DoDownloadData());
	}
	
	void Update() {
		
		if (lastUpdateTime == -1f) {
			// still downloading, dont retry until this download fails/succeeds
			return;
		}
		
		// only refresh while something in the scene shows the news
		if ((Time.realtimeSinceStartup - lastUpdateTime) > (60 * 5)) {
			// A refresh runs only while a NewsReciever exists; otherwise this check repeats every
			// frame.
			UnityEngine.Object[] newRecievers = GameObject.FindObjectsOfType(typeof(NewsReciever));
			if (newRecievers != null && newRecievers.Length > 0) {
				// i've last run this task 5 minutes ago, so its pretty safe to do it again
				lastUpdateTime = Time.realtimeSinceStartup;
				_DownloadData();
			}
		}
	}
	
	protected IEnumerator DoDownloadData() {
		if (currentlyDownloading) {
			yield break;
		}
		
		currentlyDownloading = true;
		lastUpdateTime = Time.realtimeSinceStartup;
		
		string url = DATA_URL;
		
		using(WWW www = new WWW(url)) {
			yield return www;
			
			currentlyDownloading = false;
			
			if (!string.IsNullOrEmpty(www.error)) {
				Debug.LogError("Network Error: " + www.error);
			} else {
				try {
					NewsItem[] newNews = JsonMapper.ToObject<NewsItem[]>(www.text);
					
					if (newNews != null) {
						
						int validNewsCount = 0;
						
						foreach (NewsItem ni in newNews) {
							// Only categories 1 to 3 are kept. The same filter runs in both loops,
							// so the count and the fill must change together.
							if (ni.categoryIx <= 0 || ni.categoryIx >= 4) {
								// invalid category, dont add
								continue;
							}
							validNewsCount++;
						}
						
						// overwrite existing news
						newsData = new NewsItem[validNewsCount];

						dataDownloaded = true;

						// Each title is followed by " | "; two titles A and B give "A | B | ".
						tickerString = "";
						
						int i = 0;
						foreach (NewsItem ni in newNews) {
							if (ni.categoryIx <= 0 || ni.categoryIx >= 4) {
								// invalid category, dont add
								continue;
							}
							newsData[i] = ni;
							// make a ticker too
							tickerString += (ni.localizedTitle + " | ");
							i++;
						}
						
						// try reloading every news thing in the scene right away
						NewsReciever[] objects = (GameObject.FindObjectsOfType(typeof(NewsReciever)) as NewsReciever[]);
						foreach(NewsReciever nr in objects) {
							nr.RefreshContents();
						}
					}
				} catch (System.Exception) {
					// Parse failure leaves an empty list and placeholder ticker text, and counts
					// as downloaded so callers stop triggering new attempts.
					dataDownloaded = true;
					
					// add some dummy news
					tickerString = "Run for Money | Run for Money | Run for Money | Run for Money | Run for Money | Run for Money | Run for Money | ";
					
					newsData = new NewsItem[0];
					
					// try reloading every news thing in the scene right away
					NewsReciever[] objects = (GameObject.FindObjectsOfType(typeof(NewsReciever)) as NewsReciever[]);
					foreach(NewsReciever nr in objects) {
						nr.RefreshContents();
					}
				}
			}
		}
	}
}
