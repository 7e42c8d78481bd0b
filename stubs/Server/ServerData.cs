// Stand-in for the game's server, written for this project: the data files that the server stand-in hands
// out, read from stubs/Server/data on each request (so an edit shows at the next request). Text files
// (.txt .js .json .html .php) are UTF-8 and may hold date placeholders, filled at request time so that
// dated entries are current "today":
//   {{date}}            today, as yyyy-MM-dd
//   {{date+N}} {{date-N}}  today plus or minus N days
//   {{date-1|yyyy-MM-dd H:m}}  any of these with a .NET date format after '|'
// Level bundles and clothing bundles are built from data/bundles/bundle.txt: a level zip holds
// one entry, "<bundle>_<version>.unity3d", whose text names the bundle.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace ServerStandIn
{
	internal sealed class ServerData
	{
		static readonly Regex DatePlaceholder = new Regex(@"\{\{date(?<offset>[+-]\d+)?(?:\|(?<format>[^}]*))?\}\}", RegexOptions.Compiled);
		static readonly string[] TextExtensions = { ".txt", ".js", ".json", ".html", ".htm", ".php", ".csv" };

		/// <summary>Time stamp of the generated bundles: fixed, so a download interrupted before a restart resumes.</summary>
		public static readonly DateTime BundleTimeUtc = new DateTime(2015, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public readonly string Root;
		readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();

		public ServerData(string root)
		{
			Root = root;
		}

		/// <summary>
		/// The data folder: the given path, else env GAME_SERVER_DATA, else the first "stubs/Server/data" found walking
		/// up from the current folder and then from the program's folder.
		/// </summary>
		public static string Locate(string explicitPath)
		{
			if (!string.IsNullOrEmpty(explicitPath))
				return Path.GetFullPath(explicitPath);
			string fromEnv = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
			if (!string.IsNullOrEmpty(fromEnv))
				return Path.GetFullPath(fromEnv);
			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				var dir = new DirectoryInfo(start);
				while (dir != null)
				{
					string candidate = Path.Combine(dir.FullName, "stubs", "Server", "data");
					if (Directory.Exists(candidate))
						return candidate;
					dir = dir.Parent;
				}
			}
			throw new DirectoryNotFoundException("stubs/Server/data not found; set GAME_SERVER_DATA");
		}

		/// <summary>Full path of a file below the data folder, or null when it does not exist (or leaves the folder).</summary>
		public string FilePath(string relative)
		{
			if (string.IsNullOrEmpty(relative) || relative.Contains(".."))
				return null;
			string full = Path.GetFullPath(Path.Combine(Root, relative));
			if (!full.StartsWith(Root, StringComparison.Ordinal) || !File.Exists(full))
				return null;
			return full;
		}

		public static bool IsText(string path)
		{
			return Array.IndexOf(TextExtensions, Path.GetExtension(path).ToLowerInvariant()) >= 0;
		}

		/// <summary>A text data file with its placeholders filled, or null.</summary>
		public string ReadText(string relative, DateTime now)
		{
			string full = FilePath(relative);
			if (full == null)
				return null;
			return Expand(File.ReadAllText(full, new UTF8Encoding(false)).TrimStart('\uFEFF'), now);
		}

		public static string Expand(string text, DateTime now)
		{
			return DatePlaceholder.Replace(text, m =>
			{
				int offset = m.Groups["offset"].Success ? int.Parse(m.Groups["offset"].Value, CultureInfo.InvariantCulture) : 0;
				string format = m.Groups["format"].Success ? m.Groups["format"].Value : "yyyy-MM-dd";
				return now.Date.AddDays(offset).ToString(format, CultureInfo.InvariantCulture);
			});
		}

		/// <summary>A level zip (levels.example): one entry named after the file less ".zip", holding bundle.txt with the name filled in.</summary>
		public byte[] LevelZip(string fileName)
		{
			lock (bundles)
			{
				byte[] zip;
				if (bundles.TryGetValue("zip:" + fileName, out zip))
					return zip;
				string entryName = fileName.Substring(0, fileName.Length - ".zip".Length);
				using (var memory = new MemoryStream())
				{
					using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
					{
						var entry = archive.CreateEntry(entryName, CompressionLevel.Optimal);
						entry.LastWriteTime = new DateTimeOffset(BundleTimeUtc);
						using (var stream = entry.Open())
						{
							byte[] content = Bundle(entryName);
							stream.Write(content, 0, content.Length);
						}
					}
					zip = memory.ToArray();
				}
				bundles["zip:" + fileName] = zip;
				return zip;
			}
		}

		/// <summary>An asset bundle (clothing from assets.example, or the entry of a level zip): the text of bundles/bundle.txt naming it.</summary>
		public byte[] Bundle(string name)
		{
			string template = ReadText("bundles/bundle.txt", BundleTimeUtc) ?? "asset bundle stand-in: {{name}}\n";
			return Encoding.UTF8.GetBytes(template.Replace("{{name}}", name));
		}
	}
}
