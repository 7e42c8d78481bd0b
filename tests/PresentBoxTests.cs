using System.Linq;
using UnityEngine;
using Xunit;

// The present box opened from MyPage; a gift taken alone, then all the rest.
public class PresentBoxTests
{
	[Fact]
	public void PresentsAreTakenOneByOneOrAllAtOnce ()
	{
		using var game = new GameHarness ();
		MyPageManager page = MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		PlayerData pd = PlayerData.instance;
		// The tutorial's 5 Terra and 3 prepaid raffle tickets, the login bonus's 500 Luna, 7 items.
		Assert.Equal (3, pd.currencyPresents.Count);
		Assert.Equal (7, pd.equipment.presentBoxes.Count);

		game.Press ("PresentButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<PresentBoxManager> () != null));
		game.RunFrames (2);
		Assert.Equal (5, GameHarness.Find<PresentBoxManager> ().presentScrollList.Count);
		PresentBoxListItem first = GameHarness.Find<PresentBoxManager> ().presentScrollList.GetItem (0).gameObject.GetComponent<PresentBoxListItem> ();
		Assert.Equal ("Present from the tutorial", first.DescLabel.Text);

		// The first gift of the first row: the 5 Terra.
		game.Press ("TakeButton");
		game.RunFrames (2);
		Assert.Equal (5, pd.terra);
		Assert.Equal (2, pd.currencyPresents.Count);

		game.Press ("TakeAllTapped");
		game.RunFrames (2);
		Assert.Equal (1500, pd.luna);
		Assert.Equal (3, pd.terraGashaponPrepaidAmount);
		Assert.Empty (pd.currencyPresents);
		Assert.Empty (pd.equipment.presentBoxes);
		Assert.Equal (3, pd.equipment.GetNumberOfItemByIKey ("item012freezergun"));
		Assert.False (GameHarness.Find<PresentBoxManager> ().sceneRoot.activeSelf);
		Assert.False (page.giftBadge.activeSelf);
		Assert.Equal ("1,500", page.lunaValueLabel.Text);

		// What was taken is saved: it is there after a restart.
		game.Restart ();
		Assert.Equal (1500, PlayerData.instance.luna);
		Assert.Empty (PlayerData.instance.currencyPresents);
		game.AssertNoExceptions ();
	}
}
