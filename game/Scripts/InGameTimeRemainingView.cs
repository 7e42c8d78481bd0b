/*
 * Shows a localized time-remaining banner that slides linearly across the screen from right to
 * left. New banners stack below any banners already on screen. Display creates the instance and
 * schedules its destruction. Start works out the banner's row and its start and end points. Update
 * moves the banner each frame and starts the panel's dismiss transition in time for it to finish
 * by the end.
 */
using UnityEngine;

public class InGameTimeRemainingView : MonoBehaviour {
	
	#region public variables
	public SimpleSprite sprite;
	public Material material;
	
	public UIPanel panel;
	#endregion
	
	#region private variables
	[HideInInspector]
	public float spriteWidth;
	[HideInInspector]
	public float spriteHeight;
	[HideInInspector]
	public float duration;
	
	private float T;
	private bool dismissed;
	private Vector3 firstPos;
	private Vector3 secondPos;
	
	private float dismissT = 0.5f;
	#endregion
	
	void Start() {
		// 999 is a marker meaning no other banner was found.
		float yPos = 999f;
				
		InGameTimeRemainingView[] alerts = FindObjectsOfType(typeof(InGameTimeRemainingView)) as InGameTimeRemainingView[];
		foreach(InGameTimeRemainingView a in alerts) {
			// Each banner is compared with the bottom edge recorded so far. For example, a banner
			// at y 2 with height 1 sets yPos to 1.5. A second banner at y 1.8 is then skipped,
			// because 1.8 is not below 1.5.
			if(a != this && a.transform.position.y < yPos) {
				yPos = a.transform.position.y-a.spriteHeight/2;
			}
		}
		
		panel.BringIn();
		
		firstPos = UIManager.instance.rayCamera.ViewportToWorldPoint(new Vector3(1.0f, 0.66f, 0f));
		firstPos.x += spriteWidth/2;
		// On the default row, this choice makes firstPos.y come out unchanged from the viewport
		// point.
		if(yPos == 999f) {
			yPos = firstPos.y + spriteHeight/2;
		}
		// The new banner is centred half its height under the lowest banner found, or on the default row.
		firstPos.y = yPos-spriteHeight/2;
		firstPos.z = transform.position.z;
		
		secondPos = UIManager.instance.rayCamera.ViewportToWorldPoint(new Vector3(0, 0.66f, 0f));
		secondPos.x -= spriteWidth/2;
		secondPos.y = yPos-spriteHeight/2;
		secondPos.z = transform.position.z;
		
		transform.position = firstPos;
		
		EZTransition trans = panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		
		// The longest dismiss animation sets how early the dismissal starts. With duration 3.5 and
		// a longest animation of 0.5, dismissT is 1 − 0.5/3.5 ≈ 0.857, so Dismiss begins at 3.0 s.
		if(trans != null) {//get biggest duration
			float nonZStartT = 0;
			foreach(AnimParams ap in trans.animParams) {
				nonZStartT = ap.duration > nonZStartT ? ap.duration : nonZStartT;
			}
			if(nonZStartT != -1) {
				dismissT = (1f - nonZStartT/duration);
			}
		}
	}
	
	void Update() {
		// T is the elapsed fraction of duration. The slide takes the whole lifetime, and Lerp
		// clamps any T above 1 to secondPos.
		T += Time.deltaTime/duration;
		transform.position = Vector3.Lerp(firstPos, secondPos, T);
		
		if(T >= dismissT && !dismissed) {
			dismissed = true;
			panel.Dismiss();
		}
	}
	
	/// <summary>
	/// Textures are loaded from GUI/InGameAlerts with a JA or EN suffix; if either load fails,
	/// nothing is displayed.
	/// </summary>
	public static void Display(string resourcePath, float destroyTime = 3.5f) {
		string localizedResources = "GUI/InGameAlerts/" + resourcePath;
		localizedResources += Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN";
		#region load textures from resources
		GameObject go = Resources.Load("GUI/InGameAlertPanelTimeRemaining", typeof(GameObject)) as GameObject;
		if(go != null) {
            Texture tempTexture = Resources.Load(localizedResources, typeof(Texture)) as Texture;
			if(tempTexture != null) {			
				GameObject inst = Instantiate(go) as GameObject;
				InGameTimeRemainingView instScr = inst.GetComponent<InGameTimeRemainingView>();
				
				Material tMaterial = new Material(instScr.material);
				tMaterial.mainTexture = tempTexture;
				instScr.sprite.renderer.material = tMaterial;
				instScr.spriteWidth = tempTexture.width;
				instScr.spriteHeight = tempTexture.height;
				Vector2 spriteDimensions = new Vector2(tempTexture.width, tempTexture.height);
				instScr.sprite.Setup(spriteDimensions.x, spriteDimensions.y, new Vector2(0, spriteDimensions.y), spriteDimensions);
				instScr.duration = destroyTime;
				
				Destroy(inst, destroyTime);
			}
		}
		#endregion
	}
}
