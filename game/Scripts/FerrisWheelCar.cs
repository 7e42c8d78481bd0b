using UnityEngine;

/// <summary>
/// Rides the wheel as a child while keeping its starting world rotation, so the car stays upright.
/// </summary>
public class FerrisWheelCar : MonoBehaviour {

	public Transform ferrisWheel;

	Quaternion initialRotation;

	// Use this for initialization
	void Start () {
		if(gameObject.isStatic)
			Debug.LogWarning("The gameobject " + gameObject.name + " is static, but has a FerrisWheelCar object on it!");
		
		transform.parent = ferrisWheel;
		
		initialRotation = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () {
		transform.rotation = initialRotation;
	}
}
