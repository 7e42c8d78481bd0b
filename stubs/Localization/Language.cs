// Stand-in for the localisation plug-in's Language class (global namespace), written for this project: the
// localised texts the game shows, looked up by key in named sheets, for the current language.
//
// Sheets: one UTF-8 text file per sheet in the project's Resources folder, Languages/<Sheet>.txt (for example
// game/Resources/Languages/CommonStrings.txt). One row per line:
//     key<TAB>English text<TAB>Japanese text
// Blank lines and lines starting with '#' are skipped. Inside a text, \n stands for a line break, \t for a tab
// and \\ for a backslash. A row without a Japanese text shows its English text in Japanese as well. When a key
// appears twice in a sheet, the later row counts. A sheet is read once, on its first use.
//
// A key that no sheet holds (or a sheet that has no file): Has answers false and Get returns the key itself, so
// it shows on screen as the key and callers that test with Has use their own fallback text.
//
// Current language: the setting GAME_LANGUAGE (environment variable, "JA" or "EN"; English when unset).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Language
{
	static readonly object sync = new object();
	static readonly Dictionary<string, Dictionary<string, string[]>> sheets = new Dictionary<string, Dictionary<string, string[]>>();
	static LanguageCode current { get { return LanguageFromSetting(); } }

	public static LanguageCode CurrentLanguage()
	{
		return current;
	}

	public static CultureInfo CurrentCulture()
	{
		return CultureInfo.GetCultureInfo(current == LanguageCode.JA ? "ja-JP" : "en-US");
	}

	public static bool Has(string key, string sheet)
	{
		return Row(key, sheet) != null;
	}

	public static string Get(string key, string sheet)
	{
		string[] row = Row(key, sheet);
		if (row == null)
			return key;
		if (current == LanguageCode.JA && !string.IsNullOrEmpty(row[1]))
			return row[1];
		return row[0];
	}

	static LanguageCode LanguageFromSetting()
	{
		string setting = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
		if (string.IsNullOrEmpty(setting))
			return LanguageCode.EN;
		setting = setting.Trim();
		if (string.Equals(setting, "JA", StringComparison.OrdinalIgnoreCase))
			return LanguageCode.JA;
		if (!string.Equals(setting, "EN", StringComparison.OrdinalIgnoreCase))
			Debug.LogWarning("Language: GAME_LANGUAGE=" + setting + " is neither JA nor EN; using EN.");
		return LanguageCode.EN;
	}

	// The row of key in sheet as { English, Japanese }, or null when the sheet does not hold the key.
	static string[] Row(string key, string sheet)
	{
		if (key == null || sheet == null)
			return null;
		Dictionary<string, string[]> rows;
		lock (sync)
		{
			if (!sheets.TryGetValue(sheet, out rows))
			{
				rows = ReadSheet(sheet);
				sheets[sheet] = rows;
			}
		}
		string[] row;
		return rows.TryGetValue(key, out row) ? row : null;
	}

	static Dictionary<string, string[]> ReadSheet(string sheet)
	{
		Dictionary<string, string[]> rows = new Dictionary<string, string[]>(StringComparer.Ordinal);
		string path = Path.Combine(StandInSettings.ResourcesPath, "Languages", sheet + ".txt");
		if (!File.Exists(path))
		{
			Debug.LogWarning("Language: no sheet " + sheet + " (" + path + "); its keys show as themselves.");
			return rows;
		}
		foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
		{
			if (line.Length == 0 || line[0] == '#')
				continue;
			string[] cells = line.Split('\t');
			if (cells[0].Length == 0)
				continue;
			string english = cells.Length > 1 ? Unescape(cells[1]) : string.Empty;
			string japanese = cells.Length > 2 ? Unescape(cells[2]) : string.Empty;
			rows[cells[0]] = new string[] { english, japanese };
		}
		return rows;
	}

	static string Unescape(string text)
	{
		if (text.IndexOf('\\') < 0)
			return text;
		StringBuilder result = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (c == '\\' && i + 1 < text.Length)
			{
				char next = text[i + 1];
				if (next == 'n') { result.Append('\n'); i++; continue; }
				if (next == 't') { result.Append('\t'); i++; continue; }
				if (next == '\\') { result.Append('\\'); i++; continue; }
			}
			result.Append(c);
		}
		return result.ToString();
	}
}
