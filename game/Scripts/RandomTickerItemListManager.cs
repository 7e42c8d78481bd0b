/*
 * Keeps one persistent component that downloads ticker items as JSON, filters them to those in
 * date and returns one at random. Initialize creates the component on demand, and its Awake starts
 * the first download. OnDownloadRandomTickerItemsComplete receives the coroutine's result and
 * replaces the cache only when at least one item is in date.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;

public class RandomTickerItemListManager: MonoBehaviour {
	private static string NEWS_URL {
		// The tick count gives each request a distinct URL.
		get{ return DefaultRoar.roarAPIUrl + "/ticker.js?nocache=" + DateTime.Now.Ticks.ToString();}
	}
	private RandomTickerItem[] newsData;
	private float lastDataRecievedTime;
	private bool gettingData = false;
	private static RandomTickerItemListManager _instance;
	
	public IEnumerator DownloadRandomTickerItems(Action<RandomTickerItem[]> onComplete) {
		
		// Overlapping calls after the first end without invoking onComplete.
		if (gettingData) {
			yield break;
		}
		gettingData = true;
		
		WWW www = new WWW(NEWS_URL);
		yield return www;
		
		gettingData = false;
		
		if(!string.IsNullOrEmpty(www.error)){
			Debug.Log("Network Error: " + www.error);
            onComplete(null);
		} else {
			onComplete(JsonMapper.ToObject<RandomTickerItem[]>(www.text));
		}
	}
	
	
	public static RandomTickerItemListManager instance{
		get{
            Initialize();
			return _instance;
		}
	}
	
	/// <summary>
	/// AddComponent runs Awake, which registers the new component as _instance and starts the first
	/// download.
	/// </summary>
	public static void Initialize(){
		if(_instance == null){
			GameObject newTag = new GameObject();
			newTag.name = "RandomTickerItemListManager";
			_instance = newTag.AddComponent<RandomTickerItemListManager>();
		}
	}

	void Awake(){
		if(_instance == this || _instance == null){
			_instance = this;
			DontDestroyOnLoad(this);
			lastDataRecievedTime = -1;
			StartCoroutine(DownloadRandomTickerItems(OnDownloadRandomTickerItemsComplete));
		} else {
			Destroy(this.gameObject);
		}
	}
	
    public RandomTickerItem GetRandomTickerItem() {
        // Until a download has been accepted, this returns null and requests one, so callers must
        // handle null.
        if (lastDataRecievedTime == -1 || newsData == null || newsData.Length <= 0) {
            //fetch new one
            StartCoroutine(DownloadRandomTickerItems(OnDownloadRandomTickerItemsComplete));
            return null;
        }
        else {
            // After 1200 seconds a refresh starts, while the stale cache still answers this call.
            if (Time.realtimeSinceStartup - lastDataRecievedTime > 20 * 60) {
                //penalty - 20 mins since item was downloaded
                StartCoroutine(DownloadRandomTickerItems(OnDownloadRandomTickerItemsComplete));
            }
        }
        // The upper bound is exclusive, so the index stays within the array.
        return newsData[UnityEngine.Random.Range(0, newsData.Length)];
    }
	
	private void OnDownloadRandomTickerItemsComplete(RandomTickerItem[] newNewsData){
		if(newNewsData == null){
			return;
		}
		int remainingDataCount = 0;
		for(int dataIndex = 0; dataIndex < newNewsData.Length; dataIndex++){
			RandomTickerItem ticker = newNewsData[dataIndex];
			// Both ends of the window are inclusive, and out-of-date entries are nulled so the
			// second pass can skip them.
			if(DateTime.Now >= ticker.startDateTime && DateTime.Now <= ticker.endDateTime){
				remainingDataCount++;
			} else {
				newNewsData[dataIndex] = null;
			}
		}
		// With no items in date, the previous cache and its timestamp stay.
		if(remainingDataCount == 0){
			return;
		}
		
		newsData = new RandomTickerItem[remainingDataCount];
		remainingDataCount = 0;
		for(int dataIndex = 0; dataIndex < newNewsData.Length; dataIndex++){
			RandomTickerItem ticker = newNewsData[dataIndex];
			if(ticker != null){
				newsData[remainingDataCount] = ticker;
				remainingDataCount++;
			}
		}
		
		lastDataRecievedTime = Time.realtimeSinceStartup;
	}
}
