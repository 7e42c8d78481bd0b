/*
 * Fills one stage card with an icon sprite, the stage number, a centered row of hunter images
 * cloned from a template, and two bonus labels that appear only for positive amounts. SetIcon with
 * 2 or 3 hides the number and the hunters, so those cards need no stage details.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SugorokuStageInfo : MonoBehaviour {
	public CasinoNumbersPanel stage;
	public GameObject hunter;

	public GameObject bonusLbl;
	public GameObject sBonusLbl;

	public CasinoNumbersPanel bonus;
	public CasinoNumbersPanel sBonus;

	float posx;

	public Sprite[] icons = new Sprite[4];

	/// <summary>
	/// Hunter clones made by SetHunter; they are destroyed on the next SetHunter call or on SetIcon
	/// with 2 or above.
	/// </summary>
	List<GameObject> images = new List<GameObject>();

	public float hunterScale = 0.7f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetIcon(int num)
	{
		Image img = GetComponent<Image>();
		img.sprite = icons[num];
		bonusLbl.SetActive(false);
		sBonusLbl.SetActive(false);
		if (num >=2) {
			stage.gameObject.SetActive(false);
			foreach (var obj in images) {
				Destroy(obj);
			}
		}
	}

	public void SetStage(int num)
	{
		stage.gameObject.SetActive(true);
		stage.center = true;
		stage.SetNumbers(num);
	}


	public void SetHunter(int num)
	{
		foreach (var obj in images) {
			Destroy(obj);
		}
		posx = 0;
		// A throwaway clone measures the row, whose width is spacing × (num - 1); starting at half
		// that width centers the row. For example, a 1-unit sprite gives a width of 100; with
		// scale 0.7 and 3 hunters the spacing is 70, so the images sit at 70, 0 and -70.
		if (num > 1) {
			//ハンター表示スペースの計算
			GameObject hunterObj = (GameObject)Instantiate (hunter);
			Image hunterImage = hunterObj.GetComponent<Image>();

			if (hunterImage == null) {
				return;
			}

			float hunterSizeX = hunterImage.sprite.bounds.size.x * 100;

			float hunterSizeAll = hunterSizeX * (num - 1) * hunterScale;
			posx = hunterSizeAll / 2;
			Destroy (hunterObj);
		}
		for (int i = 0; i < num; i++) {
			GameObject hunterObj = (GameObject)Instantiate (hunter);
			images.Add (hunterObj);
			RectTransform rt = hunterObj.GetComponent<RectTransform>();
			Image img = hunterObj.GetComponent<Image>();

			if (rt == null || img == null) {
				return;
			}

			// Clones are placed under this card's RectTransform, 90 units below its center.
			rt.SetParent (this.GetComponent<RectTransform>());
			rt.localPosition = new Vector3 (posx, -90, 0);
			float hunterSizeX = img.sprite.bounds.size.x * 100;
			rt.sizeDelta = new Vector2(hunterSizeX, img.sprite.bounds.size.y * 100);
			rt.localScale = new Vector3(hunterScale, hunterScale, hunterScale);
			img.enabled = true;

			posx -= hunterSizeX * hunterScale;
		}
	}

	public void SetBonus(int num)
	{
		if (num > 0) {
			bonusLbl.SetActive(true);
			bonus.SetNumbers(num);
		} else {
			bonusLbl.SetActive(false);
		}
	}

	public void SetSBonus(int num)
	{
		if (num > 0) {
			sBonusLbl.SetActive(true);
			sBonus.SetNumbers(num);
		} else {
			sBonusLbl.SetActive(false);
		}
	}
}
