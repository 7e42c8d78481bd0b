// Stand-in for the game's server (account server, catalogue and ranking service), written for this
// project: the state that the server stand-in keeps in memory while it runs. Accounts with their
// DB name, password, token and user id; e-mail registrations with password and secret question;
// uploaded saves (E8); protobuf uploads (E21) kept raw and read back into attributes, stats and
// inventory; ranking scores (R4); used promo codes; the admin command queue per user (E6/E7); the
// receipts that a test marks valid; and a log of every request. Every member locks `Sync`, so a
// test may read and change the state while the server runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ServerStandIn
{
	public sealed class GameServerState
	{
		public readonly object Sync = new object();

		readonly List<Account> accounts = new List<Account>();
		readonly List<RequestRecord> requests = new List<RequestRecord>();
		readonly List<Dictionary<string, string>> shopLog = new List<Dictionary<string, string>>();
		readonly List<Dictionary<string, string>> iapLog = new List<Dictionary<string, string>>();
		readonly List<Dictionary<string, string>> crashLog = new List<Dictionary<string, string>>();
		readonly List<Dictionary<string, string>> preorderLog = new List<Dictionary<string, string>>();
		readonly HashSet<string> validReceipts = new HashSet<string>();
		readonly HashSet<string> usedReceipts = new HashSet<string>();
		readonly HashSet<string> usedPreorderCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, ServedFile> files = new Dictionary<string, ServedFile>(StringComparer.Ordinal);
		int nextUserId = 1001;

		/// <summary>DB version answered by CurrentVersion / CurrentVersionNoAuth (R1/R2); read from data/dbversion.txt.</summary>
		public string DBVersion { get; set; }

		/// <summary>Time answered by get_server_datetime (R3); null = the machine's local time.</summary>
		public DateTime? ServerTime { get; set; }

		public DateTime Now { get { return ServerTime ?? DateTime.Now; } }

		#region accounts
		public Account CreateAccount(string name, string password)
		{
			lock (Sync)
			{
				var account = new Account();
				account.UserId = (nextUserId++).ToString();
				account.Name = name;
				account.Password = password;
				accounts.Add(account);
				return account;
			}
		}

		public List<Account> Accounts
		{
			get { lock (Sync) return accounts.ToList(); }
		}

		public Account FindByName(string name)
		{
			lock (Sync) return string.IsNullOrEmpty(name) ? null : accounts.FirstOrDefault(a => a.Name == name);
		}

		public Account FindById(string userId)
		{
			lock (Sync) return string.IsNullOrEmpty(userId) ? null : accounts.FirstOrDefault(a => a.UserId == userId);
		}

		public Account FindByToken(string token)
		{
			lock (Sync) return string.IsNullOrEmpty(token) ? null : accounts.FirstOrDefault(a => a.Token == token);
		}

		/// <summary>E-mails are compared without case: the register screen sends them lower-case, the change-question screen as typed.</summary>
		public Account FindByEmail(string email)
		{
			if (string.IsNullOrWhiteSpace(email))
				return null;
			email = email.Trim();
			lock (Sync) return accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>A login or a restore hands out a new token; the old one stops working (R2 then answers code 1).</summary>
		public string IssueToken(Account account)
		{
			lock (Sync)
			{
				account.Token = Guid.NewGuid().ToString("N");
				return account.Token;
			}
		}

		/// <summary>Queues one admin command (syntax of adminsyntax.md, e.g. "grant_currency:Terra:5") for the user; E6 hands it out.</summary>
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

		/// <summary>Sets the commands that E5 (data recovery) answers for the user; they are not cleared by the server.</summary>
		public void SetRecoveryCommands(string userId, string commands)
		{
			lock (Sync)
			{
				var account = FindById(userId);
				if (account == null)
					throw new ArgumentException("no account with user id " + userId);
				account.RecoveryCommands = commands;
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
				if (string.IsNullOrEmpty(key) || !validReceipts.Contains(key) || usedReceipts.Contains(key))
					return false;
				usedReceipts.Add(key);
				return true;
			}
		}

		internal bool UsePreorderCode(string code)
		{
			lock (Sync) return usedPreorderCodes.Add(code);
		}

		public bool IsPreorderCodeUsed(string code)
		{
			lock (Sync) return usedPreorderCodes.Contains(code);
		}
		#endregion

		#region served files
		/// <summary>Serves these bytes at the path (relative to the server root, e.g. "levels.example/levels_Android/City_3.unity3d.zip") instead of the data files.</summary>
		public void PutFile(string path, byte[] content, DateTime lastModifiedUtc)
		{
			lock (Sync) files[path.TrimStart('/')] = new ServedFile(content, lastModifiedUtc);
		}

		internal ServedFile GetFile(string path)
		{
			lock (Sync)
			{
				ServedFile file;
				return files.TryGetValue(path, out file) ? file : null;
			}
		}
		#endregion

		#region logs
		public List<RequestRecord> Requests
		{
			get { lock (Sync) return requests.ToList(); }
		}

		public List<Dictionary<string, string>> ShopLog
		{
			get { lock (Sync) return shopLog.ToList(); }
		}

		public List<Dictionary<string, string>> IapLog
		{
			get { lock (Sync) return iapLog.ToList(); }
		}

		public List<Dictionary<string, string>> CrashLog
		{
			get { lock (Sync) return crashLog.ToList(); }
		}

		public List<Dictionary<string, string>> PreorderLog
		{
			get { lock (Sync) return preorderLog.ToList(); }
		}

		internal void LogRequest(RequestRecord record)
		{
			lock (Sync) requests.Add(record);
		}

		internal void Log(List<Dictionary<string, string>> log, Dictionary<string, string> fields)
		{
			lock (Sync) log.Add(new Dictionary<string, string>(fields));
		}

		internal List<Dictionary<string, string>> ShopLogList { get { return shopLog; } }
		internal List<Dictionary<string, string>> IapLogList { get { return iapLog; } }
		internal List<Dictionary<string, string>> CrashLogList { get { return crashLog; } }
		internal List<Dictionary<string, string>> PreorderLogList { get { return preorderLog; } }
		#endregion
	}

	/// <summary>One user of the account server.</summary>
	public sealed class Account
	{
		public string UserId;
		public string Name;
		public string Password;
		public string Token;

		// e-mail registration (E15..E18, E13)
		public string Email;
		public string EmailPassword;
		public string SecretQuestionId;
		public string SecretAnswer;
		/// <summary>What the server would have mailed (forgot password sends a new password).</summary>
		public readonly List<string> Mails = new List<string>();

		/// <summary>Raw bytes of the ES2 PlayerData entry uploaded by E8; E13 hands them back as base64.</summary>
		public byte[] SaveData;

		public readonly List<string> AdminQueue = new List<string>();
		internal int AdminDelivered;
		public string RecoveryCommands = string.Empty;
		/// <summary>The account figures that the last E5 request reported (has_pass, sl, st, ...).</summary>
		public Dictionary<string, string> RecoveryReport = new Dictionary<string, string>();

		public readonly HashSet<string> UsedPromoCodes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Ranking scores by board name (Normal, NormalEvent, Challenge, ChallengeEvent).</summary>
		public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

		// E21 uploads, raw and read back
		public byte[] InventoryPb;
		public byte[] PlayerCustomAttributesPb;
		public byte[] PlayerStatsPb;
		public Dictionary<string, string> SyncFields = new Dictionary<string, string>();
		public Dictionary<string, string> CustomAttributes = new Dictionary<string, string>();
		public Dictionary<uint, int> Stats = new Dictionary<uint, int>();
		public List<InventoryEntry> Inventory = new List<InventoryEntry>();

		/// <summary>Dated account events: "create" (E3), "access" (E4), "sync", "task_reset:..."</summary>
		public readonly List<string> Events = new List<string>();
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

	internal sealed class ServedFile
	{
		public readonly byte[] Content;
		public readonly DateTime LastModifiedUtc;

		public ServedFile(byte[] content, DateTime lastModifiedUtc)
		{
			Content = content;
			LastModifiedUtc = lastModifiedUtc;
		}
	}
}
