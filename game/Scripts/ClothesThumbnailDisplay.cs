/*
 * Shows a clothing item as a 3D thumbnail under this transform. A show request picks a base scale
 * from the item type and size mode, clears old children and asks ItemDatabase to load the item's
 * mesh. The load callback then instantiates the mesh and centres it by its skinned bounds, placing
 * Face and Hair items on a figure head. It freezes the animation on the first frame and applies
 * the base scale. loadingMeshiKey marks the request in flight so stale or repeated loads are
 * ignored, and a RescaleThumbnail call made before loading ends is stored and replayed once the
 * model appears.
 */
using UnityEngine;

public class ClothesThumbnailDisplay : MonoBehaviour {
	/// <summary>
	/// Key of the item whose mesh is loading; it is cleared when that item's callback runs and is
	/// empty when nothing is pending.
	/// </summary>
	string loadingMeshiKey = string.Empty;
	public GameObject loadingOverlay;
	
	bool thumbnailShown = false;
	
	/// <summary>
	/// Union of the shown item's skinned-mesh local bounds, grown by the figure head's bounds for
	/// Face and Hair; RescaleThumbnail divides the target sizes by it.
	/// </summary>
	Bounds mainObjectBounds;
	
	Vector3 defaultScale;
	
	ItemData itemData;
	
	float targetMaxSizeH = 0;
	float targetMaxSizeV = 0;
	
	bool autoRescale = false;
	
	/// <summary>
	/// Set by OnDestroy so that a load callback arriving after destruction does nothing.
	/// </summary>
	bool destroyed = false;
	
	void OnDestroy () {
		destroyed = true;
	}
	
	/// <summary>
	/// Mode 1 doubles the mode 0 scales and mode 2 is 0.6 of them (Hair 150, 300, 90); any other
	/// mode gives 1. Item types other than the five listed keep whatever defaultScale held before.
	/// </summary>
	void GetDefaultScale(ItemType itemType, int mode)
	{
		if (mode == 0) {
			//smaller
			if (itemType == ItemType.Hair) defaultScale = new Vector3 (150, 150, 150);
			if (itemType == ItemType.Face) defaultScale = new Vector3 (150, 150, 150);
			if (itemType == ItemType.Tops) defaultScale = new Vector3 (200, 200, 200);
			if (itemType == ItemType.Bottoms) defaultScale = new Vector3 (250, 250, 250);
			if (itemType == ItemType.Shoes) defaultScale = new Vector3 (300, 300, 300);
		} else if (mode == 1) {
			//large
			if (itemType == ItemType.Hair) defaultScale = new Vector3 (300, 300, 300);
			if (itemType == ItemType.Face) defaultScale = new Vector3 (300, 300, 300);
			if (itemType == ItemType.Tops) defaultScale = new Vector3 (400, 400, 400);
			if (itemType == ItemType.Bottoms) defaultScale = new Vector3 (500, 500, 500);
			if (itemType == ItemType.Shoes) defaultScale = new Vector3 (600, 600, 600);
		} else if (mode == 2) {
			//extra small
			if (itemType == ItemType.Hair) defaultScale = new Vector3 (90, 90, 90);
			if (itemType == ItemType.Face) defaultScale = new Vector3 (90, 90, 90);
			if (itemType == ItemType.Tops) defaultScale = new Vector3 (120, 120, 120);
			if (itemType == ItemType.Bottoms) defaultScale = new Vector3 (150, 150, 150);
			if (itemType == ItemType.Shoes) defaultScale = new Vector3 (180, 180, 180);
		} else {
			defaultScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// Picks one uniform scale, never above defaultScale.y, that fits the model's height into
	/// maxSizeV and, for non-Tops items wider than tall, its width into maxSizeH. Example: maxSizeV
	/// 100, bounds 0.8 wide by 0.5 high, Bottoms in mode 0 (base 250): height gives 200, the width
	/// limit 125 gives 156.25, so the scale is 156.25.
	/// </summary>
	public void RescaleThumbnail(float maxSizeV, float maxSizeH = -1)
	{
		// With no model shown there are no bounds to measure, so the request is kept and replayed
		// by the load callback.
		if (thumbnailShown == false) {
			autoRescale = true;
			targetMaxSizeH = maxSizeH;
			targetMaxSizeV = maxSizeV;
			return;
		}
		
		if (maxSizeH == -1) {
			maxSizeH = maxSizeV * 1.25f;	//wild ratio guess
		}
		
		float predSizeV = maxSizeV / mainObjectBounds.size.y;
		
		// A zero height with a nonzero target divides to infinity, so the base scale is used
		// instead.
		if (float.IsInfinity(predSizeV)) {
			predSizeV = defaultScale.y;
		}
		
		float minScale = Mathf.Min (defaultScale.y, predSizeV);
		
		if (itemData != null && itemData.type != ItemType.Tops) {
			if (mainObjectBounds.size.x > mainObjectBounds.size.y) {
				//horiz thing
				float predSizeH = maxSizeH / mainObjectBounds.size.x;
				
				if (float.IsInfinity(predSizeH)) {
					predSizeH = defaultScale.x;
				}
				
				minScale = Mathf.Min (predSizeH, minScale);
			}
		}

		transform.localScale = new Vector3(minScale, minScale, minScale);
	}


	public void ShowThumbnail(string iKey, ItemType itemType, int mode = 0)
	{
		DoShowThumbnail(ItemDatabase.Instance.GetItem(iKey), mode);
	}

	public void ShowThumbnail(ItemData item, int mode = 0)
	{
		DoShowThumbnail(item, mode);
	}
	
	void DoShowThumbnail(ItemData item, int mode = 0)
	{
		// A repeated request for the item that is already loading is ignored.
		if (item == null || item.iKey == loadingMeshiKey) return;
		
		loadingMeshiKey = item.iKey;
		
		thumbnailShown = false;
		
		GetDefaultScale(item.type, mode);
		
		transform.DetachAndDestroyChildren();
		
		if (loadingOverlay != null && string.IsNullOrEmpty(item.assetLocation) == false) {
			loadingOverlay.gameObject.SetActive (true);
			SpriteText txt = loadingOverlay.GetComponent<SpriteText>();
			if (txt != null) {
				txt.Text = Language.Get("LoadingThumbnail", "ChangeClothesUI");
			}
		}
		
		ItemDatabase.Instance.Load(20f, item.meshName, delegate(GameObject prefabObject, bool errorOrTimeout){
			
			//check if the display itself has been destroyed before loading is complete

			if (destroyed) return;
			
			// A newer request has changed loadingMeshiKey, so this result is stale and is dropped.
			if (loadingMeshiKey != item.iKey) return;
			
			loadingMeshiKey = string.Empty;
			
			itemData = item;
			
			// Set on failure too, so later RescaleThumbnail calls run at once instead of being
			// queued.
			thumbnailShown = true;
			
			// On failure the overlay stays up with a failure message if it has a SpriteText,
			// otherwise it is hidden.
			if (errorOrTimeout || prefabObject == null) {
				if (loadingOverlay != null) {
					SpriteText txt = loadingOverlay.GetComponent<SpriteText>();
					if (txt != null) {
						loadingOverlay.gameObject.SetActive(true);
						txt.Text = Language.Get("LoadingThumbnailFailed", "ChangeClothesUI");
					} else {
						loadingOverlay.gameObject.SetActive (false);
					}
				}
			} else {
				if (loadingOverlay != null) {
					loadingOverlay.gameObject.SetActive(false);
				}
				
				OnPrefabLoaded(prefabObject, item);
				
				// Replays a rescale requested during loading; it must run after OnPrefabLoaded,
				// which resets the scale to defaultScale.
				if (autoRescale) {
					autoRescale = false;
					RescaleThumbnail(targetMaxSizeV, targetMaxSizeH);
				}
			}
		});
	}
	
	/// <summary>
	/// Offsets the model so that the average root-bone position plus the bounds centre lands on
	/// this transform's origin in y and z, with x left at 0. With no skinned renderers the offset
	/// is zero and mainObjectBounds keeps its previous value.
	/// </summary>
	void OnPrefabLoaded (GameObject prefabObject, ItemData item)
	{
		GameObject actualObj = Instantiate(prefabObject, Vector3.zero, Quaternion.identity) as GameObject;
		
		ItemDatabase.Instance.RestoreAnimationComponent(actualObj);
		
		SkinnedMeshRenderer[] renderArray = actualObj.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		
		Vector3 avgRootPos = Vector3.zero;
		Bounds avgBounds = new Bounds(Vector3.zero, Vector3.zero);
		if (renderArray.Length > 0) {
			// Here false means the first renderer has not been seen yet; that renderer seeds the
			// position sum and the bounds.
			bool first = false;
			foreach (SkinnedMeshRenderer rend in renderArray) {
				if (!first) {
					first = true;
					avgRootPos = rend.rootBone.position;
					avgBounds = rend.localBounds;
				} else {
					avgRootPos += rend.rootBone.position;
					avgBounds.Encapsulate(rend.localBounds);
				}
			}
			avgRootPos /= (float)renderArray.Length;
			
			mainObjectBounds = avgBounds;
		}
		
		
		
		actualObj.transform.parent = transform;
		if (item.type == ItemType.Face || item.type == ItemType.Hair) {
			actualObj.transform.localPosition = InstantiateFigureHead();
		} else {
			actualObj.transform.localPosition = new Vector3(0, -(avgRootPos.y + avgBounds.center.y), -(avgRootPos.z + avgBounds.center.z));
		}
		actualObj.transform.localRotation = Quaternion.identity;
		actualObj.transform.localScale = Vector3.one;
		
		foreach (SkinnedMeshRenderer rend in renderArray) {
			rend.gameObject.layer = 14;	//force CharacterPreview layer
		}
		
		// Plays the default clip, sets it to time 0 and samples it so the model takes the clip's
		// first pose, then stops, leaving a still pose.
		if (actualObj.animation != null) {
			if (actualObj.animation.clip != null) {
				string aniName = actualObj.animation.clip.name;
				AnimationState ani = actualObj.animation[aniName];
				actualObj.animation.cullingType = AnimationCullingType.AlwaysAnimate;
				actualObj.animation.Play(aniName);
				ani.normalizedTime = 0f;
				actualObj.animation.Sample();
			}
			actualObj.animation.playAutomatically = false;
			actualObj.animation.Stop();
		}
		// This overwrites any earlier rescale, which is why a queued RescaleThumbnail has to run
		// after this.
		transform.localScale = defaultScale;
		
	}
	
	/// <summary>
	/// Adds a figure head under this transform, grows mainObjectBounds by its bounds and returns
	/// its centring offset, which the Face or Hair item reuses so it lines up with the head.
	/// Returns zero when ItemDatabase has no figure head.
	/// </summary>
	Vector3 InstantiateFigureHead()
	{
		GameObject figHead = ItemDatabase.Instance.figureHead;
		if (figHead != null) {
			GameObject actualObj = Instantiate(figHead) as GameObject;
			
			SkinnedMeshRenderer renderArray = actualObj.GetComponentInChildren<SkinnedMeshRenderer>();
			
			Vector3 avgRootPos = Vector3.zero;
			Bounds avgBounds = new Bounds(Vector3.zero, Vector3.zero);
			if (renderArray) {

				avgRootPos = renderArray.rootBone.position;
				avgBounds = renderArray.localBounds;
			
				mainObjectBounds.Encapsulate(avgBounds);
			}
			
			actualObj.transform.parent = transform;
			actualObj.transform.localPosition = new Vector3(0, -(avgRootPos.y + avgBounds.center.y), -(avgRootPos.z + avgBounds.center.z));
			actualObj.transform.localRotation = Quaternion.identity;
			actualObj.transform.localScale = Vector3.one;
			
			foreach (SkinnedMeshRenderer rend in actualObj.GetComponentsInChildren<SkinnedMeshRenderer>()) {
				rend.gameObject.layer = 14;	//force CharacterPreview layer
			}
			
			if (actualObj.animation != null) {
				actualObj.animation.playAutomatically = false;
				actualObj.animation.Stop();
			}
			
			return actualObj.transform.localPosition;
		} 
		return Vector3.zero;
	}
}
