/*
 * Shows a localized image banner at the top of the screen, with optional text labels laid over it.
 * Display loads the panel prefab and a language-suffixed texture, and hides any active banner
 * built from the same resource path. It then sets up a fresh instance and schedules its
 * destruction after destroyTime. Start moves the instance from off-screen right to the screen
 * centre, holds it there, and moves it off-screen left. When that final move ends, OnMoveComplete
 * dismisses the panel.
 */
using UnityEngine;

public class InGameFormattedAlertView : MonoBehaviour {
	
	#region public variables
	public SimpleSprite sprite;
	public SpriteText[] spriteTexts;
	public Material material;
	
	public UIPanel panel;
	public StringVector3Array[] spriteTextPositions;
	
	
	
	[System.Serializable]
	public struct StringVector3Array {
		public string key;
		public Vector3[] pos;
	}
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
	private Vector3 midPos;
	private Vector3 secondPos;
	
	private GameObject _gobj;
	private string _resource;
	
	private float dismissT = 0.5f;
	
	#endregion
	
	
	// - Slides in, then pauses in the middle, then slides out
	void Start() {
		panel.BringIn();

		// Viewport x 1 is the right edge at two-thirds height; adding half the sprite width puts
		// the whole banner just past that edge.
		firstPos = UIManager.instance.rayCamera.ViewportToWorldPoint(new Vector3(1.0f, 0.66f, 0f));
		firstPos.x += spriteWidth/2;
		firstPos.z = transform.position.z;
		
		// The mirror of firstPos, so the banner ends fully past the left edge.
		secondPos = UIManager.instance.rayCamera.ViewportToWorldPoint(new Vector3(0, 0.66f, 0f));
		secondPos.x -= spriteWidth/2;
		secondPos.z = transform.position.z;
		
		midPos = Vector3.zero;
		midPos.x = (firstPos.x+secondPos.x)/2;
		midPos.y = firstPos.y;
		midPos.z = transform.position.z;
		
		transform.position = firstPos;
		EZTransition trans = panel.GetTransition(UIPanelManager.SHOW_MODE.DismissForward);
		
		if(trans != null) {//get biggest duration
			float nonZStartT = 0;
			foreach(AnimParams ap in trans.animParams) {
				nonZStartT = ap.duration > nonZStartT ? ap.duration : nonZStartT;
			}
			if(nonZStartT != -1) {
				dismissT = (1f - nonZStartT/duration);
			}
		}
		
		transform.position = firstPos;
		// The duration is split into thirds: with the default 6 seconds, the banner slides in over
		// 0–2 s, holds at midPos for 2–4 s and slides out over 4–6 s.
		iTween.MoveTo(gameObject, iTween.Hash("position", midPos, "time", duration/3.0f, "islocal", false, "easetype", iTween.EaseType.easeOutExpo));
		// The delay of two thirds makes this second tween start only after the hold, and its
		// completion callback triggers the dismissal.
		iTween.MoveTo(gameObject, iTween.Hash("position", secondPos, "delay", duration/3.0f*2, "time", duration/3.0f, "islocal", false, "easetype", iTween.EaseType.easeInExpo, "oncompletetarget", gameObject, "oncomplete", "OnMoveComplete"));
	}
	void OnMoveComplete () {
		dismissed = true;
		panel.Dismiss();
	}
	/// <summary>
	/// With null positions, every label is hidden. If the label count differs from the position
	/// count, an error is logged and the labels are left as they were. Otherwise labels are placed
	/// up to the number of SpriteTexts; for example, 2 positions and 4 SpriteTexts show slots 0–1
	/// and hide slots 2–3.
	/// </summary>
	private void SetupLabels(StringVector3Array? positions, string[] labels) {
		if(positions==null) {
			for(int i = 0; i < spriteTexts.Length; i++) {
				spriteTexts[i].gameObject.SetActive(false);
			}
			return;
		}
		else if(labels==null || labels.Length!=positions.Value.pos.Length) {
			Debug.LogError("Error in InGameFormattedAlertview: # of labels does not match # of given formatted label positions");
			return;
		}

		int enabledTexts = 0;
		for(int i = 0; i < positions.Value.pos.Length; i++) {
			if(i >= spriteTexts.Length) {
				break;	//just for safety sake
			}
			Vector3 pos = positions.Value.pos[i];
			spriteTexts[i].gameObject.SetActive(true);
			spriteTexts[i].transform.localPosition = pos;
			spriteTexts[i].Text = labels[i];
			enabledTexts++;
		}
		for(int j = enabledTexts; j < spriteTexts.Length; j++) {
			spriteTexts[j].gameObject.SetActive(false);
		}
	}
	
	public static void Display(string resourcePath, string[] newLabelValues, float destroyTime = 6) {
		#region load textures from resources
		GameObject go = Resources.Load("GUI/InGameFormattedAlertView", typeof(GameObject)) as GameObject;
		if(go != null) {
			// The texture name, and the key matched against spriteTextPositions, is the resource
			// path plus a JA or EN suffix chosen from the current language.
			string expectedResourceName = resourcePath+(Language.CurrentLanguage() == LanguageCode.JA ? "JA" : "EN");
			Texture tempTexture = Resources.Load("GUI/InGameFormattedAlerts/"+expectedResourceName, typeof(Texture)) as Texture;
			// If either the prefab or the texture fails to load, nothing is shown and no error is
			// raised.
			if(tempTexture != null) {			
				InGameFormattedAlertView[] alerts = FindObjectsOfType(typeof(InGameFormattedAlertView)) as InGameFormattedAlertView[];
				
				//hide any alerts with the same resource that we're trying to make a new one of
				foreach(InGameFormattedAlertView a in alerts) {
					// Matching banners are only deactivated here; each one's own scheduled Destroy
					// still removes it later.
					if(a._resource == resourcePath && a._gobj != null && a._gobj.activeInHierarchy) {
						a._gobj.SetActive(false);
					}
				}
				
				GameObject inst = Instantiate(go) as GameObject;
				InGameFormattedAlertView instScr = inst.GetComponent<InGameFormattedAlertView>();
				
				// The assigned material is copied, so setting this banner's texture does not
				// change the prefab's shared material.
				Material tMaterial = new Material(instScr.material);
				tMaterial.mainTexture = tempTexture;
				instScr.sprite.renderer.material = tMaterial;
				instScr.spriteWidth = tempTexture.width;
				instScr.spriteHeight = tempTexture.height;
				Vector2 spriteDimensions = new Vector2(tempTexture.width, tempTexture.height);
				instScr.sprite.Setup(spriteDimensions.x, spriteDimensions.y, new Vector2(0, spriteDimensions.y), spriteDimensions);
				instScr.duration = destroyTime;
				
				bool useCustomText = false;
				// The first entry whose key matches the language-suffixed name supplies the label
				// positions; later matches are ignored.
				foreach(StringVector3Array keyAndOffsets in instScr.spriteTextPositions) {
					if(keyAndOffsets.key == expectedResourceName) {
						useCustomText = true;
						instScr.SetupLabels(keyAndOffsets, newLabelValues);
						break;
					}
				}
				
				if(!useCustomText) {
					instScr.SetupLabels(null, null);	//just so we disable all sprite texts
				}
				
				instScr._gobj = inst;
				instScr._resource = resourcePath;
				
				// Destruction is timed to match duration, which is also when the slide-out tween
				// finishes.
				Destroy(inst, destroyTime);
			}
		}
		#endregion
	}
}
