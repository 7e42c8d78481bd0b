using UnityEngine;

/// <summary>
/// Admin commands from the server (data recovery and the admin command queue, which also carries
/// promo-code rewards). A reply holds '|'-separated commands, each "verb:arg:arg..."; every command
/// is offered in pass 0 and, unless handled there, in pass 1. Grants are handled in pass 0,
/// overrides ("pushed last") in pass 1:
///   pass 0: present_item:ikey[:reason], present_currency:CurrencyType:amount[:reason],
///           grant_currency:CurrencyType:amount, grant_item:ikey, delete_items:ikey,
///           unlock_stages:id,id,..., unlock_all_stages
///   pass 1: set_luna:n, set_terra:n, set_trypoints:n, set_coin:n, set_daily_login:n
/// The caller holds PlayerPrefs saves back while the commands run and saves once at the end.
/// </summary>
public partial class SyncManager
{
	private const string defaultAdminPresentReason = "AdminPresent";

	/// <summary>
	/// Applies cmd if it belongs to this pass and returns true when it was handled; an unknown or
	/// malformed command is logged and returns false in both passes.
	/// </summary>
	bool ExecuteAdminCommand(string cmd, int pass)
	{
		string[] parts = cmd.Trim().Split(':');
		string verb = parts[0].Trim();
		PlayerData pd = PlayerData.instance;
		CurrencyType currency;
		int number;

		switch (verb)
		{
			case "present_item":
				if (parts.Length < 2 || parts[1] == string.Empty)
					break;
				if (pass != 0)
					return false;
				if (pd.GrantPresentBox(parts[1], AdminReason(parts, 2)) == null)
					Debug.LogWarning("Admin command: no item '" + parts[1] + "' to present");
				return true;

			case "present_currency":
				if (parts.Length < 3 || !TryParseAdminCurrency(parts[1], out currency) || !TryParseAdminNumber(parts[2], out number))
					break;
				if (pass != 0)
					return false;
				pd.GrantPresentBoxCurrency(currency, number, AdminReason(parts, 3));
				return true;

			case "grant_currency":
				if (parts.Length != 3 || !TryParseAdminCurrency(parts[1], out currency) || !TryParseAdminNumber(parts[2], out number))
					break;
				if (pass != 0)
					return false;
				pd.GrantCurrency(currency, number);
				return true;

			case "grant_item":
				if (parts.Length != 2 || parts[1] == string.Empty)
					break;
				if (pass != 0)
					return false;
				if (pd.GrantItem(parts[1]) == null)
					Debug.LogWarning("Admin command: no item '" + parts[1] + "' to grant");
				return true;

			case "delete_items":
				if (parts.Length != 2 || parts[1] == string.Empty)
					break;
				if (pass != 0)
					return false;
				pd.DeleteItemsByIkey(parts[1]);
				return true;

			case "unlock_stages":
				if (parts.Length != 2 || parts[1] == string.Empty)
					break;
				if (pass != 0)
					return false;
				pd.UnlockStages(parts[1].Split(','));
				return true;

			case "unlock_all_stages":
				if (parts.Length != 1)
					break;
				if (pass != 0)
					return false;
				pd.UnlockAllStages();
				return true;

			case "set_luna":
			case "set_terra":
			case "set_trypoints":
			case "set_coin":
			case "set_daily_login":
				if (parts.Length != 2 || !TryParseAdminNumber(parts[1], out number))
					break;
				if (pass != 1)
					return false;
				if (verb == "set_luna")
					pd.SetLuna(number);
				else if (verb == "set_terra")
					pd.SetTerra(number);
				else if (verb == "set_trypoints")
					pd.SetTrypoints(number);
				else if (verb == "set_coin")
					pd.SetCoin(number);
				else
					pd.SetDailyLogin(number);
				return true;
		}

		// Logged once, in the first pass that sees it.
		if (pass == 0)
			Debug.LogError("Admin command not understood: '" + cmd + "'");
		return false;
	}

	/// <summary>
	/// The reason given from parts[first] on (it may hold ':'), or "AdminPresent" when none is given.
	/// </summary>
	static string AdminReason(string[] parts, int first)
	{
		if (parts.Length <= first)
			return defaultAdminPresentReason;
		string reason = string.Join(":", parts, first, parts.Length - first);
		return reason == string.Empty ? defaultAdminPresentReason : reason;
	}

	static bool TryParseAdminNumber(string text, out int number)
	{
		return int.TryParse(text.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out number);
	}

	/// <summary>
	/// A currency as the enum spells it (e.g. Terra, Luna, CasinoCoin); unknown is refused.
	/// </summary>
	static bool TryParseAdminCurrency(string name, out CurrencyType currency)
	{
		currency = CurrencyType.unknown;
		name = name.Trim();
		if (!System.Enum.IsDefined(typeof(CurrencyType), name))
			return false;
		currency = (CurrencyType)System.Enum.Parse(typeof(CurrencyType), name);
		return currency != CurrencyType.unknown;
	}
}
