/*
 * Keeps one persistent component that downloads a JSON array of chat bubble items and keeps only
 * those whose date window contains the current time. The download coroutine hands its result to
 * OnDownloadItemsComplete, which replaces the cache and stamps the receive time. While nothing is
 * cached, both getters return null and start a download. Once the cache is older than twenty
 * minutes, they start a refresh but still return the old data.
 */
using UnityEngine;
using System.Collections;
using System;
using LitJson;

public class RandomChatBubbleItemListManager: MonoBehaviour {
	private static string NEWS_URL {
		// The current tick count makes each request URL differ.
		get{ return DefaultRoar.roarAPIUrl + "/denwa.js?nocache=" + DateTime.Now.Ticks.ToString();}
	}
	private RandomChatBubbleItem[] chatData;
	/// <summary>
	/// This holds the real-time seconds at the last accepted download, and -1 means nothing has
	/// been accepted yet.
	/// </summary>
	private float lastDataRecievedTime;
	private bool gettingData = false;
	private static RandomChatBubbleItemListManager _instance;
	
	public IEnumerator DownloadItems(Action<RandomChatBubbleItem[]> onComplete) {
		
		// A call made while a request is pending ends at once without invoking onComplete.
		if (gettingData) {
			yield break;
		}
		gettingData = true;
		
		WWW www = new WWW(NEWS_URL);
		yield return www;
		
		gettingData = false;
		
		if(!string.IsNullOrEmpty(www.error)){
			Debug.Log("Network Error: " + www.error);
			// A null result makes OnDownloadItemsComplete keep whatever was cached before.
			onComplete(null);
		} else {
			onComplete(JsonMapper.ToObject<RandomChatBubbleItem[]>(www.text));
		}
	}
	
	
	public static RandomChatBubbleItemListManager instance{
		get{
			
			// if we don't yet have an instance, create one
			if( _instance == null ){
				GameObject newTag = new GameObject();
				newTag.name = "RandomChatBubbleItemListManager";
				_instance = newTag.AddComponent<RandomChatBubbleItemListManager>();
			}
			
			return _instance;
		}
	}

	void Awake(){
		// Only the first instance survives, and later copies destroy their own GameObject.
		if(_instance == this || _instance == null){
			_instance = this;
			DontDestroyOnLoad(this);
			lastDataRecievedTime = -1;
			StartCoroutine(DownloadItems(OnDownloadItemsComplete));
		} else {
			Destroy(this.gameObject);
		}
	}
	
	public RandomChatBubbleItem[] GetAllItems(){
		if(lastDataRecievedTime == -1 || chatData == null || chatData.Length <= 0){
			//fetch new one
			StartCoroutine(DownloadItems(OnDownloadItemsComplete));
			return null;
		} else {
			// 20 * 60 = 1200 seconds; past that a refresh starts, but this call still returns the
			// stale array.
			if(Time.realtimeSinceStartup - lastDataRecievedTime > 20 * 60){
				//penalty - 20 mins since item was downloaded
				StartCoroutine(DownloadItems(OnDownloadItemsComplete));
			}
		}
		
		return chatData;
	}

	public RandomChatBubbleItem GetRandomItem(){
		if(lastDataRecievedTime == -1 || chatData == null || chatData.Length <= 0){
			//fetch new one
			StartCoroutine(DownloadItems(OnDownloadItemsComplete));
			return null;
		} else {
			if(Time.realtimeSinceStartup - lastDataRecievedTime > 20 * 60){
				//penalty - 20 mins since item was downloaded
				StartCoroutine(DownloadItems(OnDownloadItemsComplete));
			}
		}

		// Random.Range with int bounds excludes the upper bound, so for 3 items the index is 0, 1
		// or 2.
		return chatData[UnityEngine.Random.Range(0, chatData.Length)];
	}
	
	private void OnDownloadItemsComplete(RandomChatBubbleItem[] newNewsData){
		if(newNewsData == null){
			return;
		}
		int remainingDataCount = 0;
		for(int dataIndex = 0; dataIndex < newNewsData.Length; dataIndex++){
			RandomChatBubbleItem ticker = newNewsData[dataIndex];
			// An item counts only if now lies inside its inclusive window, and the others are
			// nulled in place in the downloaded array.
			if(DateTime.Now >= ticker.startDateTime && DateTime.Now <= ticker.endDateTime){
				remainingDataCount++;
			} else {
				newNewsData[dataIndex] = null;
			}
		}
		// If nothing is in date, the old cache and timestamp stay, so an old cache keeps
		// triggering refreshes.
		if(remainingDataCount == 0){
			return;
		}
		
		// The second pass packs the survivors in order, so of 5 downloaded items with 2 in date,
		// the cache gets length 2.
		chatData = new RandomChatBubbleItem[remainingDataCount];
		remainingDataCount = 0;
		for(int dataIndex = 0; dataIndex < newNewsData.Length; dataIndex++){
			RandomChatBubbleItem ticker = newNewsData[dataIndex];
			if(ticker != null){
				chatData[remainingDataCount] = ticker;
				remainingDataCount++;
			}
		}
		
		lastDataRecievedTime = Time.realtimeSinceStartup;
	}
}
