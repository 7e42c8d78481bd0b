/*
 * Scrolls the texture offset of this renderer's shared material every frame, in edit mode as well,
 * so every object using that material scrolls together.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FountainMaterialScroller : MonoBehaviour {

	public float xSpeed = 0f;
	public float ySpeed = 0.1f;
	private Material m;

	// Use this for initialization
	void Start () {
		if(gameObject.isStatic)
			Debug.LogWarning("The gameobject " + gameObject.name + " is static, but has a FountainMaterialScroller object on it!");
		
	}
	
	// Update is called once per frame
	void Update () {

		if(m == null)
			m = renderer.sharedMaterial;

		if(m != null)
		{
			Vector2 textureOffset = m.mainTextureOffset;
			textureOffset.x += xSpeed * Time.deltaTime;
			textureOffset.y += ySpeed * Time.deltaTime;
			
			// Subtracting 1 keeps offsets that grow with positive speeds between 0 and 1.
			if(textureOffset.x > 1)
				textureOffset.x -= 1;
			
			if(textureOffset.y > 1)
				textureOffset.y -= 1;

			m.mainTextureOffset = textureOffset;
		}
	}
}
