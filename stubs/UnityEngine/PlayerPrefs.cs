// Stand-in for the Unity engine's PlayerPrefs (UnityEngine), written for this project: string, int and float
// values by key, kept in memory and written to StandInSettings.DataPath/PlayerPrefs.txt on every change and
// on Save, read on first use, so a save survives a restart. File: one entry a line,
// "<i|f|s><TAB><key><TAB><value>" with \\, \t, \n and \r escaped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(StandInSettings.DataPath, "PlayerPrefs.txt"); } }

		// Loads the file on first use, and again when the data folder setting has changed.
		static Dictionary<string, object> Values
		{
			get
			{
				string file = FilePath;
				if (values != null && loadedFrom == file) return values;
				values = new Dictionary<string, object>();
				loadedFrom = file;
				if (!File.Exists(file)) return values;
				foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
				{
					string[] parts = line.Split('\t');
					if (parts.Length != 3) continue;
					string key = Unescape(parts[1]);
					string v = Unescape(parts[2]);
					switch (parts[0])
					{
						case "i":
							int i;
							if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) values[key] = i;
							break;
						case "f":
							float f;
							if (float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) values[key] = f;
							break;
						case "s":
							values[key] = v;
							break;
					}
				}
				return values;
			}
		}

		static void Write(Dictionary<string, object> entries)
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, object> p in entries)
			{
				string kind, text;
				if (p.Value is int i) { kind = "i"; text = i.ToString(CultureInfo.InvariantCulture); }
				else if (p.Value is float f) { kind = "f"; text = f.ToString("R", CultureInfo.InvariantCulture); }
				else { kind = "s"; text = (string)p.Value; }
				sb.Append(kind).Append('\t').Append(Escape(p.Key)).Append('\t').Append(Escape(text)).Append('\n');
			}
			Directory.CreateDirectory(StandInSettings.DataPath);
			string file = FilePath;
			string temp = file + ".tmp";
			File.WriteAllText(temp, sb.ToString(), new UTF8Encoding(false));
			File.Move(temp, file, true);
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			if (s.IndexOf('\\') < 0) return s;
			StringBuilder sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (c != '\\' || i + 1 >= s.Length) { sb.Append(c); continue; }
				char n = s[++i];
				sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
			}
			return sb.ToString();
		}

		static void Set(string key, object value)
		{
			if (key == null) throw new ArgumentNullException("key");
			lock (gate)
			{
				Dictionary<string, object> entries = Values;
				entries[key] = value;
				// Every change is written to the file at once. Unity keeps changes in memory until
				// Save is called or the application quits.
				Write(entries);
			}
		}

		static bool TryGet<T>(string key, out T value)
		{
			lock (gate)
			{
				object o;
				if (key != null && Values.TryGetValue(key, out o) && o is T t)
				{
					value = t;
					return true;
				}
				value = default(T);
				return false;
			}
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { int v; return TryGet(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { float v; return TryGet(key, out v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return TryGet(key, out v) ? v : defaultValue; }

		public static bool HasKey(string key)
		{
			lock (gate) return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (gate)
			{
				Dictionary<string, object> entries = Values;
				if (key != null && entries.Remove(key)) Write(entries);
			}
		}

		public static void DeleteAll()
		{
			lock (gate)
			{
				Dictionary<string, object> entries = Values;
				entries.Clear();
				Write(entries);
			}
		}

		public static void Save()
		{
			lock (gate) Write(Values);
		}
	}
}
