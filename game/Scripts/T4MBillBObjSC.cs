using UnityEngine;

// based off t4m bill b object
public class T4MBillBObjSC : MonoBehaviour
{
	/// <summary>
	/// Hidden in the Inspector but still serialized, as public fields are.
	/// </summary>
	[HideInInspector]
	public Renderer Render;
	[HideInInspector]
	public Transform Transf;
}
