/*
 * Renders the news list for one category tab at a time and tracks unread news. Start wires each
 * tab button to a NewsTabN method by name, hides the new-item markers and builds the list. Each
 * tab method switches activeCategory, stores a last-seen time for it in PlayerPrefs, then
 * rebuilds. RefreshContents recounts new items, lights the per-tab and all-tab markers, updates
 * the badge and may open the MyPage news panel. The unread count is static, so every instance
 * shares it and it outlives scene reloads.
 */
using UnityEngine;
using System;
using LitJson;

public class NewsScrollView : NewsReciever
{

	public GameObject newsCellViewPrefab;

	public UIScrollList newsScrollList;

	public UIRadioBtn[] tabs;
	public PackedSprite[] tabsNewSprites;
	public PackedSprite allTabNewSprite;


	private NewsItemCategory activeCategory = NewsItemCategory.tab1;

	public GameObject badge;
	public SpriteText badgeText;
	/// <summary>
	/// Unread count from the previous RefreshContents; it is compared with the new count to detect
	/// newly arrived items.
	/// </summary>
	private static int unReadNewsCount = 0;

	// Use this for initialization
	void Start()
	{       
		for (int i = 0; i < tabs.Length; ++i)
		{
			// The i-th button invokes NewsTab(i+1) by name, so the order of the array must match
			// NewsTab1 to NewsTab4.
			tabs[i].scriptWithMethodToInvoke = this;
			tabs[i].methodToInvoke = "NewsTab" + (i + 1);
		}

		for (int i = 0; i < tabsNewSprites.Length; ++i)
		{
			tabsNewSprites[i].gameObject.SetActive(false);
		}

		allTabNewSprite.gameObject.SetActive(false);

		activeCategory = NewsItemCategory.tab1;
		RefreshContents();
	}

	/// <summary>
	/// Marks the active category as viewed, but only if at least one item belongs to it or the all
	/// tab is active. The value written is DateTime.Now as ToBinary text, so readers must decode it
	/// with DateTime.FromBinary. The all tab writes the three tab keys; other tabs write a key
	/// suffixed with the enum's integer value.
	/// </summary>
	private void UpdateLastSeenPPrefsVal()
	{
		var newsItems = NewsDataManager.GetAllNewsItems();
		if (newsItems == null)
		{
			return;
		}

		DateTime lastViewedDate = DateTime.Now;

		bool updateTime = false;

		for (int i = 0; i < newsItems.Length; ++i)
		{
			var newsItem = newsItems[i];

			if (newsItem.category == activeCategory || activeCategory == NewsItemCategory.all)
			{
				if (updateTime == false)
				{
					updateTime = true;
					lastViewedDate = newsItem.dateTime;
				}
				else
				{
					if (newsItem.dateTime > lastViewedDate)
					{
						lastViewedDate = newsItem.dateTime;
					}
				}
			}
		}

		if (updateTime)
		{
			string saveDate = DateTime.Now.ToBinary().ToString();
			if (activeCategory == NewsItemCategory.all)
			{
				PlayerPrefs.SetString("LastNewsSeenInTab1", saveDate);
				PlayerPrefs.SetString("LastNewsSeenInTab2", saveDate);
				PlayerPrefs.SetString("LastNewsSeenInTab3", saveDate);
			}
			else
			{
				PlayerPrefs.SetString("LastNewsSeenInTab" + (int)activeCategory, saveDate);
			}
			PlayerPrefs.Save();
		}
	}

	public void OnNewsButtonTapMyPage()
	{
		// Setting unknown first defeats NewsTab1's already-active guard, so a tap from MyPage
		// always marks tab 1 seen and rebuilds.
		activeCategory = NewsItemCategory.unknown;
		NewsTab1();
	}

	public void NewsTab1()
	{
		if (activeCategory == NewsItemCategory.tab1)
		{
			return;
		}

		activeCategory = NewsItemCategory.tab1;
		UpdateLastSeenPPrefsVal();
		RefreshContents();
	}
	public void NewsTab2()
	{
		if (activeCategory == NewsItemCategory.tab2)
		{
			return;
		}

		activeCategory = NewsItemCategory.tab2;
		UpdateLastSeenPPrefsVal();
		RefreshContents();
	}

	public void NewsTab3()
	{
		if (activeCategory == NewsItemCategory.tab3)
		{
			return;
		}

		activeCategory = NewsItemCategory.tab3;
		UpdateLastSeenPPrefsVal();
		RefreshContents();
	}

	public void NewsTab4()
	{
		if (activeCategory == NewsItemCategory.all)
		{
			return;
		}

		activeCategory = NewsItemCategory.all;
		UpdateLastSeenPPrefsVal();
		RefreshContents();
	}

	public override void RefreshContents()
	{
		var newsItems = NewsDataManager.GetAllNewsItems();
		if (newsItems == null)
		{
			return;
		}

		newsScrollList.ClearList(true);

		if (allTabNewSprite != null)
		{
			allTabNewSprite.gameObject.SetActive(false);
		}

		for (int i = 0; i < tabsNewSprites.Length; ++i)
		{
			tabsNewSprites[i].gameObject.SetActive(false);
		}
		int newNews = 0;

		NewsScrollViewCell lastNews = null;
		for (int i = 0; i < newsItems.Length; ++i)
		{
			var newsItem = newsItems[i];

			// Only items whose categoryIx maps into tabsNewSprites (1-based) count as new. For
			// example, categoryIx 2 lights tabsNewSprites[1], while 0 or out-of-range items affect
			// neither the markers nor the badge.
			if (newsItem.IsNew(false) && newsItem.categoryIx >= 1 && newsItem.categoryIx <= tabsNewSprites.Length)
			{
				newNews++;
				tabsNewSprites[newsItem.categoryIx - 1].gameObject.SetActive(true);
				if (allTabNewSprite != null)
				{
					allTabNewSprite.gameObject.SetActive(true);
				}
			}

			if (newsItem.categoryIx == (int)activeCategory || activeCategory == NewsItemCategory.all)
			{
				GameObject newsItemGameObject = (GameObject)Instantiate(newsCellViewPrefab);
				NewsScrollViewCell cell = newsItemGameObject.GetComponent<NewsScrollViewCell>();
				cell.DisplayNews(newsItem);
				cell.container.FindOuterEdges();

				newsScrollList.AddItem(newsItemGameObject);

				lastNews = cell;
			}
		}

		if (lastNews != null)
		{
			lastNews.separatorImage.gameObject.SetActive(false);
		}

		int changeInUnreadNews = newNews - unReadNewsCount;
		if (badge != null)
		{
			if (newNews > 0)
			{
				badge.gameObject.SetActive(true);
				badgeText.Text = newNews.ToString();

				// The panel opens only when no login bonus is pending and no tutorial runs. If the
				// count grew, e.g. from 2 to 3, the checked flag is cleared first.
				if (!SyncManager.isEligibleForLoginBonus && !SyncManager.instance.isEligibleForNewLoginBonus && !PlayerData.instance.tutorialInProgress)
				{
					if (changeInUnreadNews > 0)
					{
						MyPageManager.isCheckedNewsPanel = false;
					}
					MyPageManager.instance.StartNewsPanel();
				}

			}
			else
			{
				badgeText.Text = string.Empty;
				badge.gameObject.SetActive(false);
			}
		}
		unReadNewsCount = newNews;
		
		newsScrollList.ScrollListTo(0f);
	}

}
