using System.Linq;
using UnityEngine;
using Xunit;

// The raffle opened from MyPage, a bronze (Luna) and a silver (Terra) draw; a draw
// without the money for it is refused.
public class GashaponTests
{
	[Fact]
	public void BronzeAndSilverDrawsPayAndPutAPrizeInThePresentBox ()
	{
		using var game = new GameHarness ();
		MyPageTests.NewPlayerOnMyPage (game);
		MyPageTests.CloseLoginBonus (game);
		PlayerData pd = PlayerData.instance;
		pd.currencyPresents.Find (p => p.presentCurrencyType == CurrencyType.TerraGachaPrepaid).AcceptPresent ();
		int presents = pd.equipment.presentBoxes.Count;

		game.Press ("GashaponButtonTap");
		Assert.True (game.RunUntil (() => GameHarness.Find<GashaponManager> () != null));
		game.RunFrames (2);
		var gashapon = GameHarness.Find<GashaponManager> ();

		// Bronze: 1,000 Luna, one of the day's Luna tickets.
		int tickets = pd.lunaGashaponTicket;
		game.Press ("Tab02");
		game.Press ("PlayGashaponTapped");
		game.RunFrames (2);
		game.Press ("DialogButton1");
		Assert.True (game.RunUntil (() => pd.equipment.presentBoxes.Count == presents + 1, 30 * 30));
		Assert.Equal (0, pd.luna);
		Assert.Equal (tickets - 1, pd.lunaGashaponTicket);
		ItemDataInstance prize = pd.equipment.presentBoxes.Last ();
		Assert.Equal ("LunaRafflePresent", prize.presentReason);
		Assert.Contains (prize.iKey, LocalTaskDatabase.Instance.GetItem ("gashaponbronze").itemRewardIds);
		// The draw's show, then the prize popup, closed with its button.
		Assert.True (game.RunUntil (() => gashapon.winningPopup.IsDoingDialog (), 30 * 30));
		game.Press ("DialogButton0");
		game.RunFrames (2);

		// No Luna left for a second bronze draw.
		game.Press ("PlayGashaponTapped");
		game.RunFrames (2);
		Assert.Equal ("Not enough Luna", gashapon.dialogBox.title.Text);
		game.Press ("DialogButton0");
		game.RunFrames (2);
		Assert.Equal (presents + 1, pd.equipment.presentBoxes.Count);

		// Silver, twice: a prepaid draw is used before Terra; each shows its prize.
		game.Press ("Tab03");
		for (int draw = 1; draw <= 2; draw++) {
			game.Press ("PlayGashaponTapped");
			game.RunFrames (2);
			game.Press ("DialogButton1");
			Assert.True (game.RunUntil (() => pd.equipment.presentBoxes.Count == presents + 1 + draw, 30 * 30));
			Assert.Equal (3 - draw, pd.terraGashaponPrepaidAmount);
			Assert.Equal ("TerraRafflePresent", pd.equipment.presentBoxes.Last ().presentReason);
			Assert.True (game.RunUntil (() => gashapon.winningPopup.IsDoingDialog (), 30 * 30));
			game.Press ("DialogButton0");
			game.RunFrames (2);
		}
		game.AssertNoExceptions ();
	}
}
