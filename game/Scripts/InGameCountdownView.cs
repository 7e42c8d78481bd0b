using UnityEngine;

public class InGameCountdownView : MonoBehaviour {
	public PackedSprite numbers0to9Sprites;
	public SimpleSprite resourceLoadedSprite;
	public Material resourceLoadedSpriteMaterial;

	public EZGUIColorScroller[] colorScrollers;

	void Start() {
		Vector3 start = transform.position;
		Vector3 r = Vector3.zero;
		r.x = Random.Range(0.1f, 1);
		r.y = Random.Range(0.1f, 1);
		if(Random.value < 0.5f) {
			r.x *= -1;
		}
		if(Random.value < 0.5f) {
			r.y *= -1;
		}
		Ray ray = new Ray(start, r);
		// The view drifts 100 units along a random diagonal whose components are each 0.1 to 1 in
		// size with a random sign, so it never moves purely along one axis.
		Vector3 end = ray.GetPoint(100); 
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", end, 
			"time", 2,
			"easetype",iTween.EaseType.linear,
			"onCompleteTarget", gameObject,
			"onComplete", "OnFinishedMovement"));
		
		iTween.ScaleTo(gameObject, iTween.Hash(
			"scale", Vector3.one * 1.6f, 
			"time", 2.3f,
			"easetype",iTween.EaseType.easeOutExpo));

		foreach(EZGUIColorScroller scroller in colorScrollers) {
			if(!scroller.gameObject.activeSelf) {continue;}
			scroller.duration = 2;
			scroller.Play();
		}
	}
	public void OnFinishedMovement() {
		// Waits an extra second after the move ends before removing the view.
		Invoke("Destroy", 1.0f);//so player can see
	}
	public void Destroy() {
		Destroy(gameObject);
	}

	/// <summary>
	/// Displays the countdown image. The image id can either be an id (e.g., "1","2","3","Start", etc) to a valid Packed Sprite Action;
	/// or it could be a filename found in the CountDown resources folder.
	/// Should the ID not exist, an attempt to display grab an image from the resources folder is made.
	/// If unsuccessful still, the funciton simply returns false. 
	/// </summary>
	/// <returns><c>true</c>, if countdown image was displayed, <c>false</c> otherwise.</returns>
	/// <param name="imageID">Image I.</param>
	public static bool DisplayCountdownImage(string imageID) {
		GameObject g = Instantiate(Resources.Load("GUI/InGameCountdownView") as GameObject) as GameObject;
		InGameCountdownView v = g.GetComponent<InGameCountdownView>();

		if (v.numbers0to9Sprites.GetAnim(imageID) != null) {
			//Num/id is valid when trying to get anim
			v.numbers0to9Sprites.gameObject.SetActive(true);
			v.numbers0to9Sprites.PlayAnim(imageID);
			return true;
		} else {
			//Didn't have that attribute in packed sprite, trying to find image from resources

			Texture tex = Resources.Load("GUI/InGameAlerts/" + imageID + (Language.CurrentLanguage() == LanguageCode.JA? "JA" : "EN"), typeof(Texture)) as Texture;
			if(tex==null) {
				// The spawned view is removed when neither an animation nor a texture matches the
				// id.
				v.Destroy();
				return false;
			}
			v.resourceLoadedSprite.gameObject.SetActive(true);
			Material mat = new Material(v.resourceLoadedSpriteMaterial);
			mat.mainTexture = tex;
			v.resourceLoadedSprite.renderer.material = mat;
			
			
			Vector2 size = new Vector2(tex.width,tex.height);
			v.resourceLoadedSprite.Setup(size.x, size.y, new Vector2(0, size.y), size);
			return true;
		}
	}
}
