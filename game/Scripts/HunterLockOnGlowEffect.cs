/*
 * Pulses a sprite between transparent and opaque white. T rises at flashPerSecond per second,
 * wraps at 2, and is folded into a 0-1-0 ramp, so at 2 each fade in and out takes one second.
 */
using UnityEngine;

public class HunterLockOnGlowEffect : MonoBehaviour {

	public BTSprite sprite;


	float T = 0;
	Color c1;
	Color c2;

	float flashPerSecond = 2f;

	void OnEnable() {
		T = 0;
		c1 = new Color(1f,1f,1f,0f);
		c2 = Color.white;
	}

	// Update is called once per frame
	void Update () {
		T += Time.deltaTime * flashPerSecond;

		if(T >= 2f) {
			T = 0;
		}

		sprite.SetColor(Color.Lerp(c1, c2, (T>1f? 2f-T : T)));
	}
}
