/*
 * Scrolls the main texture of a shared material, advancing each material name once per frame
 * however many objects share it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteScrollEffect : MonoBehaviour
{
	static List<string> doneAlready = new List<string>();
	void Update(){
		// Update runs before LateUpdate, so the list is empty when the first LateUpdate of each
		// frame checks it.
		doneAlready.Clear();
	}
	
   	public Vector2 uvAnimationRate = new Vector2( 0.0f, 1.0f );
   	private string textureName = "_MainTex";
 
   	void LateUpdate()
   	{
		
		if ( doneAlready.Contains(renderer.sharedMaterial.name) )
			return;
		
		if (renderer.enabled) {
			Vector2 uvOffset = renderer.sharedMaterial.mainTextureOffset;
	 
			uvOffset += ( uvAnimationRate * Time.deltaTime );
			if( uvOffset.y >= 100f ) {
				uvOffset.y -=100f;
			}
			renderer.sharedMaterial.SetTextureOffset( textureName, uvOffset );
			doneAlready.Add(renderer.sharedMaterial.name);
		}
   	}
}
