/*
 * Drives the account screens through GameHarness against the harness's server state. Each test
 * builds a player with Player, opens one scene, types into fields and presses buttons by object
 * name, then checks labels, the scene reached and the server-side Account fields. The error tests
 * press the button again and again, fixing one field each time, so the order of the asserted
 * messages is the order in which the screen checks its fields. AnswerDialog waits for a dialog
 * with an exact text and closes it. PickQuestion renames a list row so Press can find it.
 */
using System.Linq;
using ServerStandIn;
using UnityEngine;
using Xunit;

// The account screens: register, restore, forgot password, change password, change secret question.
public class AccountTests
{
	// A player whose game holds its server account and token (as after the sync at Title); with an e-mail the
	// account is registered (password "secret1", question 2, answer "Ramen").
	static Account Player (GameHarness game, string email, string name = "Mika")
	{
		// The created account's Name and Password become the local database login below, so the
		// game's requests run as this account.
		Account account = game.Server.State.CreateAccount (name + "1a2b3c4d", "9f8e7d6c");
		// With a null e-mail the account stays unregistered, which is what the register tests
		// need. Otherwise the tuple sets all four registration fields at once, and the local save
		// gets the same e-mail.
		if (email != null) {
			(account.Email, account.EmailPassword, account.SecretQuestionId, account.SecretAnswer) = (email, "secret1", "2", "Ramen");
			PlayerData.instance.email = email;
		}
		PlayerData.instance.SetDbUserNameAndPassword (account.Name, account.Password);
		PlayerData.instance.SetNewCharacterData (name, false, PlayerData.PREFECTURE_LIST[0]);
		// Saved to PlayerPrefs, so the same player is loaded again after game.Restart.
		PlayerData.instance.SavePlayerDataToPlayerPrefs ();
		// Hands the client a token the server issued for this account, so the screens can call the
		// server without logging in first.
		DefaultRoar.Instance.SetAuthToken (game.Server.State.IssueToken (account));
		return account;
	}

	// Opens the screen's question list, which holds the eight questions, and taps the row of question id.
	static void PickQuestion (GameHarness game, int id)
	{
		game.Press ("Dropdown");
		// ListRows collects the opened list's buttons; each button's data holds a question id as a
		// string.
		UIButton[] rows = CharacterMakingTests.ListRows ();
		Assert.Equal (8, rows.Length);
		// The row is renamed because Press looks buttons up by object name. First throws if no row
		// carries that id; for example, id 9 fails here.
		rows.First (b => (string)b.data == id.ToString ()).gameObject.name = "Question" + id;
		game.Press ("Question" + id);
	}

	static string Dialog () => GameHarness.Find<RunForMoneyDialogBox> ().message.Text;

	/// <summary>
	/// Looks the key up in the AccountTransferUI table, so the assertions follow the language data
	/// rather than fixed text.
	/// </summary>
	static string Text (string key) => Language.Get (key, "AccountTransferUI");

	static void AnswerDialog (GameHarness game, string message)
	{
		// Waits, with a limit of 300, for a dialog that is showing and whose text equals the
		// message exactly, and fails naming the expected text. It then taps the first button and
		// runs three frames so the press is handled before the next step.
		Assert.True (game.RunUntil (() => GameHarness.Find<RunForMoneyDialogBox> () is RunForMoneyDialogBox box && box.IsDoingDialog () && box.message.Text == message, 300), "no dialog: " + message);
		game.Press ("DialogButton0");
		game.RunFrames (3);
	}

	[Fact]
	public void RegisterLinksTheAccountAndReturnsToMyPage ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, null);
		game.Open ("AccountRegister");
		// Moves past the first panel; the form fields are on the second.
		game.Press ("Panel1Done");
		// A leading space and capitals: the assertion after Panel2Done expects the final panel to
		// show the address trimmed and lowercased.
		game.Type ("emailField", " Mika@Example.com");
		game.Type ("confirmEmailField", "mika@example.com");
		game.Type ("passwordField", "abc123");
		game.Type ("confirmPasswordField", "abc123");
		PickQuestion (game, 4);
		game.Type ("secretAnswerField", "Tokyo");
		game.Press ("Panel2Done");
		Assert.Equal ("mika@example.com", GameHarness.Find<RegisterManager> ().finalEmail.Text);
		// Lets the third panel settle before its Done button sends the registration.
		game.RunFrames (10);
		game.Press ("Panel3Done");

		AnswerDialog (game, Text ("Register_SuccessDialogMsg"));
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage"));
		Assert.Equal ("mika@example.com", PlayerData.instance.email);
		Assert.True (PlayerData.instance.isAccountLinked);
		// The server account ends with the normalised e-mail, the new password, the question id as
		// the string "4", and the answer.
		Assert.Equal (("mika@example.com", "abc123", "4", "Tokyo"), (account.Email, account.EmailPassword, account.SecretQuestionId, account.SecretAnswer));
	}

	[Fact]
	public void RegisterRefusesEmptyFieldsAndAnEmailAlreadyRegistered ()
	{
		using var game = new GameHarness ();
		// Another account already owns this address, so the form's own checks pass but the server
		// refuses it.
		game.Server.State.CreateAccount ("Other", "x").Email = "taken@example.com";
		Player (game, null);
		game.Open ("AccountRegister");
		game.Press ("Panel1Done");
		var register = GameHarness.Find<RegisterManager> ();

		// Each press with one field still wrong shows one message. The order checked here is
		// e-mail format, password length, confirmation, question, then answer.
		game.Press ("Panel2Done");
		Assert.Equal (Text ("REG_ERROR_EMAIL_FORMAT"), register.errorMessageLabel.Text);
		game.Type ("emailField", "taken@example.com");
		game.Type ("confirmEmailField", "taken@example.com");
		game.Press ("Panel2Done");
		Assert.Equal (Text ("REG_ERROR_PWD_LEN"), register.errorMessageLabel.Text);
		game.Type ("passwordField", "abc123");
		game.Type ("confirmPasswordField", "abc124");
		game.Press ("Panel2Done");
		Assert.Equal (Text ("REG_ERROR_PWD_CONFIRM"), register.errorMessageLabel.Text);
		game.Type ("confirmPasswordField", "abc123");
		game.Press ("Panel2Done");
		Assert.Equal (Text ("REG_ERROR_QUESTION_REQUIRE"), register.errorMessageLabel.Text);
		PickQuestion (game, 1);
		game.Press ("Panel2Done");
		Assert.Equal (Text ("REG_ERROR_ANSWER_REQUIRE"), register.errorMessageLabel.Text);
		game.Type ("secretAnswerField", "Osaka");
		game.Press ("Panel2Done");
		// the server's answer to the e-mail check shows on the form; the server refuses the e-mail too
		Assert.True (game.RunUntil (() => register.errorMessageLabel.Text == Text ("REG_ERROR_EMAIL"), 300));
		// Going on to the third panel sends the registration anyway, and the server's refusal
		// comes as a dialog.
		game.Press ("Panel3Done");
		AnswerDialog (game, Text ("REG_ERROR_REGISTERED"));

		Assert.Equal ("AccountRegister", Application.loadedLevelName);
		// The `?? string.Empty` accepts either a null or an empty e-mail as "none saved".
		Assert.Equal (string.Empty, PlayerData.instance.email ?? string.Empty);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void RestoreReplacesTheLocalSaveWithTheAccountsSave ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "mika@example.com");
		// Adds 500 Luna so the restored save can be told apart from the new player's.
		PlayerData.instance.IncreaseLuna (500);
		// The raw bytes of the local ES2 save become the account's save on the server, which the
		// restore downloads.
		using (ES2Reader reader = ES2Reader.Create ("PlayerData", PlayerData.instance.GetES2Settings ()))
			account.SaveData = reader.ReadRaw ();
		// a new device: a different local player
		PlayerPrefs.DeleteAll ();
		game.Restart ();
		// After the wipe a different character is created and saved, and the game restarts again,
		// so the local player differs before the restore.
		PlayerData.instance.SetNewCharacterData ("Newbie", true, PlayerData.PREFECTURE_LIST[1]);
		PlayerData.instance.SavePlayerDataToPlayerPrefs ();
		game.Restart ();

		game.Open ("RestoreAccount");
		// A capital letter that differs from the stored address: the lookup is expected to ignore
		// case.
		game.Type ("emailField", "Mika@example.com");
		game.Type ("passwordField", "secret1");
		game.Press ("Submit");
		AnswerDialog (game, Text ("AccountXferFinishedDlgMsg"));
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Title"));
		// Back on Title, the game is expected to log in with the restored account's name.
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Any (r => r.Path.StartsWith ("user/login") && r.Fields["name"] == account.Name)));

		// A restart reloads from local storage, which shows that the restored save, user id and
		// login were written there.
		game.Restart ();
		Assert.Equal ("Mika", PlayerData.instance.characterName);
		Assert.Equal (500, PlayerData.instance.luna);
		Assert.Equal (account.UserId, PlayerPrefs.GetString ("db_user_id"));
		Assert.Equal (account.Name, PlayerData.instance.db_Username);
	}

	[Fact]
	public void RestoreRefusesBadInputWrongPasswordsAndAccountsWithoutSave ()
	{
		using var game = new GameHarness ();
		Player (game, "mika@example.com");
		game.Open ("RestoreAccount");
		var restore = GameHarness.Find<RestoreAccountManager> ();

		// An empty submit reports the password first, before the e-mail format.
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_PWD"));
		game.Type ("emailField", "mika(at)example.com");
		game.Type ("passwordField", "secret1");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_EMAIL_FORMAT"));
		game.Type ("emailField", "mika@example.com");
		game.Type ("passwordField", "secret2");
		game.Press ("Submit");
		// A wrong password is refused by the server and shows in the screen's label, not in a
		// dialog.
		Assert.True (game.RunUntil (() => restore.errorMessage.Text == Text ("REG_ERROR_PWD")));
		game.Type ("passwordField", "secret1");
		game.Press ("Submit");
		// The password is right, but SaveData was never set on this account, so the restore
		// reports no data and the local character stays.
		AnswerDialog (game, Text ("AccountXferNoDataDlgMsg"));

		Assert.Equal ("RestoreAccount", Application.loadedLevelName);
		Assert.Equal ("Mika", PlayerData.instance.characterName);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ForgotPasswordSendsANewPasswordAndReturnsToTitle ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "mika@example.com");
		game.Open ("ForgotPassword");
		PickQuestion (game, 2);
		// The answer is in lower case with a trailing space and the e-mail is in mixed case; both
		// are expected to match the stored values.
		game.Type ("answerField", "ramen ");
		game.Type ("emailField", "Mika@Example.com");
		game.Press ("Submit");

		AnswerDialog (game, Text ("Register_ForgotPasswordSuccess"));
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "Title"));
		Assert.NotEqual ("secret1", account.EmailPassword);
		// Single fails unless exactly one mail was sent, and that mail must contain the new
		// password.
		Assert.Contains (account.EmailPassword, account.Mails.Single ());
	}

	[Fact]
	public void ForgotPasswordRefusesEmptyFieldsAndAWrongAnswer ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "mika@example.com");
		game.Open ("ForgotPassword");

		// The checks run in this order: question, answer, e-mail format, then the server's check
		// of the answer.
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_QUESTION_REQUIRE"));
		PickQuestion (game, 2);
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_ANSWER_REQUIRE"));
		game.Type ("answerField", "Udon");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_EMAIL_FORMAT"));
		game.Type ("emailField", "mika@example.com");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_INV_ANSWER"));

		Assert.Equal ("ForgotPassword", Application.loadedLevelName);
		Assert.Equal ("secret1", account.EmailPassword);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ChangePasswordChangesItOnTheServer ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "Mika@example.com");
		game.Open ("ChangePassword");
		// The screen shows the locally saved e-mail with its capital kept.
		Assert.Equal ("Mika@example.com", GameHarness.Find<ChangePasswordManager> ().userEmail.Text);
		game.Type ("oldPasswordField", "secret1");
		game.Type ("passwordField", "newpass1");
		game.Type ("confirmPasswordField", "newpass1");
		game.Press ("Submit");

		AnswerDialog (game, Text ("Register_ChangePasswordSuccess"));
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage"));
		Assert.Equal ("newpass1", account.EmailPassword);
	}

	[Fact]
	public void ChangePasswordRefusesMismatchesShortPasswordsAndAWrongOldPassword ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "mika@example.com");
		game.Open ("ChangePassword");

		// Only the new password is typed, so the confirmation mismatch is reported before the
		// length or the old password.
		game.Type ("passwordField", "newpass1");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_PWD_CONFIRM"));
		game.Type ("passwordField", "new");
		game.Type ("confirmPasswordField", "new");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_PWD_LEN"));
		game.Type ("passwordField", "newpass1");
		game.Type ("confirmPasswordField", "newpass1");
		// The old password is checked last, and the server reports the wrong one with
		// REG_ERROR_OLD_PWD.
		game.Type ("oldPasswordField", "secret9");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_OLD_PWD"));

		Assert.Equal ("ChangePassword", Application.loadedLevelName);
		Assert.Equal ("secret1", account.EmailPassword);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void ChangeQuestionChangesItOnTheServer ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "mika@example.com");
		game.Open ("ChangeQuestion");
		PickQuestion (game, 5);
		game.Type ("secretAnswerField", "Soseki");
		game.Type ("passwordField", "secret1");
		game.Press ("Submit");

		AnswerDialog (game, Text ("Register_ChangeQuestionSuccess"));
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage"));
		// The question id is stored as the string "5".
		Assert.Equal (("5", "Soseki"), (account.SecretQuestionId, account.SecretAnswer));
	}

	[Fact]
	public void ChangeQuestionRefusesEmptyFieldsAndAWrongPassword ()
	{
		using var game = new GameHarness ();
		Account account = Player (game, "mika@example.com");
		game.Open ("ChangeQuestion");

		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_QUESTION_REQUIRE"));
		PickQuestion (game, 5);
		// An answer of spaces only counts as empty.
		game.Type ("secretAnswerField", "  ");
		game.Press ("Submit");
		AnswerDialog (game, Text ("REG_ERROR_ANSWER_REQUIRE"));
		game.Type ("secretAnswerField", "Soseki");
		game.Type ("passwordField", "secret9");
		game.Press ("Submit");
		// A wrong password on this screen gives REG_ERROR_PWD, not the old-password message.
		AnswerDialog (game, Text ("REG_ERROR_PWD"));

		Assert.Equal ("ChangeQuestion", Application.loadedLevelName);
		Assert.Equal (("2", "Ramen"), (account.SecretQuestionId, account.SecretAnswer));
		game.AssertNoExceptions ();
	}
}
