// Stand-in for the particle-effect pack's SM_destroyThisTimedCS script (global namespace), written for this
// project: destroys the object it sits on destroyTime seconds (game time) after it starts. The prefab sets
// destroyTime; 5 seconds when it does not.
using UnityEngine;

public class SM_destroyThisTimedCS : MonoBehaviour
{
	public float destroyTime = 5f;

	void Start()
	{
		Destroy(gameObject, destroyTime);
	}
}
