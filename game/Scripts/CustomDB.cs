/*
 * Sends the client's account, logging, purchase and admin calls to the server as form posts and
 * hands each result to a caller's callback. Each public method fills a dictionary of fields and
 * starts MakeRequest as a coroutine on the single CustomDB instance. MakeRequest adds platform,
 * lang and ver, waits for the WWW download, turns a nested return_value into a string and maps the
 * JSON onto CustomDBResponse. RestoreAccount instead goes through MakeRequestManualInterpretation,
 * which returns the raw text. Callbacks get (false, null) on a transport error or, in MakeRequest,
 * on a parse failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using LitJson;

public class CustomDB : MonoBehaviour {
	#region Singleton Implementation
	/// <summary>
	/// Set by Awake or by the Instance getter; the first live component is the one kept.
	/// </summary>
	private static CustomDB _instance;
	
	public static CustomDB Instance
	{
		get
		{
			// Creates a host GameObject on first use. Unity runs Awake inside AddComponent, so the
			// new component has already registered itself and been marked persistent before this
			// assignment.
			if (_instance == null)
			{
				GameObject go = new GameObject("CustomDB");
				_instance = go.AddComponent<CustomDB>();
			}
			
			return _instance;
		}
	}

	void Awake()
	{
		// A second CustomDB, such as one placed in a newly loaded scene, destroys its whole
		// GameObject and leaves the existing instance in place.
		if (_instance != this && _instance != null) 		//if instance already exists and it's not me
		{
			Destroy(gameObject);
		}
		else
		{
			_instance = this;
			// Keeps the host across scene loads, so request coroutines started on it are not
			// stopped by a scene change.
			DontDestroyOnLoad(this);
		}
	}
	#endregion

	#region iap logging
	public void LogIOSIAP(IAPPendingEntry transaction, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// long.Parse throws on an empty or non-numeric userId before any request starts, and
		// OnComplete is then never called.
		LogIAPIOSPurchase(transaction.username, long.Parse(transaction.userId), 
		                  transaction.productIdentifier, transaction.transactionIdentifier, 
		                  transaction.quantity, transaction.base64EncodedTransactionReceipt, OnComplete);
	}

	public void LogAndroidIAP(IAPPendingEntry transaction, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// The Android path passes userId through as a string with no parsing.
		LogIAPAndroidPurchase(transaction.username, transaction.userId, 
		                  transaction.packageName, transaction.orderId, 
		                      transaction.developerPayload, transaction.type, transaction.productIdentifier, 
		                      transaction.purchaseToken, transaction.signature, transaction.originalJson, OnComplete);
	}
	#endregion

	#region misc logging client->server
	public void LogCrashReport(string time, string text, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// Reads the current user id and token at call time. A null value drops that field, because
		// MakeRequest skips null entries.
		string api = "/customdb/log_crash_report/";
		var userId = PlayerData.instance.db_User_id;
		var authToken = DefaultRoar.Instance.AuthToken;
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", authToken);
		formData.Add("user_id", userId);
		formData.Add("crash_time", time);
		formData.Add("crash_text", text);

		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void SaveUserData(byte[] data, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		string api = "/customdb/save_data/";
		
		var userId = PlayerData.instance.db_User_id;
		var authToken = DefaultRoar.Instance.AuthToken;
		
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", authToken);
		formData.Add("user_id", userId);
		var formBinary = new Dictionary<string, byte[]>();
		// The payload travels as a binary form field named data, passed through MakeRequest's
		// optional binaryData parameter.
		formBinary.Add("data", data);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete, formBinary));
	}

	/// <summary>
	/// Restore an account by given Email and Password, filling the player's device with the account.
	/// </summary>
	/// <param name="OnComplete">can contain two types of response
	/// 1. {"error":0,"return_value":{"id":"...","password":"...","username":"..."}}
	/// 2. {"error":1,"return_value":(null)}
	/// </param>
	public void RestoreAccount(string email, string password, Action<bool /*success*/, string /*response*/> OnComplete)
	{
		string api = "/customdb/restore_account/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("email", email);
		formData.Add("password", password);
		
		// Uses the raw-text variant, so the caller receives the response unparsed, including any
		// nested return_value object exactly as the server wrote it.
		StartCoroutine(MakeRequestManualInterpretation(api, formData, null, OnComplete));
	}

	/// <summary>
	/// Requests data from DB for current user id and name
	/// </summary>
	/// <param name="OnComplete"> can contain two types of response:
	/// 1. {"error":0,"return_value":{{"id":"...","type":"GOOGLE","status":"OK","message":"Data recovery request registered."}}}
	/// 2. {"error":1,"return_value":null}
	/// </param>
	public void RequestDataRecovery(
		string auth_token,
		string user_id,
		string user_name,
		Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete) {
		
		string api = "/customdb/recover_lost_data_admin/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", auth_token);
		formData.Add("id", user_id);
		formData.Add("user_name", user_name);

		// The diagnostic fields are added only when PlayerData, its equipment and the raw
		// inventory all exist. has_pass sends the text true or false, never the password itself.
		// Otherwise the request still goes out with just the token, id and user name.
		if(PlayerData.instance != null &&
		   PlayerData.instance.equipment != null &&
		   PlayerData.instance.equipment.inventoryRaw != null)
		{
			//has_pass
			formData.Add("has_pass", string.IsNullOrEmpty(PlayerData.instance.db_Password) ? "false" : "true");
			
			//irc
			formData.Add("irc", PlayerData.instance.equipment.inventoryRaw.Count.ToString());
			
			//ic
			formData.Add("ic", PlayerData.instance.equipment.inventory.Count.ToString());
			
			//sl
			formData.Add("sl", PlayerData.instance.luna.ToString());
			
			//cl
			formData.Add("cl", PlayerData.instance.currentLevel.ToString());
			
			//st
			formData.Add("st", PlayerData.instance.terra.ToString());
			
			//sty
			formData.Add("sty",PlayerData.instance.trypoints.ToString());
			
			//stal
			formData.Add("stal", PlayerData.instance.totalAcquiredLuna.ToString());
			
			//(CTD) ctdl
			formData.Add("ctdl", PlayerData.instance.totalDailyLogin.ToString());
			
			//cce
			formData.Add("cce", PlayerData.instance.equipment.CurrentlyEquipedItemIkeys());
		}
		else
		{
			Debug.LogError("Unable to add extra params to DataRecoveryRequest");
		}

		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void LogCreateDate(string auth_token,
		string user_id,
		Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete) {
		
		// LogCreateDate and LogAccessDate send the same two fields and differ only in endpoint;
		// the form carries no date field of its own.
		string api = "/customdb/log_create/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", auth_token);
		formData.Add("id", user_id);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void LogAccessDate(string auth_token,
		string user_id,
		Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete) {
		
		string api = "/customdb/log_access/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", auth_token);
		formData.Add("id", user_id);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	#endregion

	#region iap logging client->server
	public void LogShopAction(string username, int action, long userId, 
	                          string itemId, int currency, int price, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// Every value goes out as text: the numeric arguments use ToString, and the token is read
		// from DefaultRoar at call time.
		string api = "/customdb/log_ingame_trans/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("action", action.ToString());
		formData.Add("username", username);
		formData.Add("user_id", userId.ToString());
		formData.Add("item_id", itemId);
		formData.Add("currency", currency.ToString());
		formData.Add("price", price.ToString());
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	private void LogIAPIOSPurchase(string username, long userId, string productId, string transactionId, 
	                               int quantity, string base64Receipt, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// quantity arrives from IAPPendingEntry.quantity through LogIOSIAP.
		string api = "/customdb/log_iap_ios/";

		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("username", username);
		formData.Add("user_id", userId.ToString());
		formData.Add("product_id", productId);
		formData.Add("transaction_id", transactionId);
		formData.Add("quantity", quantity.ToString());
		formData.Add("base64_receipt", base64Receipt);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	private void LogIAPAndroidPurchase(string username, string userId, string packageName, string orderId, string developerPayload, 
	                                   string type, string productId, string purchaseToken, string signature, 
	                                   string originalJson, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// Forwards every Android store field from the entry unchanged; any field that is null is
		// left out of the form.
		string api = "/customdb/log_iap_android/";

		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("username", username);
		formData.Add("user_id", userId.ToString());
		formData.Add("package_name", packageName);
		formData.Add("order_id", orderId);
		formData.Add("developer_payload", developerPayload);
		formData.Add("type", type);
		formData.Add("product_id", productId);
		formData.Add("purchase_token", purchaseToken);
		formData.Add("signature", signature);
		formData.Add("original_json", originalJson);

		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	#endregion

	#region admin support
	public void GetAdminCommands(Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// Fetch and confirm both identify the player as player_id, taken from
		// PlayerData.instance.db_User_id, rather than as user_id or id.
		string api = "/customdb/admin_cmd_queue/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("player_id", PlayerData.instance.db_User_id);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	
	public void ClearAdminCommands(Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		string api = "/customdb/admin_cmd_confirm/";

		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("player_id", PlayerData.instance.db_User_id);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	#endregion

	#region custom authentication
	public void CreateUser(string name, string password, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// The password goes out under the field name hash exactly as passed; no transform is
		// applied here.
		string api = "/user/create/";

		var formData = new Dictionary<string, string>();
		formData.Add("name", name);
		formData.Add("hash", password);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void LoginUser(string name, string password, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		string api = "/user/login/";

		var formData = new Dictionary<string, string>();
		formData.Add("name", name);
		formData.Add("hash", password);

		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	#endregion

	#region promocode
	public void SubmitPromoCode(string code, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// Identifies the player by token only; no user id is added.
		string api = "/promocodes/usedirect/";

		var formData = new Dictionary<string, string>();
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("promocode", code);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	#endregion

	#region MailAuth
	public void ValidatingEmail(string email, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// This api ends in a script name rather than a slash, but it is appended to the base URL
		// the same way as the others.
		string api = "/customdb/register/is_email_exist.php";
		
		var formData = new Dictionary<string, string>();
		formData.Add("email", email);
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void RegisterUser(string email, string password, string secretQuestionId, string secretAnswer, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		string api = "/customdb/register/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("email", email);
		formData.Add("password", password);
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		formData.Add("secret_question_id", secretQuestionId);
		formData.Add("secret_question_answer", secretAnswer);
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void ChangePassword(string password, string oldPassword, string email, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		string api = "/customdb/change_password/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("email", email);
		formData.Add("password", password);
		formData.Add("old_password", oldPassword);
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}

	public void ChangeSecretQuestion(string password, string questionNew, string answerNew, string email
	                                 , Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		string api = "/customdb/change_question/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("email", email);
		formData.Add("password", password);
		formData.Add("question_new", questionNew);
		formData.Add("answer_new", answerNew);
		formData.Add("auth_token", DefaultRoar.Instance.AuthToken);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	
	public void ForgotPassword(string email, string questionId, string answer, Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete)
	{
		// Sends no auth_token, unlike the other MailAuth calls, so the account is identified only
		// by email, question id and answer.
		string api = "/customdb/forgot_password/";
		
		var formData = new Dictionary<string, string>();
		formData.Add("email", email);
		formData.Add("question_id", questionId);
		formData.Add("answer", answer);
		
		StartCoroutine(MakeRequest(api, formData, null, OnComplete));
	}
	#endregion

	#region REQUEST HELPERS
	/// <summary>
	/// Same as MakeRequest but this one returns a string instead of a CustomDBResponse for integration with legacy code.
	/// </summary>
	/// <returns>The request manual interpretation.</returns>
	/// <param name="api">Api.</param>
	/// <param name="formData">Form data.</param>
	/// <param name="headers">Headers.</param>
	/// <param name="OnComplete">On complete. The string may be null.</param>
	/// <param name="binaryData">Binary data.</param>
	private IEnumerator MakeRequestManualInterpretation(string api,
	                                           IDictionary<string, string> formData,
	                                           IDictionary<string, string> headers,
	                                           Action<bool /*success*/, string /*response*/> OnComplete,
	                                           IDictionary<string, byte[]> binaryData = null)
	{
		// Plain concatenation; every api string in this class starts with a slash.
		string url = DefaultRoar.roarAPIUrl + api;
		
		WWWForm form = new WWWForm();
		// Every request carries platform, lang and ver ahead of the caller's fields. lang is JA
		// only when the current language is Japanese, and EN for all others.
		form.AddField("platform", "android");
		form.AddField("lang", Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN");
		form.AddField("ver", SyncManager.appVersion);
		// Null values are skipped rather than sent, which lets callers add optional fields without
		// checking them first.
		if(formData != null)
			foreach(var field in formData)
				if(field.Value != null)
					form.AddField(field.Key, field.Value);
		// Every caller in this class passes null headers, so this loop does not run for them.
		if(headers != null)
			foreach(var header in headers)
				if(header.Value != null)
					form.headers.Add(header.Key, header.Value);
		//@note: this must be passed as first argument if null is a possibility
		if(binaryData != null)
			foreach(var field in binaryData)
				if(field.Value != null)
					form.AddBinaryData(field.Key, field.Value);
		
		// Supplying a form makes WWW send a POST.
		WWW www = new WWW(url, form);
		// Yielding the WWW suspends the coroutine until the download finishes or fails.
		yield return www;
		
		
		// Any non-empty error counts as failure; the callback gets (false, null) and nothing else
		// runs.
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Request Error: " + www.error + " in api: " + api);
			if(OnComplete != null)
				OnComplete(false, null);
			yield break;
		}

		// True here only means the transport worked. A server-side error such as error 1 still
		// arrives with true, and the caller must read it from the text.
		if(OnComplete != null)
			OnComplete(true, www.text);
	}

	private IEnumerator MakeRequest(string api,
	                               IDictionary<string, string> formData,
	                               IDictionary<string, string> headers,
	                               Action<bool /*success*/, CustomDBResponse /*response*/> OnComplete,
	                               IDictionary<string, byte[]> binaryData = null)
	{
		// Repeats the form setup of MakeRequestManualInterpretation; the two differ only after the
		// download, in how the text is handled.
		string url = DefaultRoar.roarAPIUrl + api;
		
		WWWForm form = new WWWForm();
		form.AddField("platform", "android");
		form.AddField("lang", Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN");
		form.AddField("ver", SyncManager.appVersion);
		if(formData != null)
			foreach(var field in formData)
				if(field.Value != null)
					form.AddField(field.Key, field.Value);
		if(headers != null)
			foreach(var header in headers)
				if(header.Value != null)
					form.headers.Add(header.Key, header.Value);
		//@note: this must be passed as first argument if null is a possibility
		if(binaryData != null)
			foreach(var field in binaryData)
				if(field.Value != null)
					form.AddBinaryData(field.Key, field.Value);
		
		WWW www = new WWW(url, form);
		yield return www;
		
		
		if(!string.IsNullOrEmpty(www.error))
		{
			Debug.LogError("Request Error: " + www.error + " in api: " + api);
			if(OnComplete != null)
				OnComplete(false, null);
			yield break;
		}

		// Parsing, the return_value rewrite and the callback all sit inside the try. An exception
		// thrown by OnComplete itself is therefore also caught, and OnComplete is then called
		// again with false.
		try
		{
			string text = www.text;
			JsonData json = JsonMapper.ToObject(text);
			// CustomDBResponse.return_value is a string, so an object or array there is
			// re-serialised to JSON text first. For example, a return_value of {"id":"5"} becomes
			// the string "{\"id\":\"5\"}". A null or scalar return_value is left as it is.
			if(json != null && json.IsObject && ((IDictionary)json).Contains("return_value") &&
			   json["return_value"] != null && (json["return_value"].IsObject || json["return_value"].IsArray))
			{
				json["return_value"] = json["return_value"].ToJson();
				text = json.ToJson();
			}
			CustomDBResponse response = JsonMapper.ToObject<CustomDBResponse>(text, true);
			if(OnComplete != null)
				OnComplete(true, response);
		}
		catch(Exception ex)
		{
			
			
			// The log lists only the form field names, not their values, together with the raw
			// response text.
			Debug.LogError("Error: " + ex.Message + 
			               ". Request: " + api +
			               ". Parameters: " + (formData != null ? string.Join("&", formData.Keys.ToArray()) : "") +
			               ". Stack: " + ex.StackTrace +
			               Environment.NewLine + 
			               ". www.text: " + www.text);
			// A parse failure reaches the caller as (false, null), the same as a transport error;
			// only the log tells them apart.
			if(OnComplete != null)
				OnComplete(false, null);
		}
	}
	#endregion
}

/// <summary>
/// Target of MakeRequest's JSON mapping. Both fields are strings, so return_value holds a nested
/// object or array as JSON text, after MakeRequest's rewrite, for the caller to parse again.
/// </summary>
public class CustomDBResponse
{
	public string error;
	public string return_value;
}
