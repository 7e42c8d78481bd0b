using System.Collections.Generic;

/// <summary>
/// Pool of reusable objects (list cells, chat bubbles, search links). NewReusableObject hands out
/// a retired object, or makes a new one through the factory when none is left, so the pool grows
/// past its starting capacity when needed. Retiring keeps the object for the next request; the
/// caller hides or resets it.
/// </summary>
public class ListReusabeObjects<T> where T : class
{
	public delegate T CreateNewInstance();

	private CreateNewInstance _factory;
	private List<T> _active;
	private Stack<T> _retired;

	public ListReusabeObjects(int capacity, CreateNewInstance factory)
	{
		_factory = factory;
		_active = new List<T>(capacity);
		_retired = new Stack<T>(capacity);
	}

	/// <summary>
	/// Number of objects handed out and not retired yet.
	/// </summary>
	public int ActiveObjectsCount
	{
		get { return _active.Count; }
	}

	public T NewReusableObject()
	{
		T obj = _retired.Count > 0 ? _retired.Pop() : _factory();
		_active.Add(obj);
		return obj;
	}

	public T GetActiveObjectAtIndex(int ix)
	{
		return _active[ix];
	}

	/// <summary>
	/// Retires the active object at ix; the active objects after it move down by one.
	/// </summary>
	public void RetireActiveObjectAtIndex(int ix)
	{
		T obj = _active[ix];
		_active.RemoveAt(ix);
		_retired.Push(obj);
	}

	public void RetireAllObjects()
	{
		for (int i = _active.Count - 1; i >= 0; i--)
		{
			_retired.Push(_active[i]);
		}
		_active.Clear();
	}
}
