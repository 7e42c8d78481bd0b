/*
 * Event-board ranking that loads lazily: Update waits until MyPage's scroll list moves past 0.33,
 * then fetches page 1 once. The prizes button opens one of two event pages.
 */
using UnityEngine;



public class RankingNormalEventBoardManager : RankingManager 
{

	protected override string currentBoard {
		get {
			return RankingManager.NORMAL_EVENT_BOARD;
		}
	}

	public override void ButtonShowPrizes()
	{
		Constants.OpenURL("http://events.example/sp/event/event_1.html?lang=en","http://events.example/sp/event/event_1.html?lang=ja" );
	}

	void Update()
	{
		if(this.beingDestroyed)
			return;

		if(this.rankingsLoadedOnce == false)
		{
			if( MyPageManager.instance.scrollList.scrollPos > 0.33f)
			{
				this.currentRankingPage = 1;
				RetrieveBoardData();
				// The flag is set at once so Update does not send a request every frame, even
				// before the callback runs.
				this.rankingsLoadedOnce = true;
			}

		}
	}

}
