/*
 * ScriptableObject holding a raw byte payload and a serialized text string, both exposed
 * read-write through IBehaveAsset.
 */
using Behave.NewAssets;
using Behave.Runtime;
using UnityEngine;

[System.Serializable]
public class BehaveAsset : ScriptableObject, IBehaveAsset
{
	[HideInInspector]
	public byte[] data;

	[SerializeField]
	string m_Text;


	BehaveAsset ()
	{
	}

	/// <summary>
	/// Builds instances through Unity's CreateInstance, since the constructor is private.
	/// </summary>
	public static BehaveAsset Create ()
	{
		var instance = CreateInstance <BehaveAsset> ();
		return instance;
	}

	public byte[] Data {
		get {
			return data;
		}
		set {
			data = value;
		}
	}

	public string Text {
		get {
			return m_Text;
		}
		set {
			m_Text = value;
		}
	}
}
