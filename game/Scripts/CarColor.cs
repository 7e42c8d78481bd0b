/*
 * Each frame, writes carColor onto the first material of this object's renderer.
 */
using UnityEngine;

public class CarColor : MonoBehaviour {
	public Color carColor;
	private Renderer carRenderer;
	void Awake(){
		carRenderer = gameObject.GetComponent<Renderer>();
	}
	void Update(){

			carRenderer.transform.renderer.materials[0].color = carColor;

	}
}
