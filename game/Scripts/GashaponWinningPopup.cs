using UnityEngine;
using System.Collections;

/// <summary>
/// Result dialog of a single raffle draw: the prize's name, description and thumbnail, and an Ok
/// button. The callback gets the tapped button's index.
/// </summary>
public class GashaponWinningPopup : RunForMoneyDialogBox
{
	public GameObject consumableThumbnailContainer;
	public ClothesThumbnailDisplay clothesThumbnail;

	private GameObject consumableThumbnailInstance;

	public IEnumerator DoDialog(float timeout, ItemData item, System.Action<int> f)
	{
		ShowThumbnail(item);

		yield return StartCoroutine(DoDialog(timeout,
			item == null ? string.Empty : item.localizedItemName,
			item == null ? string.Empty : item.localizedItemDescription,
			new string[] { Language.Get("Ok", "CommonStrings") },
			f));

		// The thumbnails made for this prize go, so the next draw starts with empty containers.
		if (consumableThumbnailInstance)
		{
			Destroy(consumableThumbnailInstance);
			consumableThumbnailInstance = null;
		}
		if (clothesThumbnail != null)
		{
			clothesThumbnail.transform.DetachAndDestroyChildren();
		}
	}

	private void ShowThumbnail(ItemData item)
	{
		if (item == null)
		{
			return;
		}
		if (item.isConsumable)
		{
			if (consumableThumbnailContainer == null)
			{
				return;
			}
			Object prefab = Resources.Load("ItemThumbnail/" + item.iKey);
			if (prefab != null)
			{
				consumableThumbnailInstance = Instantiate(prefab) as GameObject;
				if (consumableThumbnailInstance)
				{
					consumableThumbnailInstance.transform.parent = consumableThumbnailContainer.transform;
					consumableThumbnailInstance.transform.localPosition = Vector3.zero;
				}
			}
		}
		else if (clothesThumbnail != null)
		{
			clothesThumbnail.ShowThumbnail(item);
		}
	}
}
