/*
 * Maps each reference object to the ID of a shared string, storing each distinct string only once.
 * UpdateReference finds a string's ID or adds the string under the next ID. RemoveRange drops
 * references, and Cleanup then deletes any string that no remaining reference uses.
 */
using System.Collections.Generic;
using ProtoBuf;
using Behave.Runtime;

namespace Behave.NewAssets {
class StringReferenceCache<T> where T : class
{
	Dictionary<int, string> m_Strings = new Dictionary<int, string> ();
  
	Dictionary<T, int> m_References = new Dictionary<T, int> ();

	/// <summary>
	/// Starts at -1 so the first string added gets ID 0; GetID also uses -1 as its not-found
	/// result.
	/// </summary>
	int m_LastID = -1;

	public void Clear ()
	{
		m_Strings.Clear ();
		m_References.Clear ();
	}

	public void RemoveRange (IEnumerable<T> targets)
	{
		var keys = new List<T> (targets);
		foreach (var key in keys)
			m_References.Remove (key);
	}

	public void Cleanup ()
	{
		var unused = new List<int> ();
		foreach (var string_value in m_Strings) {
			if (!m_References.ContainsValue (string_value.Key))
				unused.Add (string_value.Key);
		}
		foreach (var key in unused)
			m_Strings.Remove (key);
	}

	public ICollection<string> Strings { get { return m_Strings.Values; } }

	public ICollection<T> References { get { return m_References.Keys; } }

	int GetID (string value,
	                      bool create = false)
	{
		// Linear search by value; with strings {0:"a", 1:"b"}, GetID("b") returns 1, and
		// GetID("c", true) stores "c" as 2.
		if (m_Strings.ContainsValue (value))
			foreach (var entry in m_Strings) {
				if (entry.Value == value)
					return entry.Key;
			}

		if (create) {
			m_Strings [++m_LastID] = value;
			return m_LastID;
		}

		return -1;
	}

	public void UpdateReference (T reference, string value)
	{
		m_References [reference] = GetID (value, create: true);
	}
}
}
