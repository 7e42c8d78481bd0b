// Stand-in for the game's server, written for this project: one small HTTP server (System.Net.HttpListener,
// on 127.0.0.1 only) that answers every request the game's code makes, in the shape that the code parses
// (the paths below, the Roar calls and the fixed download hosts):
//   <base>/user/..., /customdb/..., /promocodes/...   the CustomDB account server (form POST, JSON {error, return_value})
//   <base>/info/ping/                                  "ok", or a body holding "error" while Maintenance is set
//   <base>/customdb/sync_pb/index.php                  multipart protobuf upload
//   <base>/roar/...                                    what the Roar SDK stand-in (stubs/Roar) calls: scripts, tasks, items, boards
//   <base>/<host>.example/<path>                       the fixed download hosts, which StandInSettings.MapUrl maps here
//   anything else                                      a file of data/www (ticker.js, denwa.js, shop data, news, images...)
// It keeps what it is sent (GameServerState: accounts, e-mail registrations, saves, scores, used codes, admin
// command queues, uploads), in the state file when Start is given one, and answers the code's own error cases
// with the strings the code tests for.
//
// Data: plain files in stubs/Server/data, read from disk at each request (not embedded): the folder is found by
// walking up from the working folder or the program's folder, or given by env GAME_SERVER_DATA or Start's second
// argument. Dates in those files are written as placeholders and filled at request time (see ServerData.cs), so
// news, ticker lines, shop entries, login bonuses, promo codes and ranking events are current "today".
//   data/dbversion.txt            DB version (scripts CurrentVersion, CurrentVersionNoAuth)
//   data/catalog/tasks.json       tasks               data/catalog/items.json   item catalogue
//   data/leaderboards.json        event texts per board and a few rival rows
//   data/promocodes.json          promo codes: the /promocodes/list/ fields plus "reward" (admin commands queued on use), "message", "hidden"
//   data/preorder.json            pre-order serial codes with their rewards per sex
//   data/bundles/bundle.txt       text of the generated level zips and clothing bundles
//   data/www/...                  files served as they are (text ones with placeholders filled)
//
// Public API (start program and tests):
//   GameServer.Start(string url, string dataPath = null, string stateFile = null)
//       url null = StandInSettings.ServerUrl; port 0 picks a free port; stateFile null keeps the state in memory
//   server.Url, server.Maintenance, server.State (GameServerState), server.DataPath, server.Dispose()
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace ServerStandIn
{
	public sealed class GameServer : IDisposable
	{
		static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static readonly string[] Boards = { "Normal", "NormalEvent", "Challenge", "ChallengeEvent" };
		static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

		readonly HttpListener listener;
		readonly string basePath;
		readonly ServerData data;
		readonly Task loop;
		volatile bool maintenance;
		int disposed;

		/// <summary>Base URL of the server, e.g. "http://127.0.0.1:8765" (the real port when 0 was asked).</summary>
		public string Url { get; private set; }

		/// <summary>While set, the ping (/info/ping/) answers with a body holding "error", which the game reads as maintenance.</summary>
		public bool Maintenance
		{
			get { return maintenance; }
			set { maintenance = value; }
		}

		public GameServerState State { get; private set; }

		public string DataPath { get { return data.Root; } }

		GameServer(HttpListener listener, string url, string basePath, ServerData data, string stateFile)
		{
			this.listener = listener;
			this.basePath = basePath;
			this.data = data;
			Url = url;
			State = new GameServerState(stateFile);
			string version = data.ReadText("dbversion.txt", DateTime.Now);
			State.DBVersion = version == null ? "1.0.0.0.0" : version.Trim();
			loop = Task.Run(AcceptLoop);
		}

		/// <summary>
		/// Starts the server at the URL (null: UnityEngine.StandInSettings.ServerUrl). The host must be 127.0.0.1 or
		/// localhost; port 0 picks a free port. A path in the URL becomes the base that every request path is under.
		/// The state is read from stateFile when it exists and written to it after each POST.
		/// </summary>
		public static GameServer Start(string url, string dataPath = null, string stateFile = null)
		{
			if (string.IsNullOrEmpty(url))
				url = UnityEngine.StandInSettings.ServerUrl;
			var uri = new Uri(url);
			if (uri.Scheme != "http" || (uri.Host != "127.0.0.1" && uri.Host != "localhost"))
				throw new ArgumentException("the server stand-in listens on http://127.0.0.1 only, not " + url);

			var serverData = new ServerData(ServerData.Locate(dataPath));
			string path = uri.AbsolutePath.TrimEnd('/');
			for (int attempt = 0; ; attempt++)
			{
				int port = uri.Port == 0 ? FreePort() : uri.Port;
				string root = "http://127.0.0.1:" + port;
				var listener = new HttpListener();
				listener.Prefixes.Add(root + path + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					// a free port may be taken between the probe and the start: try another
					if (uri.Port == 0 && attempt < 5)
						continue;
					throw;
				}
				return new GameServer(listener, root + path, path, serverData, stateFile);
			}
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Dispose()
		{
			if (Interlocked.Exchange(ref disposed, 1) != 0)
				return;
			try
			{
				listener.Stop();
				listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
			try
			{
				loop.Wait(2000);
			}
			catch (AggregateException)
			{
			}
		}

		async Task AcceptLoop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception)
				{
					break;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			ServerResponse response;
			ServerRequest request = null;
			try
			{
				request = ServerRequest.Read(context.Request, basePath);
				State.LogRequest(new RequestRecord
				{
					Method = request.Method,
					Path = request.Path,
					Fields = new Dictionary<string, string>(request.Fields),
					Time = DateTime.Now
				});
				// A POST may change the state: it is answered and the state file written under the state's lock.
				if (request.Method == "POST")
					lock (State.Sync)
					{
						response = Route(request);
						State.Save();
					}
				else
					response = Route(request);
			}
			catch (Exception e)
			{
				response = ServerResponse.Text(500, "server stand-in failure: " + e.Message);
			}

			try
			{
				var output = context.Response;
				output.StatusCode = response.Status;
				output.ContentType = response.ContentType;
				output.KeepAlive = false;
				foreach (var header in response.Headers)
					output.Headers[header.Key] = header.Value;
				output.ContentLength64 = response.Body.Length;
				if (request == null || request.Method != "HEAD")
					output.OutputStream.Write(response.Body, 0, response.Body.Length);
				output.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		ServerResponse Route(ServerRequest request)
		{
			string path = request.Path;
			string key = path.TrimEnd('/').ToLowerInvariant();
			switch (key)
			{
				// the CustomDB account server
				case "user/create": return CreateUser(request);
				case "user/login": return Login(request);
				case "customdb/log_create": return LogEvent(request, "create");
				case "customdb/log_access": return LogEvent(request, "access");
				case "customdb/recover_lost_data_admin": return RecoverLostData(request);
				case "customdb/admin_cmd_queue": return AdminQueue(request);
				case "customdb/admin_cmd_confirm": return AdminConfirm(request);
				case "customdb/save_data": return SaveData(request);
				case "customdb/log_ingame_trans": return Db(string.Empty);
				case "customdb/log_iap_android": return LogIap(request, request["order_id"]);
				case "customdb/log_iap_ios": return LogIap(request, request["transaction_id"]);
				case "customdb/log_crash_report": return Db(string.Empty);
				case "customdb/restore_account": return RestoreAccount(request);
				case "customdb/register/is_email_exist.php": return IsEmailExist(request);
				case "customdb/register": return Register(request);
				case "customdb/change_password": return ChangePassword(request);
				case "customdb/change_question": return ChangeQuestion(request);
				case "customdb/forgot_password": return ForgotPassword(request);
				case "promocodes/usedirect": return UsePromoCode(request);
				case "info/ping": return ServerResponse.Text(200, maintenance ? "{\"error\":\"maintenance\"}" : "ok");
				case "customdb/sync_pb/index.php": return SyncProtobuf(request);
				case "promocodes/list": return PromoList();
				// the Roar SDK stand-in
				case "roar/scripts/run": return RunScript(request);
				case "roar/tasks/list": return Catalogue("catalog/tasks.json", "tasks");
				case "roar/items/view_all": return Catalogue("catalog/items.json", "items");
				case "roar/leaderboards/view": return Leaderboard(request);
				case "roar/user/create": return RoarCreateUser(request);
				// pre-order codes
				case "game-server.example/zizen/apif/getkzsmt3ewem.php": return PreorderInfo(request);
				case "game-server.example/zizen/apif/up2ff6ttb7xg.php": return PreorderUpdate(request);
			}

			// level zips, clothing bundles (and the unused AssetBundle_Android folder)
			if (key.StartsWith("levels.example/", StringComparison.Ordinal) && key.EndsWith(".unity3d.zip", StringComparison.Ordinal))
				return ServeBytes(request, data.LevelZip(Path.GetFileName(path)), ServerData.BundleTimeUtc, "application/zip");
			if (key.StartsWith("assets.example/", StringComparison.Ordinal) && data.FilePath("www/" + path) == null)
				return ServeBytes(request, data.Bundle(Path.GetFileName(path)), ServerData.BundleTimeUtc, "application/octet-stream");
			// a Sugoroku map per seed, else the default map
			if (key.StartsWith("casino-data.example/casino/sugroku/", StringComparison.Ordinal) && key.EndsWith(".json", StringComparison.Ordinal)
				&& data.FilePath("www/" + path) == null)
				path = Path.GetDirectoryName(path).Replace('\\', '/') + "/default.json";
			return StaticFile(request, path);
		}

		#region files
		ServerResponse StaticFile(ServerRequest request, string path)
		{
			string full = data.FilePath("www/" + path);
			if (full == null)
				return ServerResponse.Text(404, "not found: " + path);
			byte[] content = ServerData.IsText(full)
				? Encoding.UTF8.GetBytes(data.ReadText("www/" + path, State.Now))
				: File.ReadAllBytes(full);
			return ServeBytes(request, content, File.GetLastWriteTimeUtc(full), ContentTypeOf(full));
		}

		/// <summary>Serves bytes with Last-Modified and Content-Length; a GET with "Range: bytes=a-b" gets that part (206).</summary>
		static ServerResponse ServeBytes(ServerRequest request, byte[] content, DateTime lastModifiedUtc, string contentType)
		{
			var response = new ServerResponse { ContentType = contentType, Body = content };
			response.Headers["Last-Modified"] = lastModifiedUtc.ToString("R", CultureInfo.InvariantCulture);
			response.Headers["Accept-Ranges"] = "bytes";
			string range = request.Headers["Range"];
			if (request.Method == "HEAD" || string.IsNullOrEmpty(range))
				return response;

			var match = Regex.Match(range.Trim(), @"^bytes=(\d*)-(\d*)$");
			if (!match.Success)
				return response;
			long length = content.LongLength;
			long first, last;
			if (match.Groups[1].Value.Length == 0)
			{
				// suffix range: the last N bytes
				long suffix = long.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
				first = Math.Max(0, length - suffix);
				last = length - 1;
			}
			else
			{
				first = long.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
				last = match.Groups[2].Value.Length == 0 ? length - 1 : Math.Min(length - 1, long.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture));
			}
			if (first >= length || last < first)
			{
				var refused = ServerResponse.Text(416, "range not satisfiable");
				refused.Headers["Content-Range"] = "bytes */" + length;
				return refused;
			}
			var part = new byte[last - first + 1];
			Array.Copy(content, first, part, 0, part.Length);
			response.Status = 206;
			response.Body = part;
			response.Headers["Content-Range"] = "bytes " + first + "-" + last + "/" + length;
			return response;
		}

		static string ContentTypeOf(string path)
		{
			switch (Path.GetExtension(path).ToLowerInvariant())
			{
				case ".png": return "image/png";
				case ".jpg":
				case ".jpeg": return "image/jpeg";
				case ".json": return "application/json; charset=utf-8";
				case ".js": return "application/javascript; charset=utf-8";
				case ".html":
				case ".htm":
				case ".php": return "text/html; charset=utf-8";
				case ".zip": return "application/zip";
				case ".txt":
				case ".csv": return "text/plain; charset=utf-8";
				default: return "application/octet-stream";
			}
		}

		JsonNode ReadJson(string relative)
		{
			string text = data.ReadText(relative, State.Now);
			if (text == null)
				throw new FileNotFoundException("data file missing: " + relative);
			return JsonNode.Parse(text);
		}
		#endregion

		#region CustomDB accounts
		static ServerResponse Db(string error, string returnValue = "")
		{
			var body = new Dictionary<string, string> { { "error", error ?? string.Empty }, { "return_value", returnValue ?? string.Empty } };
			return ServerResponse.Json(JsonSerializer.Serialize(body, JsonOptions));
		}

		/// <summary>The account of the request's auth_token; when idField names a non-empty field it must hold that account's user id.</summary>
		Account Authorize(ServerRequest request, string idField)
		{
			var account = State.FindByToken(request["auth_token"]);
			if (account == null)
				return null;
			if (idField != null && !string.IsNullOrEmpty(request[idField]) && request[idField] != account.UserId)
				return null;
			return account;
		}

		ServerResponse CreateUser(ServerRequest request)
		{
			string name = request["name"], password = request["hash"];
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
				return Db("invalid_parameters");
			lock (State.Sync)
			{
				if (State.FindByName(name) != null)
					return Db("name_taken");
				State.CreateAccount(name, password);
			}
			return Db(string.Empty);
		}

		ServerResponse Login(ServerRequest request)
		{
			var account = State.FindByName(request["name"]);
			if (account == null || account.Password != request["hash"])
				return Db("invalid_credentials");
			string token = State.IssueToken(account);
			return Db(string.Empty, account.UserId + "," + token);
		}

		ServerResponse LogEvent(ServerRequest request, string what)
		{
			var account = Authorize(request, "id");
			if (account == null)
				return Db("invalid_token");
			lock (State.Sync) account.Events.Add(what + " " + State.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			return Db(string.Empty);
		}

		ServerResponse RecoverLostData(ServerRequest request)
		{
			// sent with the token and id read before login, which are empty when the sync had to log in
			var account = Authorize(request, "id") ?? State.FindByName(request["user_name"]);
			if (account == null)
				return Db("invalid_credentials");
			lock (State.Sync)
			{
				account.RecoveryReport = new Dictionary<string, string>(request.Fields);
				return Db(string.Empty, account.RecoveryCommands ?? string.Empty);
			}
		}

		ServerResponse AdminQueue(ServerRequest request)
		{
			var account = Authorize(request, "player_id");
			if (account == null)
				return Db("invalid_token");
			lock (State.Sync)
			{
				account.AdminDelivered = account.AdminQueue.Count;
				return Db(string.Empty, string.Join("|", account.AdminQueue));
			}
		}

		ServerResponse AdminConfirm(ServerRequest request)
		{
			var account = Authorize(request, "player_id");
			if (account == null)
				return Db("invalid_token");
			lock (State.Sync)
			{
				// only what the last queue request handed out is cleared; commands queued since stay
				int count = Math.Min(account.AdminDelivered, account.AdminQueue.Count);
				account.AdminQueue.RemoveRange(0, count);
				account.AdminDelivered = 0;
			}
			return Db(string.Empty);
		}

		ServerResponse SaveData(ServerRequest request)
		{
			var account = Authorize(request, "user_id");
			if (account == null)
				return Db("invalid_token");
			byte[] save;
			if (!request.Files.TryGetValue("data", out save))
				return Db("no_data");
			lock (State.Sync) account.SaveData = save;
			return Db(string.Empty);
		}

		ServerResponse RestoreAccount(ServerRequest request)
		{
			// raw JSON read as RestoreAccountResponseClass
			var account = State.FindByEmail(request["email"]);
			var body = new Dictionary<string, string>();
			if (account == null)
				body["error"] = "REG_ERROR_EMAIL_NOT_EXIST";
			else if (account.EmailPassword != request["password"])
				body["error"] = "REG_ERROR_PWD";
			else
			{
				string token = State.IssueToken(account);
				lock (State.Sync)
				{
					body["error"] = string.Empty;
					body["return_value"] = account.SaveData == null ? string.Empty : Convert.ToBase64String(account.SaveData);
					body["nuid"] = account.UserId;
					body["nun"] = account.Name;
					body["nrp"] = account.Password;
					body["nrat"] = token;
				}
			}
			return ServerResponse.Json(JsonSerializer.Serialize(body, JsonOptions));
		}

		ServerResponse IsEmailExist(ServerRequest request)
		{
			return Db(string.Empty, State.FindByEmail(request["email"]) != null ? "true" : "false");
		}

		ServerResponse Register(ServerRequest request)
		{
			var account = Authorize(request, null);
			if (account == null)
				return Db("invalid_token");
			string email = (request["email"] ?? string.Empty).Trim().ToLowerInvariant();
			if (!EmailPattern.IsMatch(email))
				return Db("REG_ERROR_EMAIL");
			lock (State.Sync)
			{
				if (State.FindByEmail(email) != null)
					return Db("REG_ERROR_REGISTERED");
				account.Email = email;
				account.EmailPassword = request["password"];
				account.SecretQuestionId = request["secret_question_id"];
				account.SecretAnswer = request["secret_question_answer"];
			}
			return Db(string.Empty);
		}

		ServerResponse ChangePassword(ServerRequest request)
		{
			var account = State.FindByEmail(request["email"]);
			if (account == null)
				return Db("REG_ERROR_EMAIL_NOT_EXIST");
			lock (State.Sync)
			{
				if (account.EmailPassword != request["old_password"])
					return Db("REG_ERROR_OLD_PWD");
				account.EmailPassword = request["password"];
			}
			return Db(string.Empty);
		}

		ServerResponse ChangeQuestion(ServerRequest request)
		{
			var account = State.FindByEmail(request["email"]);
			if (account == null)
				return Db("REG_ERROR_EMAIL_NOT_EXIST");
			lock (State.Sync)
			{
				if (account.EmailPassword != request["password"])
					return Db("REG_ERROR_PWD");
				account.SecretQuestionId = request["question_new"];
				account.SecretAnswer = request["answer_new"];
			}
			return Db(string.Empty);
		}

		ServerResponse ForgotPassword(ServerRequest request)
		{
			var account = State.FindByEmail(request["email"]);
			if (account == null)
				return Db("REG_ERROR_EMAIL_NOT_EXIST");
			lock (State.Sync)
			{
				if (account.SecretQuestionId != request["question_id"] || !SameAnswer(account.SecretAnswer, request["answer"]))
					return Db("REG_ERROR_INV_ANSWER");
				// a new password, "mailed" to the player (kept in Mails)
				account.EmailPassword = Guid.NewGuid().ToString("N").Substring(0, 8);
				account.Mails.Add("To " + account.Email + ": your new password is " + account.EmailPassword);
			}
			return Db(string.Empty);
		}

		static bool SameAnswer(string a, string b)
		{
			return a != null && b != null && string.Equals(a.Trim(), b.Trim(), StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region logs and receipts
		ServerResponse LogIap(ServerRequest request, string receiptKey)
		{
			if (Authorize(request, null) == null)
				return Db("invalid_token");
			// no store here: a receipt is valid only when a test marked it so (State.MarkReceiptValid)
			return State.UseReceipt(receiptKey) ? Db(string.Empty) : Db("Invalid Receipt");
		}
		#endregion

		#region promo and pre-order codes
		static readonly string[] PromoListFields = { "promoid", "promoimage", "promoimageen", "promoimageja", "promotexten", "promotextja", "promodate1", "promodate2", "promoreason", "promocode" };

		ServerResponse PromoList()
		{
			// only the fields of PromoCodeEntry: the game reads the list without skipping unknown members
			var list = new JsonArray();
			foreach (var promo in ReadJson("promocodes.json").AsArray())
			{
				if (promo["hidden"] != null && promo["hidden"].GetValue<bool>())
					continue;
				var entry = new JsonObject();
				foreach (string field in PromoListFields)
					if (promo[field] != null)
						entry[field] = promo[field].ToString();
				list.Add(entry);
			}
			return ServerResponse.Json(list.ToJsonString(JsonOptions));
		}

		ServerResponse UsePromoCode(ServerRequest request)
		{
			var account = Authorize(request, null);
			if (account == null)
				return Db("invalid_token");
			string code = (request["promocode"] ?? string.Empty).Trim();
			var promo = ReadJson("promocodes.json").AsArray()
				.FirstOrDefault(p => p["promocode"] != null && string.Equals(p["promocode"].ToString(), code, StringComparison.OrdinalIgnoreCase));
			if (promo == null || code.Length == 0)
				return Db("This promo code does not exist.");
			DateTime from, to;
			DateTime today = State.Now.Date;
			if ((TryDate(promo["promodate1"], out from) && today < from) || (TryDate(promo["promodate2"], out to) && today > to))
				return Db("This promo code is not valid now.");
			lock (State.Sync)
			{
				if (!account.UsedPromoCodes.Add(code))
					return Db("This promo code has already been used.");
				// the reward arrives with the next admin command sync (/customdb/admin_cmd_queue/)
				string reward = promo["reward"] == null ? string.Empty : promo["reward"].ToString();
				foreach (string command in reward.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
					account.AdminQueue.Add(command.Trim());
			}
			return Db(string.Empty, promo["message"] == null ? string.Empty : promo["message"].ToString());
		}

		static bool TryDate(JsonNode node, out DateTime date)
		{
			date = DateTime.MinValue;
			return node != null && DateTime.TryParse(node.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
		}

		/// <summary>The DB user name that the pre-order requests send base64-encoded in the "...-USER-KEY" header.</summary>
		Account PreorderUser(ServerRequest request)
		{
			foreach (string header in request.Headers.AllKeys)
			{
				if (header == null || !header.EndsWith("-USER-KEY", StringComparison.OrdinalIgnoreCase))
					continue;
				try
				{
					return State.FindByName(Encoding.UTF8.GetString(Convert.FromBase64String(request.Headers[header])));
				}
				catch (FormatException)
				{
					return null;
				}
			}
			return null;
		}

		ServerResponse PreorderInfo(ServerRequest request)
		{
			var body = new JsonObject();
			string code = (request["serialcode"] ?? string.Empty).Trim();
			var codes = ReadJson("preorder.json").AsObject();
			JsonNode entry = codes.FirstOrDefault(c => string.Equals(c.Key, code, StringComparison.OrdinalIgnoreCase)).Value;
			if (PreorderUser(request) == null)
				body["code"] = "401";
			else if (entry == null)
				body["code"] = "404";
			else if (State.IsPreorderCodeUsed(code))
				body["code"] = "409";
			else
			{
				body["code"] = "200";
				body["item"] = JsonNode.Parse(entry[request["sex"] == "women" ? "women" : "men"].ToJsonString());
			}
			return ServerResponse.Json(body.ToJsonString(JsonOptions));
		}

		ServerResponse PreorderUpdate(ServerRequest request)
		{
			string code = (request["serialcode"] ?? string.Empty).Trim();
			var codes = ReadJson("preorder.json").AsObject();
			string status;
			if (PreorderUser(request) == null)
				status = "401";
			else if (!codes.Any(c => string.Equals(c.Key, code, StringComparison.OrdinalIgnoreCase)))
				status = "404";
			else
				status = State.UsePreorderCode(code) ? "200" : "409";
			return ServerResponse.Json("{\"code\":\"" + status + "\"}");
		}
		#endregion

		#region protobuf upload
		ServerResponse SyncProtobuf(ServerRequest request)
		{
			var account = Authorize(request, "id");
			if (account == null)
				return Db("invalid_token");
			try
			{
				lock (State.Sync)
				{
					account.SyncFields = new Dictionary<string, string>(request.Fields);
					byte[] bytes;
					if (request.Files.TryGetValue("inventory_pb", out bytes))
					{
						account.InventoryPb = bytes;
						account.Inventory = ProtoUploads.ReadInventory(bytes);
					}
					if (request.Files.TryGetValue("playerCustomAttributes_pb", out bytes))
					{
						account.PlayerCustomAttributesPb = bytes;
						account.CustomAttributes = ProtoUploads.ReadCustomAttributes(bytes);
					}
					if (request.Files.TryGetValue("playerStats_pb", out bytes))
					{
						account.PlayerStatsPb = bytes;
						account.Stats = ProtoUploads.ReadStats(bytes);
					}
					account.Events.Add("sync " + State.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
				}
			}
			catch (FormatException e)
			{
				return Db("bad_protobuf: " + e.Message);
			}
			return Db(string.Empty);
		}
		#endregion

		#region Roar
		static ServerResponse Roar(int code, string msg, string name = null, JsonNode value = null)
		{
			var body = new JsonObject { ["code"] = code, ["msg"] = msg ?? string.Empty };
			if (name != null)
				body[name] = value;
			return ServerResponse.Json(body.ToJsonString(JsonOptions));
		}

		ServerResponse RunScript(ServerRequest request)
		{
			string script = request["script"];
			switch (script)
			{
				case "CurrentVersionNoAuth":
					return Roar(200, null, "result", State.DBVersion);
				case "get_server_datetime":
					return Roar(200, null, "result", State.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
			}

			var account = Authorize(request, null);
			if (account == null)
				return Roar(1, "invalid auth token");
			switch (script)
			{
				case "CurrentVersion":
					return Roar(200, null, "result", State.DBVersion);
				case "increase_ranking_score_116":
				{
					var args = JsonNode.Parse(string.IsNullOrEmpty(request["args"]) ? "{}" : request["args"]);
					long normal = ReadLong(args["normalscore"]), challenge = ReadLong(args["challengescore"]);
					lock (State.Sync)
					{
						AddScore(account, "Normal", normal);
						AddScore(account, "NormalEvent", normal);
						AddScore(account, "Challenge", challenge);
						AddScore(account, "ChallengeEvent", challenge);
					}
					return Roar(200, null, "result", "ok");
				}
				case "reset_task_count":
				{
					var args = JsonNode.Parse(string.IsNullOrEmpty(request["args"]) ? "{}" : request["args"]);
					lock (State.Sync) account.Events.Add("task_reset " + (args["task_ikey"] == null ? string.Empty : args["task_ikey"].ToString()));
					return Roar(200, null, "result", "ok");
				}
				default:
					return Roar(404, "unknown script " + script);
			}
		}

		static long ReadLong(JsonNode node)
		{
			long value;
			return node != null && long.TryParse(node.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}

		static void AddScore(Account account, string board, long amount)
		{
			if (amount <= 0)
				return;
			long current;
			account.Scores.TryGetValue(board, out current);
			account.Scores[board] = current + amount;
		}

		ServerResponse Catalogue(string file, string name)
		{
			return Roar(200, null, name, ReadJson(file));
		}

		ServerResponse RoarCreateUser(ServerRequest request)
		{
			string name = request["name"], password = request["password"];
			if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(password))
				return Roar(400, "name and password are required");
			lock (State.Sync)
			{
				if (State.FindByName(name) != null)
					return Roar(400, "name taken");
				State.CreateAccount(name, password);
			}
			return Roar(200, null);
		}

		/// <summary>
		/// One page of a board, best score first, then the asking player's own row appended at the end when the player
		/// has a score there (the game takes a last row with its own id as its own ranking).
		/// </summary>
		ServerResponse Leaderboard(ServerRequest request)
		{
			string board = request["board"];
			if (Array.IndexOf(Boards, board) < 0)
				return Roar(404, "unknown board " + board);
			int perPage, page;
			if (!int.TryParse(request["per_page"], out perPage) || perPage <= 0)
				perPage = 20;
			if (!int.TryParse(request["page"], out page) || page <= 0)
				page = 1;

			var config = ReadJson("leaderboards.json");
			var rows = new List<JsonObject>();
			lock (State.Sync)
			{
				foreach (var account in State.Accounts)
				{
					long score;
					if (account.Scores.TryGetValue(board, out score) && score > 0)
						rows.Add(Row(account.UserId, score, AccountProperties(account)));
				}
			}
			var rivals = config["rivals"];
			if (rivals != null)
			{
				foreach (var rival in rivals.AsArray())
				{
					long score = ReadLong(rival["scores"] == null ? null : rival["scores"][board]);
					if (score <= 0)
						continue;
					var properties = new List<KeyValuePair<string, string>>();
					if (rival["properties"] != null)
						foreach (var p in rival["properties"].AsObject())
							properties.Add(new KeyValuePair<string, string>(p.Key, p.Value == null ? string.Empty : p.Value.ToString()));
					rows.Add(Row(rival["player_id"].ToString(), score, properties));
				}
			}
			rows = rows.OrderByDescending(r => (long)r["value"]).ThenBy(r => (string)r["player_id"], StringComparer.Ordinal).ToList();
			for (int i = 0; i < rows.Count; i++)
				rows[i]["rank"] = i + 1;

			var entries = new JsonArray();
			foreach (var row in rows.Skip((page - 1) * perPage).Take(perPage))
				entries.Add(row.DeepClone());
			string playerId = request["player_id"];
			var own = rows.FirstOrDefault(r => (string)r["player_id"] == playerId);
			if (own != null)
				entries.Add(own.DeepClone());

			var eventData = config["events"] == null ? null : config["events"][board];
			var boardData = new JsonObject
			{
				["board"] = board,
				["page"] = page,
				["eventText"] = Localised(eventData, "eventText", request["lang"]),
				["eventDate1"] = Localised(eventData, "eventDate1", request["lang"]),
				["eventDate2"] = Localised(eventData, "eventDate2", request["lang"]),
				["eventImage"] = Localised(eventData, "eventImage", request["lang"]),
				["entries"] = entries
			};
			return Roar(200, null, "board", boardData);
		}

		/// <summary>A field of the event data, taken from "<field>JA"/"<field>EN" for the language when present.</summary>
		static string Localised(JsonNode eventData, string field, string lang)
		{
			if (eventData == null)
				return string.Empty;
			var localised = eventData[field + (lang == "JA" ? "JA" : "EN")];
			if (localised != null)
				return localised.ToString();
			return eventData[field] == null ? string.Empty : eventData[field].ToString();
		}

		static readonly string[] RankingAttributes = { "highest_class_reached", "player_name", "stages_succeeded", "platinum_results", "total_missions_completed", "currentLevel" };

		static List<KeyValuePair<string, string>> AccountProperties(Account account)
		{
			var properties = new List<KeyValuePair<string, string>>();
			foreach (string name in RankingAttributes)
			{
				string value;
				if (account.CustomAttributes.TryGetValue(name, out value))
					properties.Add(new KeyValuePair<string, string>(name, value));
			}
			int cumulativeLuna;
			if (account.Stats.TryGetValue(4784, out cumulativeLuna))
				properties.Add(new KeyValuePair<string, string>("cumulative_luna", cumulativeLuna.ToString(CultureInfo.InvariantCulture)));
			return properties;
		}

		static JsonObject Row(string playerId, long score, List<KeyValuePair<string, string>> properties)
		{
			var list = new JsonArray();
			foreach (var p in properties)
				list.Add(new JsonObject { ["ikey"] = p.Key, ["value"] = p.Value });
			return new JsonObject { ["player_id"] = playerId, ["rank"] = 0, ["value"] = score, ["properties"] = list };
		}
		#endregion
	}

	internal sealed class ServerResponse
	{
		public int Status = 200;
		public string ContentType = "text/plain; charset=utf-8";
		public byte[] Body = new byte[0];
		public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

		public static ServerResponse Text(int status, string text)
		{
			return new ServerResponse { Status = status, Body = Encoding.UTF8.GetBytes(text) };
		}

		public static ServerResponse Json(string json)
		{
			return new ServerResponse { ContentType = "application/json; charset=utf-8", Body = Encoding.UTF8.GetBytes(json) };
		}
	}
}
