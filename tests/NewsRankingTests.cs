/*
 * Puts a new player on MyPage through the MyPageTests helpers, then checks the news list, its
 * ticker and the ranking boards. The news test reads the row headers after each tab press,
 * captures console output to see the event link open, and watches for the server request that
 * follows it. The ranking test presses each of the four ranking tabs in turn and waits for that
 * tab's board to fill before reading its rows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// MyPage's news list by tab, an entry's link and the event banner, and its
// ticker; the ranking boards.
public class NewsRankingTests
{
	[Fact]
	public void NewsListShowsEachTabAndTheTickerRunsTheTitles ()
	{
		using var game = new GameHarness ();
		MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		var news = GameHarness.Find<NewsScrollView> ();
		var ticker = GameHarness.Find<NewsTickerControl> ();
		// A few frames let the downloaded news fill the list and the ticker before either is read.
		game.RunFrames (5);

		// The news file holds two notices, one shop news and one event (categories 1, 1, 2, 3).
		Assert.Equal ("Server maintenance | New items in the shop! | Ranking event | Welcome | ", ticker.tickerString);
		// A local function, so each call reads the list as it is at that moment: the header label
		// of every row from 0 to Count - 1.
		string[] Titles () => Enumerable.Range (0, news.newsScrollList.Count)
			.Select (i => news.newsScrollList.GetItem (i).gameObject.GetComponent<NewsScrollViewCell> ().headerLabel.Text).ToArray ();
		// The default tab shows only the two notices, in the same order as the ticker.
		Assert.Equal (new[] { "Server maintenance", "Welcome" }, Titles ());
		game.Press ("NewsTab3");
		game.RunFrames (2);
		Assert.Equal (new[] { "Ranking event" }, Titles ());
		// Only the key's presence is checked, not its stored value.
		Assert.True (PlayerPrefs.HasKey ("LastNewsSeenInTab3"));
		// The event's Details button opens its page, then syncs the admin commands.
		int requests = game.Server.State.Requests.Count;
		string log = GameHarness.ConsoleOutput (() => {
			game.Press ("UrlButton");
			// The frames run inside the captured block so the link's log line lands in log.
			game.RunFrames (45);
		});
		Assert.Contains ("web view: http://events.example/sp/event/event_1.html?lang=en&lang=en&userid=Hana", log);
		Assert.True (game.RunUntil (() => game.Server.State.Requests.Skip (requests).Any (r => r.Path.Contains ("admin_cmd_queue"))));
		// The event banner shows the downloaded image.
		Assert.True (MyPageManager.instance.eventBanner.activeSelf);
		game.Press ("NewsTab4");
		game.RunFrames (2);
		// Tab 4 lists all four news entries.
		Assert.Equal (4, Titles ().Length);
		game.AssertNoExceptions ();
	}

	[Fact]
	public void RankingBoardsShowTheRivalsAndThePlayer ()
	{
		using var game = new GameHarness ();
		MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		var gui = GameHarness.Find<RankingGUIManager> ();
		// Reads each board row's player name, in the same way Titles reads the news rows.
		string[] Names (RankingManager board) => Enumerable.Range (0, board.rankingList.Count)
			.Select (i => board.rankingList.GetItem (i).gameObject.GetComponent<RankingCellView> ().playerNameGO.Text).ToArray ();

		foreach (var (tab, board) in new[] { ("blueTab1", gui.blueTab1RankingManager), ("blueTab2", gui.blueTab2RankingManager),
			("orangeTab1", gui.orangeTab1RankingManager), ("orangeTab2", gui.orangeTab2RankingManager) }) {
			game.RunFrames (40);
			game.Press (tab);
			// The tab name is the failure message, so a failure names the board that stayed empty.
			Assert.True (game.RunUntil (() => board.rankingList.Count > 0), tab);
			Assert.Contains ("Aoi", Names (board));
			// The player's own row is a separate cell from the list and shows the new player on
			// every board.
			Assert.Equal ("Hana", board.userRanking.playerNameGO.Text);
		}
		Assert.Equal ("Monthly ranking event", gui.blueTab2RankingManager.eventBanner.eventTitle.Text);
		game.AssertNoExceptions ();
	}
}
