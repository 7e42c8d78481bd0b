// Stand-in for Easy Save 2's ES2Settings (global namespace), written for this project: where an entry is
// kept (a file under Application.persistentDataPath, a PlayerPrefs string, or read-only bytes from the
// Resources folder) and whether its stored bytes are encrypted with the password the caller gives.

public class ES2Settings
{
	public enum SaveLocation
	{
		File,
		PlayerPrefs,
		Resources
	}

	public enum OptimizeMode
	{
		Fast
	}

	public SaveLocation saveLocation = SaveLocation.File;

	// When set, the entry's stored bytes are AES-encrypted with a key derived from encryptionPassword;
	// an entry is only read back with the same setting and password.
	public bool encrypt = false;
	public string encryptionPassword = null;

	// A label for the entry; the path passed to each call is what names the stored entry.
	public string name = null;

	// Kept as the callers set it; the stand-in's format indexes every tag, so reading costs the same in any mode.
	public OptimizeMode optimizeMode = OptimizeMode.Fast;
}
