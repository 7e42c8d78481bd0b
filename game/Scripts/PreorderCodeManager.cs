/*
 * Checks and redeems preorder serial codes against the game server. Both coroutines post the code
 * with an app-name header and a user-key header holding the username's UTF-8 bytes in Base64. They
 * therefore need a non-null username and must run through StartCoroutine. GetInfoAndGrantItem
 * parses the JSON reply, grants rewards through ProcessCodeInfo, then passes the result, possibly
 * null, to the callback. UpdatePreorderCodeStatus only posts the code and logs the reply.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System;

[Serializable]
public class PreorderReward
{
	/// <summary>
	/// Each slot holds an item id, or "0" for no reward; tera holds an integer amount as text.
	/// </summary>
	public string headgear;
	public string tops;
	public string bottoms;
	public string shoes;
	public string tera;
}

[Serializable]
public class PreorderData
{
	public string code;
	public string serialCode;
	public PreorderReward item;
}

public class PreorderCodeManager : MonoBehaviour
{
	private const string InfoLink = "http://game-server.example/zizen/apif/getkzsmt3ewem.php";
	private const string UpdateLink = "http://game-server.example/zizen/apif/up2ff6ttb7xg.php";

	public static IEnumerator UpdatePreorderCodeStatus(string code)
	{
		WWWForm form = new WWWForm();
		Hashtable headers = new Hashtable();
		headers.Add("X-TOSOCHU-APPLI-NAME", "run for money");
		byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(PlayerData.instance.db_Username);
		string encodedText = Convert.ToBase64String(bytesToEncode);
		headers.Add("X-TOSOCHU-USER-KEY", encodedText);
		form.AddField("serialcode", code);

		WWW www = new WWW(UpdateLink, form.data, headers);
		yield return www;
		Debug.LogError(www.text);
	}

	public static IEnumerator GetInfoAndGrantItem(string code, bool isMale, System.Action<PreorderData> OnGettingCodeInfo)
	{
		WWWForm form = new WWWForm();
		Hashtable headers = new Hashtable();
		headers.Add("X-TOSOCHU-APPLI-NAME", "run for money");
		byte[] bytesToEncode = System.Text.Encoding.UTF8.GetBytes(PlayerData.instance.db_Username);
		string encodedText = Convert.ToBase64String(bytesToEncode);
		headers.Add("X-TOSOCHU-USER-KEY", encodedText);
		form.AddField("serialcode", code);
		form.AddField("sex", isMale ? "men" : "women");
		
		WWW www = new WWW(InfoLink, form.data, headers);
		yield return www;
		PreorderData data = JsonMapper.ToObject<PreorderData>(www.text, true);
		if (data != null)
		{
			// The reply's code field is a status, so the entered serial is stored separately for
			// the callback.
			data.serialCode = code;
		}
		ProcessCodeInfo(data);
		OnGettingCodeInfo(data);
	}


	private static void ProcessCodeInfo(PreorderData data)
	{
		if (data == null)
		{
			Debug.LogError("ERORR: Cannot get preorder code information");
			return;
		}

		// Only a "200" status grants anything; other statuses change nothing but still reach the
		// callback.
		if (data.code == "200")
		{
			string presentid = "PreorderPresent";
			if (data.item.headgear != "0")
			{
				// Item ids are normalized by dropping underscores and lowercasing, e.g. Hat_01
				// becomes hat01. Ids missing from the database are skipped silently.
				ItemData item = ItemDatabase.Instance.GetItem(data.item.headgear.Replace("_", string.Empty).ToLower());
				if (item != null)
				{
					PlayerData.instance.GrantPresentBox(item, presentid);

				}
			}
			if (data.item.bottoms != "0")
			{
				ItemData item = ItemDatabase.Instance.GetItem(data.item.bottoms.Replace("_", string.Empty).ToLower());
				if (item != null)
				{
					PlayerData.instance.GrantPresentBox(item, presentid);
				}
			}
			if (data.item.shoes != "0")
			{
				ItemData item = ItemDatabase.Instance.GetItem(data.item.shoes.Replace("_", string.Empty).ToLower());
				if (item != null)
				{
					PlayerData.instance.GrantPresentBox(item, presentid);
				}
			}
			if (data.item.tops != "0")
			{
				ItemData item = ItemDatabase.Instance.GetItem(data.item.tops.Replace("_", string.Empty).ToLower());
				if (item != null)
				{
					PlayerData.instance.GrantPresentBox(item, presentid);
				}
			}
			if (data.item.tera != "0")
			{
				// int.Parse throws on non-numeric text, which ends the coroutine before the save
				// and the callback.
				PlayerData.instance.IncreaseTerra(int.Parse(data.item.tera), false);
			}
			// One save after all grants persists them together.
			PlayerData.instance.SavePlayerDataToPlayerPrefs();
		}


	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
