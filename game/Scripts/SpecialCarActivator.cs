/*
 * Once the stage's run timer reaches minElapsedSecToActivate seconds, enables the listed cars a
 * single time, then refreshes the traffic controller's car cache.
 */
using UnityEngine;

public class SpecialCarActivator : MonoBehaviour {
	public AgentNPCCar[] cars;
	private bool activated;
	public int minElapsedSecToActivate = 9;

	/**************************************************************************/

	void Awake() {
		activated = false;
	}

	/**************************************************************************/

	// Update is called once per frame
	void Update () {
		// Set on activation, so later frames return early and never re-enable.
		if (activated) {
			return;
		}
		if (Stage.instance.GetRunTimerElapsed() >= minElapsedSecToActivate) {
			activated = true;
			foreach (AgentNPCCar car in cars) {
				car.gameObject.SetActive(true);
			}
			// Runs after enabling so the cache includes the newly active cars.
			TrafficController.RefreshCarsCache();
		}
	}

	/**************************************************************************/
}
