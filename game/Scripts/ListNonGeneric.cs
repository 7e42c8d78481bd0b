using System;

/// <summary>
/// Object list of fixed capacity for the open and closed lists of graph searches. Nothing is
/// allocated after construction: Add refuses with -1 when the list is full instead of growing, and
/// Sort orders in place through IComparable.
/// </summary>
public class ListNonGeneric
{
	private object[] items;
	private int count;

	public ListNonGeneric(int capacity)
	{
		items = new object[capacity < 0 ? 0 : capacity];
		count = 0;
	}

	public int Count
	{
		get { return count; }
	}

	public int Capacity
	{
		get { return items.Length; }
	}

	public object this[int index]
	{
		get
		{
			CheckIndex(index);
			return items[index];
		}
		set
		{
			CheckIndex(index);
			items[index] = value;
		}
	}

	/// <summary>
	/// Appends the item and returns its index, or -1 when the list is already full.
	/// </summary>
	public int Add(object item)
	{
		if (count >= items.Length)
			return -1;
		items[count] = item;
		return count++;
	}

	public void RemoveAt(int index)
	{
		CheckIndex(index);
		count--;
		if (index < count)
			Array.Copy(items, index + 1, items, index, count - index);
		items[count] = null;
	}

	public void Clear()
	{
		Array.Clear(items, 0, count);
		count = 0;
	}

	/// <summary>
	/// Sorts the items by their IComparable order, lowest first, or highest first when descending
	/// is set. The sort is stable (insertion sort), so equal items keep their order: an item added
	/// later stays behind an earlier one of the same cost.
	/// </summary>
	public void Sort(bool descending)
	{
		for (int i = 1; i < count; i++)
		{
			object item = items[i];
			IComparable comparable = (IComparable)item;
			int j = i - 1;
			while (j >= 0)
			{
				int order = comparable.CompareTo(items[j]);
				if (descending ? order <= 0 : order >= 0)
					break;
				items[j + 1] = items[j];
				j--;
			}
			items[j + 1] = item;
		}
	}

	public void Reverse()
	{
		Array.Reverse(items, 0, count);
	}

	private void CheckIndex(int index)
	{
		if (index < 0 || index >= count)
			throw new ArgumentOutOfRangeException("index");
	}
}
