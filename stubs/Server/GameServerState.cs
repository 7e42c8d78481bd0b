// Stand-in for the game's server (account server, catalogue and ranking service), written for this
// project: the state that the server stand-in keeps. Accounts with their DB name, password, token
// and user id; e-mail registrations with password and secret question; uploaded saves
// (/customdb/save_data/); protobuf uploads (/customdb/sync_pb/) kept raw and read back into
// attributes, stats and inventory; ranking scores; used promo codes; the admin command queue per
// user; used receipts and pre-order codes; the receipts that a test marks valid; and a log of every
// request. A server keeps its data: given a file, the state (less the request log and the test's
// valid receipts) is read from it when the server starts and written to it after each POST, so a
// relaunch of the start meets the same players. Every member locks `Sync`, so a test may read and
// change the state while the server runs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ServerStandIn
{
	public sealed class GameServerState
	{
		public readonly object Sync = new object();

		readonly List<RequestRecord> requests = new List<RequestRecord>();
		readonly HashSet<string> validReceipts = new HashSet<string>();
		readonly Kept kept = new Kept();
		readonly string file;

		// What the file holds.
		sealed class Kept
		{
			public List<Account> Accounts { get; set; } = new List<Account>();
			public HashSet<string> UsedReceipts { get; set; } = new HashSet<string>();
			public HashSet<string> UsedPreorderCodes { get; set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			public int NextUserId { get; set; } = 1001;
		}

		static readonly JsonSerializerOptions FileOptions = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

		/// <summary>file: where the state is kept (read now if it exists); null keeps it in memory only.</summary>
		public GameServerState(string file = null)
		{
			this.file = file;
			if (file != null)
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			if (file != null && File.Exists(file))
			{
				kept = JsonSerializer.Deserialize<Kept>(File.ReadAllText(file), FileOptions);
				kept.UsedPreorderCodes = new HashSet<string>(kept.UsedPreorderCodes, StringComparer.OrdinalIgnoreCase);
			}
		}

		internal void Save()
		{
			if (file == null)
				return;
			lock (Sync)
			{
				string temp = file + ".tmp";
				File.WriteAllText(temp, JsonSerializer.Serialize(kept, FileOptions));
				File.Move(temp, file, true);
			}
		}

		/// <summary>DB version answered by CurrentVersion / CurrentVersionNoAuth; read from data/dbversion.txt.</summary>
		public string DBVersion { get; set; }

		/// <summary>Time answered by get_server_datetime; null = the machine's local time.</summary>
		public DateTime? ServerTime { get; set; }

		public DateTime Now { get { return ServerTime ?? DateTime.Now; } }

		#region accounts
		public Account CreateAccount(string name, string password)
		{
			lock (Sync)
			{
				var account = new Account();
				account.UserId = (kept.NextUserId++).ToString();
				account.Name = name;
				account.Password = password;
				kept.Accounts.Add(account);
				return account;
			}
		}

		public List<Account> Accounts
		{
			get { lock (Sync) return kept.Accounts.ToList(); }
		}

		public Account FindByName(string name)
		{
			lock (Sync) return string.IsNullOrEmpty(name) ? null : kept.Accounts.FirstOrDefault(a => a.Name == name);
		}

		public Account FindById(string userId)
		{
			lock (Sync) return string.IsNullOrEmpty(userId) ? null : kept.Accounts.FirstOrDefault(a => a.UserId == userId);
		}

		public Account FindByToken(string token)
		{
			lock (Sync) return string.IsNullOrEmpty(token) ? null : kept.Accounts.FirstOrDefault(a => a.Token == token);
		}

		/// <summary>E-mails are compared without case: the register screen sends them lower-case, the change-question screen as typed.</summary>
		public Account FindByEmail(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
				return null;
			email = email.Trim();
			lock (Sync) return kept.Accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A login or a restore hands out a new token; the old one stops working (CurrentVersion then answers code 1).</summary>
		public string IssueToken(Account account)
		{
			lock (Sync)
			{
				account.Token = Guid.NewGuid().ToString("N");
				return account.Token;
			}
		}

		/// <summary>Queues one admin command (e.g. "grant_currency:Terra:5", README gives the verbs) for the user; /customdb/admin_cmd_queue/ hands it out.</summary>
		public void QueueAdminCommand(string userId, string command)
		{
			lock (Sync)
			{
				var account = FindById(userId);
				if (account == null)
					throw new ArgumentException("no account with user id " + userId);
				account.AdminQueue.Add(command);
			}
		}

		#endregion

		#region receipts
		/// <summary>
		/// Only a test marks a receipt valid (Android order id, iOS transaction id): there is no store here, so every
		/// other receipt answers "Invalid Receipt". A valid receipt is accepted once.
		/// </summary>
		public void MarkReceiptValid(string orderOrTransactionId)
		{
			lock (Sync) validReceipts.Add(orderOrTransactionId);
		}

		internal bool UseReceipt(string key)
		{
			lock (Sync)
			{
				if (string.IsNullOrEmpty(key) || !validReceipts.Contains(key) || kept.UsedReceipts.Contains(key))
					return false;
				kept.UsedReceipts.Add(key);
				return true;
			}
		}

		internal bool UsePreorderCode(string code)
		{
			lock (Sync) return kept.UsedPreorderCodes.Add(code);
		}

		public bool IsPreorderCodeUsed(string code)
		{
			lock (Sync) return kept.UsedPreorderCodes.Contains(code);
		}
		#endregion

		#region logs
		public List<RequestRecord> Requests
		{
			get { lock (Sync) return requests.ToList(); }
		}

		internal void LogRequest(RequestRecord record)
		{
			lock (Sync) requests.Add(record);
		}
		#endregion
	}

	/// <summary>One user of the account server.</summary>
	public sealed class Account
	{
		public string UserId;
		public string Name;
		public string Password;
		public string Token;

		// e-mail registration (register, change and forgot password, change question, restore)
		public string Email;
		public string EmailPassword;
		public string SecretQuestionId;
		public string SecretAnswer;
		/// <summary>What the server would have mailed (forgot password sends a new password).</summary>
		public List<string> Mails = new List<string>();

		/// <summary>Raw bytes of the ES2 PlayerData entry uploaded by save_data; restore_account hands them back as base64.</summary>
		public byte[] SaveData;

		public List<string> AdminQueue = new List<string>();
		[JsonInclude]
		internal int AdminDelivered;
		public string RecoveryCommands = string.Empty;
		/// <summary>The account figures that the last recover_lost_data_admin request reported (has_pass, sl, st, ...).</summary>
		public Dictionary<string, string> RecoveryReport = new Dictionary<string, string>();

		public HashSet<string> UsedPromoCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Ranking scores by board name (Normal, NormalEvent, Challenge, ChallengeEvent).</summary>
		public Dictionary<string, long> Scores = new Dictionary<string, long>();

		// sync_pb uploads, raw and read back
		public byte[] InventoryPb;
		public byte[] PlayerCustomAttributesPb;
		public byte[] PlayerStatsPb;
		public Dictionary<string, string> SyncFields = new Dictionary<string, string>();
		public Dictionary<string, string> CustomAttributes = new Dictionary<string, string>();
		public Dictionary<uint, int> Stats = new Dictionary<uint, int>();
		public List<InventoryEntry> Inventory = new List<InventoryEntry>();

		/// <summary>Dated account events: "create" (log_create), "access" (log_access), "sync", "task_reset:..."</summary>
		public List<string> Events = new List<string>();
	}

	public sealed class InventoryEntry
	{
		public ulong Id;
		public string Ikey;
		public uint StackCount;
		public bool Equipped;
	}

	public sealed class RequestRecord
	{
		public string Method;
		public string Path;
		public Dictionary<string, string> Fields;
		public DateTime Time;

		public override string ToString()
		{
			return Method + " " + Path;
		}
	}
}
