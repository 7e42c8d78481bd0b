/*
 * Turns a horizontal drag into a fling across stages. DropUpdate sets a speed from the drag
 * distance, and each frame Update moves that many stages and takes resistivity off the speed,
 * until the speed floors to zero or the manager reports an end.
 */
using UnityEngine;

public class SugorokuSelectControl : MonoBehaviour {
	public SugorokuSelectManager mgr;

	Vector3 prevMousePos;

	float scrollSpeed;

	public float resistivity = 1f;
	float acceleration = 0.001f;
	float startTime;

	public void DragStart()
	{
		prevMousePos = Input.mousePosition;
		startTime = Time.realtimeSinceStartup;
	}

	public void DropUpdate()
	{
		var pos = Input.mousePosition;
		var diff = Time.realtimeSinceStartup - startTime;

		// Dragging left gives a positive speed toward the next stages: 3000 pixels × 0.001 is 3
		// stages per frame.
		scrollSpeed = (prevMousePos.x - pos.x) * acceleration; 
	}

	// Update is called once per frame
	void Update () {
		if (scrollSpeed == 0f) {
			return;
		}

		if (scrollSpeed < 0f) {
			var pos = Mathf.Abs(Mathf.FloorToInt(scrollSpeed));
			if (pos == 0) {
				scrollSpeed = 0f;
				return;
			}else {
				if (mgr.PrevStage(pos)) {
					scrollSpeed = 0f;
					return;
				}else {
					scrollSpeed += resistivity;
				}
			}
		}else if (scrollSpeed > 0f) {
			var pos =Mathf.FloorToInt(scrollSpeed); 
			if (pos == 0) {
				scrollSpeed = 0f;
				return;
			}else {
				if (mgr.NextStage(pos)) {
					scrollSpeed = 0f;
					return;
				}else {
					scrollSpeed -= resistivity;
				}
			}
		}

	}
}
