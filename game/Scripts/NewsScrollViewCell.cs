/*
 * Shows one news entry in the scroll list. DisplayNews fills the labels, stacks the link button,
 * new marker and separator below the measured body text, then recomputes the container bounds.
 * Tapping the link opens a localized URL carrying the player's identifiers. After a short delay it
 * syncs game data, either fully or through admin commands followed by a MyPage refresh.
 */
using UnityEngine;
using System;




public class NewsScrollViewCell : NewsReciever
{
	public UIListItemContainer container;

	public float maxWidth;

	public PackedSprite newNewsImage;

	public SpriteText headerLabel;

	public SpriteText bodyLabel;

	public SpriteText dateLabel;

	public UIButton urlButton;

	/// <summary>
	/// Set only when the item has a link; otherwise the button is hidden, so OnButtonTapped expects
	/// it set.
	/// </summary>
	private string url;

	public PackedSprite separatorImage;

	public void OnButtonTapped(object sender)
	{
		AudioManager.OneShot("GUIButtonPress");

		string uid = string.Empty;
		if (!string.IsNullOrEmpty(PlayerData.instance.db_User_id))
		{
			// EscapeDataString encodes spaces as %20; they are turned into + for the query string.
			uid = Uri.EscapeDataString(PlayerData.instance.db_User_id).Replace("%20", "+");
		}
		string uname = string.Empty;
		if (!string.IsNullOrEmpty(PlayerData.instance.db_Username))
		{
			uname = Uri.EscapeDataString(PlayerData.instance.db_Username).Replace("%20", "+");
		}
		bool useMultipleParameters = false;
		// Uses & when the link already has a query, e.g. page?id=5 becomes
		// page?id=5&lang=en&userid=..., and ? otherwise. The nocache tick count makes each URL
		// unique.
		if (url.Contains("?"))
		{
			useMultipleParameters = true;
		}
		Constants.OpenURL(url + (useMultipleParameters ? "&" : "?") + "lang=en&userid=" + uname + "&dbuid=" + uid + "&nocache=" + DateTime.Now.Ticks.ToString(),
			url + (useMultipleParameters ? "&" : "?") + "lang=ja&userid=" + uname + "&dbuid=" + uid + "&nocache=" + DateTime.Now.Ticks.ToString());
		// DelayedSync runs 1.25 seconds later through Unity's Invoke on this cell.
		Invoke("DelayedSync", 1.25f);
	}

	void DelayedSync()
	{
		// A full sync runs when the game requests one after news or when there is no token.
		// Otherwise only admin commands are fetched, and MyPage, if present, recalculates stats
		// and redraws.
		if (Game.instance.fullSyncAfterNews || string.IsNullOrEmpty(PlayerData.instance.db_Token))
		{
			PlayerData.instance.equipment.ForceInventoryToSync();
			Game.instance.needSync = true;
			Game.instance.DoSync();
		}
		else
		{
			SyncManager.instance.SyncAdminCommands(delegate(bool obj)
			{
				MyPageManager mypage = FindObjectOfType<MyPageManager>();
				if (mypage != null)
				{
					PlayerData.instance.CalculateEquipStats();
					mypage.DisplayInfo();
					mypage.UpdateGiftBadge();
				}
			});
		}
	}

	public void DisplayNews(NewsItem data, bool showSeparator = true)
	{
		headerLabel.Text = data.localizedTitle;
		bodyLabel.Text = data.localizedBody;
		System.DateTime dt = data.dateTime;
		dateLabel.Text = string.Format(Language.Get("DateFormat", "CommonStrings"), dt.Year, dt.Month, dt.Day);

		// Body height comes from the label's unclipped corners; the button and separator move down
		// by it to sit below wrapped text. These shifts add to the current local positions, so
		// they assume a freshly instantiated cell.
		float bodyHeight = bodyLabel.UnclippedTopLeft.y - bodyLabel.UnclippedBottomRight.y;
		if (data.localizedUrl != null && data.localizedUrl.Length > 0)
		{
			Vector3 buttonPosition = urlButton.transform.localPosition;
			buttonPosition.y -= bodyHeight;
			buttonPosition.y -= urlButton.height;
			urlButton.transform.localPosition = buttonPosition;

			url = data.localizedUrl;
			urlButton.Text = string.IsNullOrEmpty(data.localizedButton) ? Language.Get("URLConfirmButton", "CommonStrings") : data.localizedButton;
		}
		else
		{
			urlButton.hideAtStart = true;
			urlButton.SetColor(new Color(0f, 0f, 0f, 0f));
			urlButton.gameObject.SetActive(false);
		}

		if (data.IsNew(true) == false)
		{
			newNewsImage.gameObject.SetActive(false);
		}
		else
		{
			// The date label's right edge is its x offset plus its width; the marker goes 10 units
			// past it.
			float dateLabelWidth = dateLabel.transform.localPosition.x + dateLabel.UnclippedBottomRight.x - dateLabel.UnclippedTopLeft.x;
			newNewsImage.gameObject.transform.localPosition = new Vector3(dateLabelWidth + 10f, -11.5f, -1f);
		}

		if (showSeparator == false)
		{
			separatorImage.hideAtStart = true;
			separatorImage.Hide(true);
			separatorImage.SetColor(new Color(0f, 0f, 0f, 0f));
		}
		else
		{
			Vector3 separatorPosition = separatorImage.transform.localPosition;
			separatorPosition.y -= bodyHeight;
			if (urlButton.gameObject.activeSelf)
			{
				separatorPosition.y -= urlButton.height;
			}
			separatorImage.transform.localPosition = separatorPosition;
		}

		// Children are rescanned before edges are measured, so the item size reflects the moved
		// and hidden parts.
		container.ScanChildren();
		container.FindOuterEdges();
	}
}
