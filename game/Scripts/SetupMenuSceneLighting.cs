/*
 * Sets a grey ambient light and makes the given light a white directional light without shadows.
 * Its yaw is a random whole number of degrees from 280 to 329, so lighting varies per menu load.
 */
using UnityEngine;

public class SetupMenuSceneLighting : MonoBehaviour 
{
	public Light mainSceneLight;
	
	// Use this for initialization
	void Start () 
	{
		RenderSettings.ambientLight = new Color( 0.6f , 0.6f , 0.6f , 1f );

		mainSceneLight.transform.rotation = Quaternion.Euler( 10f , UnityEngine.Random.Range(280,330), 0f );
		mainSceneLight.intensity = 0.3f;
		mainSceneLight.type = LightType.Directional;
		mainSceneLight.color = Color.white;
		mainSceneLight.shadows = LightShadows.None;
	}
}
