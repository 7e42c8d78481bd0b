/*
 * Ranking manager for the challenge event leaderboard; it opens a per-language prize page and
 * loads rankings lazily.
 */
using UnityEngine;

public class RankingChallengeEventBoardManager : RankingManager
{
	protected override string currentBoard
	{
		get { return CHALLENGE_EVENT_BOARD; }
	}

	public override void ButtonShowPrizes()
	{
		Constants.OpenURL("http://game-server.example/sp/event/event_2.html?lang=en", "http://game-server.example/sp/event/event_2.html?lang=ja");
	}

	void Update()
	{
		if (beingDestroyed)
		{
			return;
		}

		// Loads page 1 once, on the first frame the MyPage list scrolls past 0.66.
		if (!rankingsLoadedOnce && MyPageManager.instance.scrollList.scrollPos > .66f)
		{
			currentRankingPage = 1;
			RetrieveBoardData();
			rankingsLoadedOnce = true;
		}
	}
}
