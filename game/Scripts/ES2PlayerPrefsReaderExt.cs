// PlayerPrefs-style calls over the tags of an Easy Save 2 entry.
// The Get methods give the stored value when the tag exists and the default otherwise; the Set methods
// write the tag (stored when the writer saves).

public static class ES2PlayerPrefsReaderExt
{
	public static bool HasKey(this ES2Reader reader, string key)
	{
		return reader.TagExists(key);
	}

	public static int GetInt(this ES2Reader reader, string key, int defaultValue)
	{
		return reader.TagExists(key) ? reader.Read<int>(key) : defaultValue;
	}

	public static string GetString(this ES2Reader reader, string key, string defaultValue)
	{
		return reader.TagExists(key) ? reader.Read<string>(key) : defaultValue;
	}

	public static float GetFloat(this ES2Reader reader, string key, float defaultValue)
	{
		return reader.TagExists(key) ? reader.Read<float>(key) : defaultValue;
	}

	public static void SetInt(this ES2Writer writer, string key, int value)
	{
		writer.Write<int>(value, key);
	}

	public static void SetString(this ES2Writer writer, string key, string value)
	{
		writer.Write<string>(value, key);
	}

	public static void SetFloat(this ES2Writer writer, string key, float value)
	{
		writer.Write<float>(value, key);
	}
}
