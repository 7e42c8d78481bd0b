using UnityEngine;

/// <summary>
/// Warning flash on a hiding place's mesh: while someone hides in the EntityHidingPlace above this
/// object and the share of hiding time left drops below flashBelowPercentRemaining, the mesh
/// colour alternates between its own colour and flashColor every flashInterval seconds. Stop ends
/// the flash and puts the own colour back; SetMeshColors paints the mesh in one colour.
/// </summary>
public class VertexColorDataFlasher : MonoBehaviour
{
	public Color flashColor = Color.red;
	public float flashInterval = 0.25f;
	public float flashBelowPercentRemaining = 0.3f;

	private EntityHidingPlace hidingPlace;
	private Color normalColor = Color.white;
	private bool stopped;
	private bool showingFlash;

	void Start()
	{
		if (GetComponent<Renderer>() != null)
			normalColor = GetComponent<Renderer>().material.color;

		// The hiding place is on this object or on one of its parents.
		for (Transform t = transform; t != null && hidingPlace == null; t = t.parent)
			hidingPlace = t.GetComponent<EntityHidingPlace>();
	}

	void Update()
	{
		if (stopped || hidingPlace == null)
			return;

		bool flash = hidingPlace.hidingAgent != null && hidingPlace.GetTimePercentRemaining() < flashBelowPercentRemaining;
		bool flashOn = flash && flashInterval > 0f && Mathf.FloorToInt(Time.time / flashInterval) % 2 == 0;
		if (flashOn != showingFlash)
		{
			showingFlash = flashOn;
			SetMeshColors(flashOn ? flashColor : normalColor);
		}
	}

	public void Stop()
	{
		stopped = true;
		if (showingFlash)
		{
			showingFlash = false;
			SetMeshColors(normalColor);
		}
	}

	public void SetMeshColors(Color c)
	{
		Renderer meshRenderer = GetComponent<Renderer>();
		if (meshRenderer != null)
			meshRenderer.material.color = c;
	}
}
