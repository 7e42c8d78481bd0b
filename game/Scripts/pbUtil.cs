/// <summary>
/// Small array helpers.
/// </summary>
public static class pbUtil
{
	/// <summary>
	/// True when the array holds an element equal to item; a null array holds nothing.
	/// </summary>
	public static bool Contains<T>(T[] array, T item)
	{
		if (array == null)
			return false;
		return System.Array.IndexOf(array, item) >= 0;
	}
}
