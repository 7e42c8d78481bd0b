// Settings of this project's Unity stand-in (UnityEngine; not Unity API): where the game server and the file
// of its state, the data folder (persistentDataPath) and the Resources folder are. Each comes from an environment variable and can be
// set in code before use.
using System;
using System.IO;

namespace UnityEngine
{
	public static class StandInSettings
	{
		// env GAME_SERVER_URL, default http://127.0.0.1:8765
		public static string ServerUrl = Env("GAME_SERVER_URL") ?? "http://127.0.0.1:8765";

		// env GAME_DATA_PATH, default <current dir>/gamedata; Application.persistentDataPath (cache: DataPath/cache)
		public static string DataPath = Env("GAME_DATA_PATH") ?? Path.Combine(Directory.GetCurrentDirectory(), "gamedata");

		// env GAME_SERVER_STATE, default gameserver.json beside the data folder: the server stand-in's state file
		public static string ServerStatePath
		{
			get { return Env("GAME_SERVER_STATE") ?? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(DataPath).TrimEnd('/', '\\')), "gameserver.json"); }
		}

		// env GAME_RESOURCES_PATH, default the first "game/Resources" found walking up from the current
		// directory, then from the program's folder
		public static string ResourcesPath = Env("GAME_RESOURCES_PATH") ?? FindResources();

		static string Env(string name)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? null : v;
		}

		static string FindResources()
		{
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "game", "Resources");
					if (Directory.Exists(candidate)) return candidate;
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "game", "Resources");
		}

		// http(s)://<host>.example/<rest> -> ServerUrl + "/" + <host>.example + "/" + <rest>; other urls unchanged.
		public static string MapUrl(string url)
		{
			if (url == null) return null;
			int schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
			if (schemeEnd < 0) return url;
			string scheme = url.Substring(0, schemeEnd).ToLowerInvariant();
			if (scheme != "http" && scheme != "https") return url;
			string rest = url.Substring(schemeEnd + 3);
			int slash = rest.IndexOf('/');
			string hostPort = slash < 0 ? rest : rest.Substring(0, slash);
			string path = slash < 0 ? "" : rest.Substring(slash + 1);
			string host = hostPort;
			int colon = host.IndexOf(':');
			if (colon >= 0) host = host.Substring(0, colon);
			if (!host.ToLowerInvariant().EndsWith(".example", StringComparison.Ordinal)) return url;
			return ServerUrl.TrimEnd('/') + "/" + host + "/" + path;
		}
	}
}
