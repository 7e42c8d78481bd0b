/*
 * Shows an integer as a row of digit images created under this object's RectTransform, with a
 * comma image after every three digits and an optional unit image. It can also count up to a value
 * over time. SetNumbers destroys the previous images and builds the digit sequence; SetNumber,
 * SetComma and SetUnit then place each image, sharing the running x position posx. That position
 * moves right when left is set and leftward otherwise. StartDramAnimation arms Update, which shows
 * the floored counter each frame until it reaches the target.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class CasinoNumbersPanel : MonoBehaviour {
	
	/// <summary>
	/// Indexed by digit value, so element d is the prefab for digit d; each needs an Image with a
	/// sprite.
	/// </summary>
	public GameObject[] nums = new GameObject[10];
	public Vector3 numScale;
	public float margin;
	public bool center;
	public bool left;
	/// <summary>
	/// avXSize is the average sprite width plus margin over nums, scaled by 100; avYSize is the
	/// average height. Both stay 0 until setAVsize runs.
	/// </summary>
	private float avXSize;
	private float avYSize;
	public GameObject comma;
	public GameObject unit;
	private float posx;

	private bool isDrumAnimationStart = false;

	private float drumAnimation = 0;
	private int drumAnimationFixNum = 0;
	private int dramCount = 0;
	private float drumAnimationSpeed = 10;

	private List<GameObject> images = new List<GameObject>();
	// Use this for initialization
	void Start () {
		if(center == true) {
			setAVsize();
		}
	}

	void setAVsize()
	{
		float xs = 0;
		float ys = 0;
		foreach(GameObject go in nums) {
			Image im = go.GetComponent<Image>();
			float xsize = im.sprite.bounds.size.x * 100f;
			float ysize = im.sprite.bounds.size.y * 100f;
			xs += xsize;
			xs += margin;
			ys += ysize;
		}
		
		// Example: ten digits 40 wide with margin 4 give avXSize (10*44)/10 = 44.
		avXSize = xs / nums.Length;
		avYSize = ys / nums.Length;
	}
	
	// Update is called once per frame
	void Update () {

		if (isDrumAnimationStart) {

			drumAnimation += Time.deltaTime * drumAnimationSpeed;

			int fixNum = Mathf.FloorToInt(drumAnimation);

			// dramCount is 0 here, so this only skips frames before the counter reaches 1.
			if (dramCount == fixNum) {
				return;
			}

			// Once the counter reaches or passes the target, the exact target is shown and the
			// animation stops, so overshoot never displays.
			if (drumAnimationFixNum <= fixNum) {
				SetNumbers (drumAnimationFixNum);
				drumAnimation = 0;
				isDrumAnimationStart = false;
				return;
			}else {
				SetNumbers (fixNum);
			}
		}
	}

	public void StartDramAnimation(int num, float frame) {
		// Zero is drawn immediately with no animation.
		if (num == 0) {
			SetNumbers (num);
			return;
		}
		
		drumAnimationFixNum = num;

		// Speed is counts per second, so the count reaches num after frame/60 seconds: num 500
		// with frame 120 gives 250 per second over 2 seconds.
		drumAnimationSpeed = num * (60.0f / frame);
		
		drumAnimation = 0;
		isDrumAnimationStart = true;
	}

	public void SetNumbers(int num) {
		foreach(GameObject go in images) {
			Destroy(go);
		}

		images.Clear();
		posx = 0;
		if(center == true) {
			// keta counts decimal digits; num 0 gives 0, so no offset is applied.
			int keta = 0;
			int m = num;
			while(m !=0) {
				m /= 10;
				keta ++;
			}
			if(avXSize == 0) {
				setAVsize();
			}
			// The start sits half the digit row's width to the right: 3 digits with avXSize 44
			// give posx 44. Commas and the unit are not counted.
			if(keta  > 1) {
				float size =avXSize * (keta - 1);
				posx = size / 2;
			}
		}
		List<int> numElements = new List<int>();


		// Least significant digit first, with -1 marking a comma after every three: 1234567 gives
		// 7,6,5,-1,4,3,2,-1,1. Zero yields the one digit 0; a negative num would index nums out of
		// range.
		int count = 0;
		do {
			if(count > 0 && count % 3 == 0) {
				numElements.Add(-1);
			}
			int minimu = num % 10;
			numElements.Add(minimu);
			num /= 10;
			count++;
		} while (num != 0);

		// With left set, digits run most significant first while moving right, and the unit goes
		// last. Otherwise the unit is placed first and digits go least significant first while
		// moving left. Either way the unit ends up on the right.
		if(left == true) {
			numElements.Reverse();
		}else {
			SetUnit();
		}

		for(int i = 0; i < numElements.Count; i++) {
			if(numElements[i] == -1) {
				SetComma();
			}else {
				SetNumber(numElements[i]);
			}
		}

		if(left == true) {
			SetUnit();
		}
	}
	
	/// <summary>
	/// The first image is centred at posx. Each later one first moves posx by half its width plus
	/// margin, then another half width after placement, leaving margin between neighbours.
	/// </summary>
	private void SetNumber(int num) {
		GameObject instantiatedObj = (GameObject)Instantiate( nums[num]);
		images.Add(instantiatedObj);
		RectTransform rt = instantiatedObj.GetComponent<RectTransform>();
		Image im = instantiatedObj.GetComponent<Image>();
		// The object is already in images, so the next SetNumbers still destroys it.
		if(rt == null || im == null) {
			return;
		} 
		rt.SetParent(gameObject.GetComponent<RectTransform>());

		float xsize = im.sprite.bounds.size.x * 100f;

		if(images.Count > 1) {
			if(left == true) {
				posx += xsize / 2 + margin;			
			}else {
				posx -= xsize / 2 + margin;
			}
		}

		rt.localPosition = new Vector3(posx, 0, 0);
		rt.sizeDelta = new Vector2(xsize, im.sprite.bounds.size.y * 100f);
		rt.localScale = numScale;
		im.enabled = true;
		if (left == true) {
			posx += xsize / 2;
		}else {
			posx -= xsize / 2;

		}
	}
	
	private void SetComma() {
		if (comma == null) {
			return;
		}
		GameObject instantiatedObj = (GameObject)Instantiate(comma);
		images.Add(instantiatedObj);
		RectTransform rt = instantiatedObj.GetComponent<RectTransform>();
		Image im = instantiatedObj.GetComponent<Image>();
		if(rt == null || im == null) {
			return;
		} 
		rt.SetParent(gameObject.GetComponent<RectTransform>());

		float xsize = im.sprite.bounds.size.x * 100f;
		float ysize = im.sprite.bounds.size.y * 100f;
		if(images.Count > 1) {
			
			if(left == true) {
				posx += xsize / 2 + margin;			
			}else {
				posx -= xsize / 2 + margin;
			}
		}
		
		rt.sizeDelta = new Vector2(xsize, ysize);
		// The comma sits below centre by avYSize plus half its own height, raised by margin;
		// avYSize is 0 unless center triggered setAVsize.
		rt.localPosition = new Vector3(posx, -(avYSize + ysize/2) + margin, 0);
		rt.localScale = numScale;
		im.enabled = true;

		if (left == true) {
			posx += xsize / 2;
		}else {
			posx -= xsize / 2;

		}
	}
	private void SetUnit() {
		if (unit == null) {
			return;
		}
		GameObject instantiatedObj = (GameObject)Instantiate(unit);
		images.Add(instantiatedObj);
		RectTransform rt = instantiatedObj.GetComponent<RectTransform>();
		Image im = instantiatedObj.GetComponent<Image>();
		if(rt == null || im == null) {
			return;
		} 
		rt.SetParent(gameObject.GetComponent<RectTransform>());

		float xsize = im.sprite.bounds.size.x * 100f;

		
		if(images.Count > 1) {

			if(left == true) {
				posx += xsize / 2 + margin;			
			}else {
				posx -= xsize / 2 + margin;
			}
		}
		
		rt.localPosition = new Vector3(posx, 0, 0);
		rt.sizeDelta = new Vector2(xsize, im.sprite.bounds.size.y * 100f);
		rt.localScale = numScale;
		im.enabled = true;

		if (left == true) {
			posx += xsize / 2;
		}else {
			posx -= xsize / 2;
			
		}
	}
}
