using UnityEngine;
using System.Collections;

/// <summary>
/// Thumbnail whose picture is downloaded (shop entries without a thumbnail prefab). Until the
/// picture is there the loading indicator shows; on failure the thumbnail stays hidden.
/// </summary>
public class DownloadableThumbnail : MonoBehaviour
{
	/// <summary>
	/// Sprite that shows the picture; its material is copied and given the downloaded texture.
	/// </summary>
	public SimpleSprite thumbnailSprite;
	public GameObject loadingIndicator;

	public IEnumerator DisplayImageFromURL(string url, Vector2 size)
	{
		if (loadingIndicator != null)
		{
			loadingIndicator.SetActive(true);
		}
		if (thumbnailSprite != null)
		{
			thumbnailSprite.gameObject.SetActive(false);
		}

		using (WWW www = new WWW(url))
		{
			while (!www.isDone)
			{
				yield return null;
			}

			if (loadingIndicator != null)
			{
				loadingIndicator.SetActive(false);
			}

			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogError("DownloadableThumbnail: " + url + ": " + www.error);
				yield break;
			}

			if (thumbnailSprite != null)
			{
				Material newMat = new Material(thumbnailSprite.renderer.sharedMaterial);
				newMat.mainTexture = www.textureNonReadable;
				thumbnailSprite.renderer.material = newMat;
				thumbnailSprite.SetSize(size.x, size.y);
				thumbnailSprite.gameObject.SetActive(true);
			}
		}
	}
}
