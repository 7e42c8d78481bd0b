// Stand-in for the Roar SDK's components (Roar.Components: tasks, inventory, leaderboards, user, properties) and
// its web API scripts call (Roar.IWebAPI), written for this project from the game's callers. Each call goes over
// HTTP to the server stand-in (see RoarTransport) and hands back what it answers:
//   scripts.run          /roar/scripts/run/         fields script, args   -> result text, wrapped as <result>text</result>
//   Tasks.Fetch          /roar/tasks/list/          -> tasks, kept for Tasks.List()
//   Inventory.ViewAll    /roar/items/view_all/      -> item archetypes
//   Leaderboards.FetchBoard /roar/leaderboards/view/ fields app_version, board, per_page, page, player_id, lang
//                        -> board data, its rows kept for GetLeaderboard(board, page)
//   User.Create          /roar/user/create/         fields name, password
// Every call sends the current auth_token.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using System.Xml;
using Roar.DomainObjects;
using Roar.WebObjects.Items;
using Roar.WebObjects.Scripts;
using Roar.WebObjects.User;

namespace Roar
{
	public interface IWebAPI
	{
		IScriptsActions scripts { get; }
	}

	public interface IScriptsActions
	{
		void run(RunArguments args, ZWebAPI.Callback<RunResponse> cb);
	}

	internal sealed class WebAPI : IWebAPI, IScriptsActions
	{
		readonly DefaultRoar roar;

		public WebAPI(DefaultRoar roar)
		{
			this.roar = roar;
		}

		public IScriptsActions scripts { get { return this; } }

		public void run(RunArguments args, ZWebAPI.Callback<RunResponse> cb)
		{
			var fields = new Dictionary<string, string>
			{
				{ "auth_token", roar.AuthToken },
				{ "script", args.script },
				{ "args", args.args }
			};
			RoarTransport.Post(roar, "/roar/scripts/run/", fields, (code, msg, body) =>
			{
				if (cb == null)
					return;
				if (code != 200)
				{
					cb.OnError(new CallbackInfo<RunResponse>(null, code, msg));
					return;
				}
				var document = new XmlDocument();
				XmlElement node = document.CreateElement("result");
				// An empty result is an element without children, as a real answer's XML parses.
				string result = RoarTransport.Str(body, "result");
				if (result.Length > 0)
					node.AppendChild(document.CreateTextNode(result));
				document.AppendChild(node);
				var response = new RunResponse { result = new RunResult { resultNode = node } };
				cb.OnSuccess(new CallbackInfo<RunResponse>(response, code, msg));
			});
		}
	}
}

namespace Roar.Components
{
	public interface ITasks
	{
		void Fetch(Callback<IDictionary<string, Task>> cb);
		IList<Task> List();
	}

	public interface IInventory
	{
		void ViewAll(string args, Callback<ViewAllResponse> cb);
	}

	public interface ILeaderboards
	{
		void FetchBoard(string appVersion, string board, int perPage, int page, string playerId, string lang, Callback<LeaderboardData> cb);
		IList<LeaderboardEntry> GetLeaderboard(string board, int page);
	}

	public interface IUser
	{
		void Create(string name, string password, Callback<CreateResponse> cb);
	}

	public interface IProperties
	{
		string GetValue(string key);
	}

	internal sealed class Tasks : ITasks
	{
		readonly DefaultRoar roar;
		List<Task> tasks = new List<Task>();

		public Tasks(DefaultRoar roar)
		{
			this.roar = roar;
		}

		public void Fetch(Callback<IDictionary<string, Task>> cb)
		{
			var fields = new Dictionary<string, string> { { "auth_token", roar.AuthToken } };
			RoarTransport.Post(roar, "/roar/tasks/list/", fields, (code, msg, body) =>
			{
				var byKey = new Dictionary<string, Task>();
				if (code == 200)
				{
					// the list kept for List() is replaced only by a successful answer
					tasks = RoarTransport.Array(body, "tasks").Select(ReadTask).ToList();
					foreach (var task in tasks)
						byKey[task.ikey] = task;
				}
				if (cb != null)
					cb(new CallbackInfo<IDictionary<string, Task>>(byKey, code, msg));
			});
		}

		public IList<Task> List()
		{
			return tasks.ToList();
		}

		static Task ReadTask(JsonNode node)
		{
			var task = new Task { ikey = RoarTransport.Str(node, "ikey"), label = RoarTransport.Str(node, "label") };
			foreach (var cost in RoarTransport.Array(node, "costs"))
			{
				switch (RoarTransport.Str(cost, "type"))
				{
					case "stat":
						task.costs.Add(new Costs.Stat { ikey = RoarTransport.Str(cost, "ikey"), value = RoarTransport.Int(cost, "value") });
						break;
					case "item":
						task.costs.Add(new Costs.Item { ikey = RoarTransport.Str(cost, "ikey") });
						break;
				}
			}
			foreach (var reward in RoarTransport.Array(node, "rewards"))
			{
				Modifier modifier = ReadModifier(reward);
				if (modifier != null)
					task.rewards.Add(modifier);
			}
			return task;
		}

		internal static Modifier ReadModifier(JsonNode node)
		{
			switch (RoarTransport.Str(node, "type"))
			{
				case "grant_stat":
					return new Modifiers.GrantStat { ikey = RoarTransport.Str(node, "ikey"), value = RoarTransport.Int(node, "value") };
				case "grant_xp":
					return new Modifiers.GrantXp { value = RoarTransport.Int(node, "value") };
				case "grant_item":
					return new Modifiers.GrantItem { ikey = RoarTransport.Str(node, "ikey") };
				default:
					return null;
			}
		}
	}

	internal sealed class Inventory : IInventory
	{
		readonly DefaultRoar roar;

		public Inventory(DefaultRoar roar)
		{
			this.roar = roar;
		}

		public void ViewAll(string args, Callback<ViewAllResponse> cb)
		{
			var fields = new Dictionary<string, string> { { "auth_token", roar.AuthToken }, { "args", args } };
			RoarTransport.Post(roar, "/roar/items/view_all/", fields, (code, msg, body) =>
			{
				// an error answer holds no items
				var response = new ViewAllResponse();
				if (code == 200)
					response.items = RoarTransport.Array(body, "items").Select(ReadItem).ToList();
				if (cb != null)
					cb(new CallbackInfo<ViewAllResponse>(response, code, msg));
			});
		}

		static ItemArchetype ReadItem(JsonNode node)
		{
			var item = new ItemArchetype
			{
				ikey = RoarTransport.Str(node, "ikey"),
				label = RoarTransport.Str(node, "label"),
				description = RoarTransport.Str(node, "description"),
				type = RoarTransport.Str(node, "type"),
				ticketType = RoarTransport.Str(node, "ticketType"),
				consumable = RoarTransport.Bool(node, "consumable"),
				sellable = RoarTransport.Bool(node, "sellable")
			};
			foreach (var price in RoarTransport.Array(node, "price"))
			{
				Modifier modifier = Tasks.ReadModifier(price);
				if (modifier != null)
					item.price.Add(modifier);
			}
			foreach (var stat in RoarTransport.Array(node, "stats"))
			{
				DomainObjects.ItemStats.ItemStat entry;
				switch (RoarTransport.Str(stat, "type"))
				{
					case "equip_attribute": entry = new global::ItemStats.EquipAttribute(); break;
					case "grant_stat": entry = new global::ItemStats.GrantStat(); break;
					default: continue;
				}
				entry.ikey = RoarTransport.Str(stat, "ikey");
				entry.value = RoarTransport.Int(stat, "value");
				item.stats.Add(entry);
			}
			// properties: an object {ikey: value} or a list of {ikey, value}
			var properties = node["properties"];
			if (properties is JsonObject)
			{
				foreach (var property in properties.AsObject())
					item.properties.Add(new ItemArchetypeProperty { ikey = property.Key, value = property.Value == null ? string.Empty : property.Value.ToString() });
			}
			else
			{
				foreach (var property in RoarTransport.Array(node, "properties"))
					item.properties.Add(new ItemArchetypeProperty { ikey = RoarTransport.Str(property, "ikey"), value = RoarTransport.Str(property, "value") });
			}
			return item;
		}
	}

	internal sealed class Leaderboards : ILeaderboards
	{
		readonly DefaultRoar roar;
		readonly Dictionary<string, List<LeaderboardEntry>> pages = new Dictionary<string, List<LeaderboardEntry>>();

		public Leaderboards(DefaultRoar roar)
		{
			this.roar = roar;
		}

		public void FetchBoard(string appVersion, string board, int perPage, int page, string playerId, string lang, Callback<LeaderboardData> cb)
		{
			var fields = new Dictionary<string, string>
			{
				{ "auth_token", roar.AuthToken },
				{ "app_version", appVersion },
				{ "board", board },
				{ "per_page", perPage.ToString() },
				{ "page", page.ToString() },
				{ "player_id", playerId },
				{ "lang", lang }
			};
			RoarTransport.Post(roar, "/roar/leaderboards/view/", fields, (code, msg, body) =>
			{
				LeaderboardData data = null;
				if (code == 200)
				{
					var node = body["board"];
					data = new LeaderboardData
					{
						eventText = RoarTransport.Str(node, "eventText"),
						eventDate1 = RoarTransport.Str(node, "eventDate1"),
						eventDate2 = RoarTransport.Str(node, "eventDate2"),
						eventImage = RoarTransport.Str(node, "eventImage")
					};
					pages[board + "/" + page] = RoarTransport.Array(node, "entries").Select(ReadEntry).ToList();
				}
				if (cb != null)
					cb(new CallbackInfo<LeaderboardData>(data, code, msg));
			});
		}

		/// <summary>The rows of the last fetched page (a copy the caller may change), or null when that page was not fetched.</summary>
		public IList<LeaderboardEntry> GetLeaderboard(string board, int page)
		{
			List<LeaderboardEntry> entries;
			return pages.TryGetValue(board + "/" + page, out entries) ? entries.ToList() : null;
		}

		static LeaderboardEntry ReadEntry(JsonNode node)
		{
			var entry = new LeaderboardEntry
			{
				player_id = RoarTransport.Str(node, "player_id"),
				rank = RoarTransport.Int(node, "rank"),
				value = RoarTransport.Long(node, "value")
			};
			foreach (var property in RoarTransport.Array(node, "properties"))
				entry.properties.Add(new LeaderboardExtraProperties { ikey = RoarTransport.Str(property, "ikey"), value = RoarTransport.Str(property, "value") });
			return entry;
		}
	}

	internal sealed class User : IUser
	{
		readonly DefaultRoar roar;

		public User(DefaultRoar roar)
		{
			this.roar = roar;
		}

		public void Create(string name, string password, Callback<CreateResponse> cb)
		{
			var fields = new Dictionary<string, string> { { "name", name }, { "password", password } };
			RoarTransport.Post(roar, "/roar/user/create/", fields, (code, msg, body) =>
			{
				if (cb != null)
					cb(new CallbackInfo<CreateResponse>(code == 200 ? new CreateResponse() : null, code, msg));
			});
		}
	}

	/// <summary>The player's properties as this client holds them; none are fetched (the game reads them nowhere it calls).</summary>
	internal sealed class Properties : IProperties
	{
		readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public string GetValue(string key)
		{
			string value;
			return key != null && values.TryGetValue(key, out value) ? value : null;
		}
	}
}
