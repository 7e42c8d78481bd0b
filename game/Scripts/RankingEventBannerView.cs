/*
 * Shows an event banner image, either decoded from Base64 data or downloaded from a URL, and swaps
 * the spinner for the banner when done. Both paths share lastImageLoaded to skip reloading the
 * same source, and on failure both hide the banner and the spinner. OnDestroy sets a flag that the
 * download checks before touching the scene. Taps are forwarded to the scene's
 * PromoCodesUIManager.
 */
using UnityEngine;
using System.Collections;
using System;

public class RankingEventBannerView : MonoBehaviour
{
	public GameObject eventBG;

	public SpriteText eventTitle;
	public SpriteText eventDate;
	public GameObject eventBanner;
	public GameObject eventBannerOnMypage;

	public GameObject loadingCircle;
	public Material eventBannerDefaultMaterial;

	[NonSerialized]
	public Roar.DomainObjects.LeaderboardData leaderboardData;

	private bool doingLoadImageCoroutine = false;
	private bool doingLoadMainBannerImageCoroutine = false;

	private string lastImageLoaded = null;
	private string lastMainImageLoaded = null;

	private bool beingDestroyed = false;

	void OnDestroy()
	{
		beingDestroyed = true;
	}

	public void CopyDisplay(RankingEventBannerView otherView)
	{
		eventTitle.Text = otherView.eventTitle.Text;
		eventDate.Text = otherView.eventDate.Text;
		eventBanner.gameObject.SetActive(otherView.eventBanner.gameObject.activeSelf);
		// Assigning the other banner's material reuses its texture rather than loading it again.
		eventBanner.renderer.material = otherView.eventBanner.renderer.material;
		loadingCircle.gameObject.SetActive(false);
	}

	public void OnButtonTapped(object sender)
	{
		PromoCodesUIManager promoCodeUiManager = FindObjectOfType(typeof(PromoCodesUIManager)) as PromoCodesUIManager;
		if (promoCodeUiManager != null)
		{
			promoCodeUiManager.OnEnterButtonTapped(this);
		}
	}

	public void DisplayBase64EncodedImage(string image, int w, int h)
	{
		// Compares the whole Base64 string. Only successful loads are recorded, so a failed image
		// is tried again on the next call.
		if (lastImageLoaded == image)
			return;

		Material newMat = null;
		try
		{
			byte[] textureBytes = System.Convert.FromBase64String(image);
			// LoadImage replaces the size with that of the decoded image, so w and h are only
			// initial values.
			Texture2D texture = new Texture2D(w, h);
			texture.LoadImage(textureBytes);
			
			newMat = new Material(eventBannerDefaultMaterial);
			newMat.mainTexture = texture;
		}
		catch
		{
			newMat = null;
		}
		
		if (newMat == null)
		{
			eventBanner.gameObject.SetActive(false);
			loadingCircle.gameObject.SetActive(false);
		}
		else
		{
			lastImageLoaded = image;
			eventBanner.renderer.material = newMat;
			loadingCircle.gameObject.SetActive(false);
			eventBanner.gameObject.SetActive(true);
		}
	}

	public IEnumerator DisplayImageFromURL(string urlToLoad)
	{
		Debug.Log("Start : DisplayImageFromURL");
		// While a download runs, further calls return at once and their URL is dropped.
		if (doingLoadImageCoroutine)
			yield break;
		
		if (lastImageLoaded == urlToLoad)
			yield break;
		
		doingLoadImageCoroutine = true;


		//if its not a proper url, assume it is a relative one and prepend it with the domain
		if (!urlToLoad.ToLower().StartsWith("http"))
			urlToLoad = DefaultRoar.roarAPIUrl + (urlToLoad.StartsWith("/") ? urlToLoad : "/" + urlToLoad);
		
		
		using (WWW www = new WWW(urlToLoad))
		{
			while (!www.isDone)
				yield return new WaitForEndOfFrame();
			
			// After destruction the coroutine stops without touching the banner objects.
			if (beingDestroyed)
				yield break;
			
			// The flag is cleared before the result is handled, so a later call can start a new
			// download even if this one failed.
			doingLoadImageCoroutine = false;
			Material newMat = null;
			if (string.IsNullOrEmpty(www.error))
			{
				try
				{
					newMat = new Material(eventBannerDefaultMaterial);
					newMat.mainTexture = www.textureNonReadable;
				}
				catch
				{
				}
			}
			else
			{
				Debug.LogError(www.error);
			}
			
			if (newMat == null)
			{
				eventBanner.gameObject.SetActive(false);
				loadingCircle.gameObject.SetActive(false);
			}
			else
			{
				lastImageLoaded = urlToLoad;
				eventBanner.renderer.material = newMat;
				loadingCircle.gameObject.SetActive(false);
				eventBanner.gameObject.SetActive(true);
			}
		}
	}


}
