// Stand-in for Easy Save 2's static ES2 class (global namespace), written for this project: whether an
// entry exists at a path, and deleting it, for the location its ES2Settings name (default settings: a file).

public static class ES2
{
	public static bool Exists(string path, ES2Settings settings)
	{
		return ES2Store.Exists(path, settings);
	}

	// Deleting an entry that does not exist does nothing; an entry in the Resources folder cannot be deleted.
	public static void Delete(string path, ES2Settings settings)
	{
		ES2Store.Delete(path, settings);
	}

	public static void Delete(string path)
	{
		ES2Store.Delete(path, null);
	}
}
