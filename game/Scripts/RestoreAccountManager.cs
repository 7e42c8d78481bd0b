/*
 * Restores an account from the server by email and password. Submit validates locally and requests
 * the account, and OnGettingAccountDataComplete parses the JSON reply. On success, the returned
 * base64 save replaces the local ES2 PlayerData file and local progress and achievements are
 * reset. The returned credentials are then stored in PlayerPrefs and PlayerData, and a relogin
 * follows before returning to Title. Failures show a dialog for connection problems or a message
 * label for server errors.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using LitJson;

public class RestoreAccountManager : MonoBehaviour
{
	public GameObject sceneRoot;
	static private IAdditiveSceneManager _instance = null;
	static private AdditiveSceneManagerDelegate _hidCallback = null;
	static private AdditiveSceneManagerDelegate _displayedCallback = null;
	public RunForMoneyDialogBox dialogBox;
	public UIPanelManager panelManager;
	public UIPanel[] panels;
	public UITextField emailField;
	public UITextField passwordField;
	public SpriteText errorMessage;

	void Submit()
	{
		// check emial format
		string StrCheck;
		bool isPasswordAlphaNumeric = false;

		StrCheck = "^[a-zA-Z0-9_.+-]+@[a-zA-Z0-9-]+\\.[a-zA-Z0-9-.]+$";

		Regex alphanumeric = new Regex(@"^[a-zA-Z0-9_.+-]*$");

		if (alphanumeric.IsMatch(passwordField.Text))
			isPasswordAlphaNumeric = true;

		// The password is checked before the email; "abc" or "abc12!" clears the password field
		// and shows the general password error.
		if(passwordField.Text.Length < 6 || isPasswordAlphaNumeric == false)
		{
			passwordField.Text = string.Empty;
			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle","AccountTransferUI"),
					Language.Get("REG_ERROR_PWD","AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					));
			return;
		}
		
		if (!Regex.IsMatch(emailField.Text.Trim(), StrCheck))
		{
			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("Register_ErrorDialogTitle","AccountTransferUI"),
					Language.Get("REG_ERROR_EMAIL_FORMAT","AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					));
			return;
		}

		// The email is lowercased and both values are trimmed before sending.
		string tempEmail = emailField.Text.Trim().ToLower();
		string tempPassword = passwordField.Text.Trim();

		// The loading window stays up until the reply handler disables it.
		LoadingWindow.instance.Enable(true);
		LoadingWindow.instance.ShowText(string.Empty);
		
		CustomDB.Instance.RestoreAccount(tempEmail, tempPassword, OnGettingAccountDataComplete);
	}

	/// <summary>
	/// Shape of the JSON reply; field names must match its keys for JsonMapper to fill them.
	/// </summary>
	public class RestoreAccountResponseClass
	{
		public string error;
		public string return_value;
		public string nuid;
		public string nun;
		public string nrp;
		public string nrat;
	}

	public void OnGettingAccountDataComplete(bool isSuccess, string responseTxt)
	{
		RestoreAccountResponseClass Response = null;
		
		try
		{
			Response = JsonMapper.ToObject<RestoreAccountResponseClass>(responseTxt, true);
		}
		catch(System.Exception)
		{
			// A reply that does not parse is handled like a failed connection.
			isSuccess = false;
		}

		LoadingWindow.instance.Enable(false);
		
		if (isSuccess && string.IsNullOrEmpty(Response.error))
		{
			// write data to es2 file
			if (string.IsNullOrEmpty(Response.return_value) == true)
			{
				StartCoroutine(
					dialogBox.DoDialog(
						0.0f,
						Language.Get("AccountXferNoDataDlgTitle","AccountTransferUI"),
						Language.Get("AccountXferNoDataDlgMsg","AccountTransferUI"),
						new string[] { Language.Get("Ok", "CommonStrings") },
						null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
						350.0f, 525.0f
						));
				return;
			}

			byte[] incomingBytes = System.Convert.FromBase64String(Response.return_value);

			// The settings are taken before ClearPlayerData and reused for the delete, write and
			// read below.
			ES2Settings tempSetting = PlayerData.instance.GetES2Settings();

			PlayerData.ClearPlayerData();
			
			foreach(SpecialAchievement s in SpecialAchievement.GetAllAchievementClassInstances())
			{
				s.ResetCounter();
				s.ResetUnlockedAchievements();				
			}


			if (ES2.Exists("PlayerData", tempSetting))
			{
				ES2.Delete("PlayerData", tempSetting);
			}

			using(ES2Writer writer = ES2Writer.Create("PlayerData", tempSetting))
			{
				writer.WriteRaw(incomingBytes);
				writer.Save();
			}


			// Reads the written file back to copy the player name into PlayerPrefs; nuid and nrat
			// become db_user_id and auth_token.
			using (ES2Reader reader = ES2Reader.Create("PlayerData", tempSetting))
			{
				PlayerPrefs.SetString("name",reader.GetString("name",string.Empty));
				PlayerPrefs.SetInt("Encryption",1);
				PlayerPrefs.SetString("db_user_id",Response.nuid);
				PlayerPrefs.SetString("auth_token",Response.nrat);
				PlayerPrefs.Save();
			}

			PlayerData tempPlayerData = PlayerData.instance;
			
			// The same token goes to DefaultRoar and PlayerData, and the credentials are marked
			// valid before SyncManager logs in again.
			DefaultRoar.Instance.SetAuthToken(Response.nrat);
			PlayerData.instance.db_credentials_invalid = false;

			tempPlayerData.db_Token = Response.nrat;
			tempPlayerData.db_User_id = Response.nuid;
			tempPlayerData.SetDbUserNameAndPassword(Response.nun, Response.nrp);
			tempPlayerData.SavePlayerDataToPlayerPrefs();
			
			SyncManager.instance.Relogin();

			StartCoroutine(
				dialogBox.DoDialog(
					0.0f,
					Language.Get("AccountXferFinishedDlgTitle","AccountTransferUI"),
					Language.Get("AccountXferFinishedDlgMsg","AccountTransferUI"),
					new string[] { Language.Get("Ok", "CommonStrings") },
					(int obj)=>
					{
						LevelLoader.LoadLevel("Title");
					},
					SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
					350.0f, 525.0f
					));
		}
		else
		{
			if(!isSuccess)
			{
				StartCoroutine(
					dialogBox.DoDialog(
						0.0f,
						Language.Get("AccountXferBadConnDlgTitle","AccountTransferUI"),
						Language.Get("AccountXferBadConnDlgMsg","AccountTransferUI"),
						new string[] { Language.Get("Ok", "CommonStrings") },
						null, SpriteText.Anchor_Pos.Upper_Center, SpriteText.Alignment_Type.Center,
						350.0f, 525.0f
						));
			}
			else
			{
				// Server errors show in the label, localized when a key exists and raw otherwise.
				errorMessage.Text = (Language.Has(Response.error, "AccountTransferUI") == true) ? Language.Get(Response.error,"AccountTransferUI") : Response.error;
			}
		}
	}

	void ForgotPassword()
	{
		Application.LoadLevel("ForgotPassword");
	}

	void Back()
	{
		Application.LoadLevel("Title");
	}
}
