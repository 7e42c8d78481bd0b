using UnityEngine;

/// <summary>
/// One look of the map for EntityMapStatus: ambient light, fog, objects switched on and off, and
/// the action collections run when the map changes to this state.
/// </summary>
[System.Serializable]
public class MapState
{
	public Color AmbientColor = Color.white;
	public bool FogEnable;
	public GameObject[] EnableGameObjects = new GameObject[0];
	public GameObject[] DisableGameObjects = new GameObject[0];
	public ActionCollection[] OnChangedActionCollections = new ActionCollection[0];
}
