/*
 * Gives the camera on the same GameObject its own fog, ambient light, halo and flare settings.
 * Just before that camera renders, the scene-wide RenderSettings are saved into the _global_
 * fields and replaced by this component's public values. Just after it renders, the saved values
 * are put back, so other cameras keep the scene settings. The dirty flag makes sure a restore only
 * follows an override.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraRenderSettings : MonoBehaviour
{
	public bool fog;
	public Color fogColor;
	public float fogDensity;
	public FogMode fogMode;
	public float fogStart;
	public float fogEnd;
	
	public Color ambientLight;
	
	public float haloStrength;
	public float flareStrength;
	
	/// <summary>
	/// Snapshot of the scene-wide values taken in each OnPreRender; it is only meaningful while
	/// dirty is true.
	/// </summary>
	bool _global_fog;
	Color _global_fogColor;
	float _global_fogDensity;
	FogMode _global_fogMode;
	float _global_fogStart;
	float _global_fogEnd;
	
	Color _global_ambientLight;
	
	float _global_haloStrength;
	float _global_flareStrength;
	
	bool dirty;
	void OnPreRender()
	{
		if (enabled == false) return;
		
		// Saving has to come before overwriting, otherwise the scene values would be lost for the
		// rest of the frame.
		_global_fog = RenderSettings.fog;
		_global_fogColor = RenderSettings.fogColor;
		_global_fogDensity = RenderSettings.fogDensity;
		_global_fogMode = RenderSettings.fogMode;
		_global_fogStart = RenderSettings.fogStartDistance;
		_global_fogEnd = RenderSettings.fogEndDistance;
		_global_ambientLight = RenderSettings.ambientLight;
		_global_haloStrength = RenderSettings.haloStrength;
		_global_flareStrength = RenderSettings.flareStrength;
		
		RenderSettings.fog = fog;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogStartDistance = fogStart;
		RenderSettings.fogEndDistance = fogEnd;
		RenderSettings.ambientLight = ambientLight;
		RenderSettings.haloStrength = haloStrength;
		RenderSettings.flareStrength = flareStrength;
		
		dirty = true;
	}
	
	void OnPostRender()
	{
		// If no override happened in this frame (for example the component was disabled), nothing
		// was saved and nothing is restored.
		if (dirty == false) return;
		
		RenderSettings.fog = _global_fog;
		RenderSettings.fogColor = _global_fogColor;
		RenderSettings.fogDensity = _global_fogDensity;
		RenderSettings.ambientLight = _global_ambientLight;
		RenderSettings.haloStrength = _global_haloStrength;
		RenderSettings.flareStrength = _global_flareStrength;
		RenderSettings.fogMode = _global_fogMode;
		RenderSettings.fogStartDistance = _global_fogStart;
		RenderSettings.fogEndDistance = _global_fogEnd;
		
		dirty = false;
	}
	
	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor; copying the current
	/// scene settings makes a fresh component render exactly like the scene until it is edited.
	/// </summary>
	public void Reset()
	{
		fog = RenderSettings.fog;
		fogColor = RenderSettings.fogColor;
		fogDensity = RenderSettings.fogDensity;
		fogMode = RenderSettings.fogMode;
		fogStart = RenderSettings.fogStartDistance;
		fogEnd = RenderSettings.fogEndDistance;
		ambientLight = RenderSettings.ambientLight;
		haloStrength = RenderSettings.haloStrength;
		flareStrength = RenderSettings.flareStrength;
	}
}
