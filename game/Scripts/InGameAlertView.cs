/*
 * Shows a temporary alert. Display instantiates the prefab, gives it a copy of the material with a
 * language-specific texture, sizes the sprite to that texture and schedules destruction after
 * destroyTime. On Start the alert moves 40 units below the lowest alert and brings in its panel.
 * Update dismisses the panel early enough for the longest dismiss animation to end by destroy
 * time.
 */
using UnityEngine;

public class InGameAlertView : MonoBehaviour {
	public SimpleSprite sprite;
	public Material material;
	public UIPanel panel;
	[HideInInspector]
	public float duration;
	float T;
	float dismissT = 0.5f;
	bool dismissed;
	void Start() {
		Vector3 p = transform.position;
		float y = 999;//lowest y
		// The search includes this alert itself, so the new position is at least 40 units below
		// its own starting Y.
		InGameAlertView[] otherAlerts = FindObjectsOfType(typeof(InGameAlertView)) as InGameAlertView[];
		foreach(InGameAlertView otherAlert in otherAlerts) {
			if(otherAlert.transform.position.y < y) {
				y = otherAlert.transform.position.y;
			}
		}
		p.y = y-40;
		transform.position = p;
		
		panel.BringIn();
		EZTransition transition = panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		if(transition!=null) {
			float longest = -1;
			foreach(AnimParams anim in transition.animParams) {
				if(anim.duration > longest) {
					longest = anim.duration;
				}
			}
			if(longest!=-1) {
				// For example, a duration of 2 with a longest animation of 0.5 gives 0.75, so the
				// dismiss starts at 1.5 seconds and ends as the object is destroyed.
				dismissT = (1f - (longest/duration));
			}
		}
	}
	void Update() {
		// T measures elapsed time as a fraction of duration.
		T += Time.deltaTime / duration;
		if(T >= dismissT && !dismissed) {
			dismissed = true;
			panel.Dismiss();
		}
	}

	public static void Display(string resourcePath, float destroyTime = 2) {

		GameObject g = Instantiate(Resources.Load("GUI/InGameAlertPanelNormal") as GameObject) as GameObject;
		InGameAlertView v = g.GetComponent<InGameAlertView>();

		Texture tex = Resources.Load("GUI/InGameAlerts/" + resourcePath + (Language.CurrentLanguage() == LanguageCode.JA? "JA" : "EN"), typeof(Texture)) as Texture;
		Material mat = new Material(v.material);
		mat.mainTexture = tex;
		v.sprite.renderer.material = mat;


		Vector2 size = new Vector2(tex.width,tex.height);
		v.sprite.Setup(size.x, size.y, new Vector2(0, size.y), size);
		v.duration = destroyTime;
		
		Destroy(g, destroyTime);
	}
}
