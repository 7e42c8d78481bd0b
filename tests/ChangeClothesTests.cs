using UnityEngine;
using Xunit;

// The change-clothes screen, opened from MyPage: the hair tab lists the player's hair items (rarest
// first), a tap opens the item's popup and its equip button puts the item on.
public class ChangeClothesTests
{
	static void TapFirstHairItemAndEquip (GameHarness game, string ikey)
	{
		StageSelectTests.NewPlayerOnMyPage (game);
		PlayerData.instance.GrantItem (ikey);
		game.Press ("ChangeClothesButtonTap");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "ChangeClothes" && ChangeClothesManager.instance != null));
		game.RunFrames (10);
		game.Press ("ClothesButton");
		game.RunFrames (3);
		game.Press ("buttons1");
		game.RunFrames (3);
	}

	[Fact]
	public void AHairItemIsPutOnFromTheHairTab ()
	{
		using var game = new GameHarness ();
		TapFirstHairItemAndEquip (game, "hair019bobmeshbrown");

		ItemDataInstance hair = PlayerData.instance.equipment.GetItemInstance (PlayerData.instance.equipment.hair);
		Assert.Equal ("hair019bobmeshbrown", hair.iKey);
		game.Press ("BackButtonTapped");
		Assert.True (game.RunUntil (() => Application.loadedLevelName == "MyPage"));
		game.AssertNoExceptions ();
	}

	[Fact]
	public void AnItemOfTheOtherGenderIsNotPutOn ()
	{
		using var game = new GameHarness ();
		TapFirstHairItemAndEquip (game, "hair030afrored");

		ItemDataInstance hair = PlayerData.instance.equipment.GetItemInstance (PlayerData.instance.equipment.hair);
		Assert.Equal ("hair002longblack", hair.iKey);
		game.AssertNoExceptions ();
	}
}
