/*
 * Holds the texture for a stage's minimap and a list of big map textures, with no behaviour of its
 * own.
 */
using UnityEngine;

public class StageMapImage : MonoBehaviour
{

	#region public variables
	
	public Texture miniMap;
	public Texture[] bigMapList;
	
	#endregion
}
