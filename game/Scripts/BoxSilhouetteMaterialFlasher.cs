/*
 * Flashes every child mesh through one cloned material whose grey level bounces each frame, until
 * Stop fixes it at mid grey.
 */
using UnityEngine;

public class BoxSilhouetteMaterialFlasher : MonoBehaviour {

	public Material material;
	private Material _material;

	// Use this for initialization
	void Start () {

		// The clone leaves the shared asset unchanged, while all child renderers share this one
		// instance.
		_material = new Material(material);
		_material.name += " clone";

		MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
		for(int i = 0; i < renderers.Length; ++i)
		{
			renderers[i].sharedMaterial = _material;
		}
	}


	private float T = 0f;
	private float flashesPerSecond = 2.2f;
	private bool stop = false;

	public void Stop ()
	{
		stop = true;
		_material.color = new Color(0.5f, 0.5f, 0.5f, 1f);
	}

	// Update is called once per frame
	void Update () {

		if(stop) return;

		UpdateMaterialFlash();
	}

	private void UpdateMaterialFlash()
	{
		// T bounces between 0 and 1, and each direction takes 1/2.2 ≈ 0.45 s; the grey level runs
		// from 0.45 at T = 0 to about 0.506 at T = 1.
		T += Time.deltaTime * flashesPerSecond;

		if(T < 0f)
		{
			T = 0f;
			flashesPerSecond *= -1f;
		}
		else if(T > 1f)
		{
			T = 1f;
			flashesPerSecond *= -1f;
		}

		Color color;
		float ic = 0.45f + T / 18.0f;
		color = new Color(ic, ic, ic, 1.0f);

		_material.color = color;
	}
}
