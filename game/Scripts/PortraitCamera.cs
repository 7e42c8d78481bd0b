/*
 * Runs a camera that frames an attached model from in front, slightly above it. The static
 * AttachCamera and DetachCamera methods set the target on the tagged instance. Update turns the
 * camera on only while there is a target and moves it into place each frame.
 */
using UnityEngine;

/// <summary>
/// This script should be attached to a camera.
/// </summary>
public class PortraitCamera : MonoBehaviour
{
	private static PortraitCamera _instance;
	public Transform attachedTransform;
	private Camera _camera;
	
	public float height = 80;
	public float depth = 70;

	/// <summary>
	/// The instance is found lazily by the PortraitCamera tag. If nothing is found, it stays null
	/// and the search runs again on the next access.
	/// </summary>
	public static PortraitCamera instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject instance;

				instance = GameObject.FindGameObjectWithTag("PortraitCamera");
				if (instance != null)
				{
					_instance = instance.GetComponent<PortraitCamera>();
				}
			}
			return _instance;
		}
	}

	public static void AttachCamera(Transform modelTransform)
	{
		if (instance != null)
		{
			instance.attachedTransform = modelTransform;
			// This overload resets the height to the default of 80, replacing any value set
			// earlier.
			instance.height = 80;
		}
	}

	public static void AttachCamera(Transform modelTransform, float modelHeight)
	{
		if (instance != null)
		{
			instance.attachedTransform = modelTransform;
			instance.height = modelHeight;
		}
	}
	
	public static void DetachCamera()
	{
		if (instance != null)
		{
			instance.attachedTransform = null;
		}
	}

	public void Start()
	{
		_camera = gameObject.GetComponent<Camera>();
	}
   
   	void Update()
   	{
		// With no target, the camera is switched off so it stops rendering.
		if(attachedTransform == null)
		{
			if (_camera.enabled == true)
			{
				_camera.enabled = false;
			}
			return;
		}
		else
		{
			if (_camera.enabled == false)
			{
				_camera.enabled = true;
			}
		}

		// The camera sits depth units in front of the model and height units above it, and looks
		// back at the point height units above the model. With 70 and 80, it sits at forward·70 +
		// up·80 and aims at up·80.
		Vector3 vPosition = attachedTransform.position;
		vPosition += attachedTransform.forward * depth;
		vPosition += attachedTransform.up * height;
		transform.position = vPosition;
		vPosition -= attachedTransform.forward * depth;
		transform.LookAt(vPosition);
	}
}
