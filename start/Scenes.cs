/*
 * Holds the name and controller list of each scene the game loads, and RegisterAll fills
 * SceneBuilder's static lookup tables (array sizes, prefabs, laid-out objects, panels, values)
 * before registering a builder for each scene with EngineLoop. The builders only run when a scene
 * is loaded, and they read those tables during wiring, so RegisterAll must run before the first
 * Application.LoadLevel. The tables stay filled and apply to every later load. Program calls
 * RegisterAll once and then opens First.
 */
using System;
using UnityEngine;

namespace GameStart
{
	/// <summary>
	/// The scenes the code loads by name, each with the controllers its objects hold. Engine scenes are
	/// not written: a builder puts the scene's own controller classes on objects of their own and gives
	/// their wired fields blank placeholders (SceneBuilder).
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Program opens this scene unless the --scene option names another.
		/// </summary>
		public const string First = "Title";

		/// <summary>
		/// Controllers are built in the listed order, and a type already built is skipped. Because
		/// CasinoEntranceManager comes before BetUICtrl, TimeUICtrl and SugorokuSelectManager,
		/// those three end up on its casinoSelectPanel instead of on objects of their own. A field
		/// typed as a listed controller that has not been built yet finds none and stays unset.
		/// </summary>
		public static readonly (string name, Type[] controllers)[] Table = {
			("Title", new[] { typeof(TitleController), typeof(AudioManager) }),
			("CharacterCreation", new[] { typeof(DialogManager), typeof(CharacterMakingManager) }),
			("MyPage", new[] { typeof(MyPageManager), typeof(LoginBonusManager), typeof(MyPageTerraPurchaser), typeof(CasinoEntranceManager),
				typeof(BetUICtrl), typeof(TimeUICtrl), typeof(SugorokuSelectManager), typeof(NewsScrollView), typeof(NewsTickerControl), typeof(LunaTerraExchanger),
				typeof(RankingGUIManager) }),
			("AccountRegister", new[] { typeof(RegisterManager) }),
			("RestoreAccount", new[] { typeof(RestoreAccountManager) }),
			("ForgotPassword", new[] { typeof(ForgotPasswordManager) }),
			("ChangePassword", new[] { typeof(ChangePasswordManager) }),
			("ChangeQuestion", new[] { typeof(ChangeQuestionManager) }),
			("Shop", new[] { typeof(ShopManager) }),
			("ChangeClothes", new[] { typeof(ChangeClothesManager) }),
			("LoginBonus", new[] { typeof(LoginBonusManager) }),
			("DokiDokiGame", new[] { typeof(DokiDokiGameManager) }),
			("Sugoroku", new[] { typeof(SugorokuManager) }),
			// The debug build's first scene (the start's --scene option) and the Sugoroku test menu it opens.
			("ScnDiveTest", new[] { typeof(ScnDiveTestController) }),
			("TestMenu", new[] { typeof(TestGUI) }),
			// Scenes loaded additively over MyPage (IAdditiveSceneManager screens) and over a stage.
			("StageSelect", new[] { typeof(WorldSelectManager) }),
			("ChallengeStageSelect", new[] { typeof(ChallengeWorldSelectManager) }),
			("PresentBox", new[] { typeof(PresentBoxManager) }),
			("Settings", new[] { typeof(SettingsManager), typeof(GameSettingsUIManager), typeof(ParentalSettingsUIManager), typeof(PromoCodesUIManager) }),
			("Gashapon", new[] { typeof(GashaponManager) }),
			("AchievementsTitles", new[] { typeof(AchievementsTitlesManager) }),
			("Friend", new[] { typeof(FriendManager) }),
			("GameUI", new[] { typeof(GameUI) }),
		};

		/// <summary>
		/// Registering a builder only stores the delegate; a scene is assembled only when it is
		/// loaded.
		/// </summary>
		public static void RegisterAll ()
		{
			// Keys use the name of the class that declares the field (Wire walks base types), so
			// an inherited field is keyed by its base class name, not the controller's.
			SceneBuilder.ArraySizes["CharacterMakingManager.panels"] = 6;
			SceneBuilder.ArraySizes["RegisterManager.panels"] = 3;
			SceneBuilder.ArraySizes["ChangePasswordManager.panels"] = 1;
			SceneBuilder.ArraySizes["ChangeQuestionManager.panels"] = 1;
			SceneBuilder.Prefabs["RegisterManager.secretQuestionListItemPrefab"] = "Menu/SecretQuestionRow";
			SceneBuilder.Prefabs["ForgotPasswordManager.secretQuestionListItemPrefab"] = "Menu/SecretQuestionRow";
			SceneBuilder.Prefabs["ChangeQuestionManager.secretQuestionListItemPrefab"] = "Menu/SecretQuestionRow";
			SceneBuilder.Prefabs["CharacterMakingManager.prefectureListItemPrefab"] = "Menu/PrefectureRow";
			// With an extra depth of 1, GameUI's wiring starts at depth -1, so placeholders are
			// created at depths -1, 0 and 1 before MaxDepth 2 stops them. That gives three levels
			// instead of two, which reaches the fields of the GameUIWindow_* parts.
			SceneBuilder.ExtraDepth["GameUI"] = 1;
			foreach (string rows in new[] { "labelsStatic", "labelsOutputA", "labelsOutputB" })
				SceneBuilder.ArraySizes["GameUIWindow_StageClearDialog." + rows] = 5;
			SceneBuilder.ArraySizes["GameUIWindow_MissionSuccessDialog.buttons"] = 1;
			SceneBuilder.Prefabs["GameUIWindow_MissionSuccessDialog.itemButtonPrefab"] = "GUI/InGameItemRow";
			SceneBuilder.Prefabs["GameUIWindow_HUD.weaponScrollListButtonPrefab"] = "GUI/InGameItemRow";
			SceneBuilder.Prefabs["KeitaiSubWindow_ItemsManager.itemButtonPrefab"] = "GUI/InGameItemRow";
			// The size is taken from the enum, so every TutorialPanel value has a slot to index,
			// and a value added to the enum grows the array with it.
			SceneBuilder.ArraySizes["GameUIWindow_HUD.tutorialPanels"] = Enum.GetValues (typeof(TutorialPanel)).Length;
			// The chained assignment gives both dot prefabs the same path.
			SceneBuilder.Prefabs["GameUIWindow_SonarUIManager.runnerDotPrefab"] = SceneBuilder.Prefabs["GameUIWindow_SonarUIManager.hunterDotInRangePrefab"] = "GUI/SonarDot";
			SceneBuilder.Prefabs["MyPageManager.characterPrefab"] = "Menu/MenuCharacter";
			SceneBuilder.Prefabs["MyPageManager.eventBannerDefaultMaterial"] = "Menu/EventBanner";
			SceneBuilder.Prefabs["LoginBonusManager.bonusCellViewPrefab"] = "Menu/LoginBonusCell";
			// An empty type list makes a bare, inactive object under the LoginBonusManager object,
			// and that object is what a GameObject field receives.
			SceneBuilder.Panels["LoginBonusManager.panel"] = Type.EmptyTypes;
			SceneBuilder.ArraySizes["LoginBonusManager.bonusEntryPosTransforms"] = 7;
			// Prefabs also covers non-prefab assets: Resources.Load is asked for the field's own
			// type, here an animation.
			SceneBuilder.Prefabs["LoginBonusManager.walkAnimation"] = "Animations/walk";
			SceneBuilder.Prefabs["LoginBonusManager.winAnimation"] = "Animations/win";
			SceneBuilder.Prefabs["LoginBonusManager.idleAnimation"] = "Animations/idle";
			SceneBuilder.ArraySizes["LoginBonusManager.bonusEntryPosTransformsForNewBonus"] = 10;
			SceneBuilder.ArraySizes["ShopManager.categoryTabs"] = 3;
			SceneBuilder.ArraySizes["ShopManager.sellCategoryTabs"] = 5;
			SceneBuilder.Prefabs["ShopManager.listRowPrefab_Buy"] = "Menu/ShopBuyRow";
			SceneBuilder.Prefabs["ShopManager.listRowPrefab_Sell"] = "Menu/ShopSellRow";
			SceneBuilder.ArraySizes["ShopPopup.buttons"] = 2;
			// Builds keys terraFXPrefabRarity1 to terraFXPrefabRarity5, all pointing at the same
			// effect.
			for (int rarity = 1; rarity <= 5; rarity++)
				SceneBuilder.Prefabs["GashaponManager.terraFXPrefabRarity" + rarity] = "SpecialFX/GashaponEffect";
			// MyPage's ranking page: the blue tabs show the normal boards, the orange ones the challenge boards.
			SceneBuilder.SceneObjects["RankingGUIManager.blueTab1RankingManager"] = "Menu/RankingNormalBoard";
			SceneBuilder.SceneObjects["RankingGUIManager.blueTab2RankingManager"] = "Menu/RankingNormalEventBoard";
			SceneBuilder.SceneObjects["RankingGUIManager.orangeTab1RankingManager"] = "Menu/RankingChallengeBoard";
			SceneBuilder.SceneObjects["RankingGUIManager.orangeTab2RankingManager"] = "Menu/RankingChallengeEventBoard";
			SceneBuilder.Prefabs["AchievementsTitlesManager.titlesScrollListItemPrefab"] = "Menu/TitleRow";
			// The chain game: five chains (one of them bad), a prize slot for each, six prize labels.
			SceneBuilder.SceneObjects["DokiDokiGameManager.panelManager"] = "Menu/DokiDokiPanels";
			// Each alert panel gets its own inactive object carrying a UIPanel, and the field
			// receives that component.
			SceneBuilder.Panels["DokiDokiGameManager.alertContinuePanel"] = SceneBuilder.Panels["DokiDokiGameManager.alertDonePanel"] = new[] { typeof(UIPanel) };
			foreach (string field in new[] { "chains", "rewardGetIcons", "rewardGameObjects", "rewardThumbnailTransforms" })
				SceneBuilder.ArraySizes["DokiDokiGameManager." + field] = 5;
			// The chained assignment sizes both label arrays to 6.
			SceneBuilder.ArraySizes["DokiDokiGameManager.rewardStaticLabels"] = SceneBuilder.ArraySizes["DokiDokiGameManager.rewardValueLabels"] = 6;
			SceneBuilder.Prefabs["NewsScrollView.newsCellViewPrefab"] = "Menu/NewsCell";
			SceneBuilder.ArraySizes["NewsScrollView.tabs"] = 4;
			SceneBuilder.ArraySizes["NewsScrollView.tabsNewSprites"] = 3;
			SceneBuilder.Prefabs["PresentBoxManager.presentBoxItemPrefab"] = "Menu/PresentBoxItem";
			SceneBuilder.SceneObjects["MyPageManager.scrollList"] = "Menu/MyPageScrollList";
			SceneBuilder.ArraySizes["MyPageTerraPurchaser.terraButtons"] = 7;
			SceneBuilder.ArraySizes["WorldSelectManager.worldThumbnailViews"] = 5;
			SceneBuilder.Prefabs["WorldSelectManager.stageListCellPrefab"] = "Menu/StageScrollListCell";
			SceneBuilder.ArraySizes["ChallengeWorldSelectManager.worldThumbnailViews"] = 4;
			SceneBuilder.Prefabs["ChallengeWorldSelectManager.stageListCellPrefab"] = "Menu/ChallengeStageScrollListCell";
			// Keys must match the field names exactly, so "cuurent" is spelled as the field is.
			foreach (string stageInfo in new[] { "cuurent", "prev", "next" })
				SceneBuilder.SceneObjects["SugorokuSelectManager." + stageInfo] = "Casino/SugorokuStageInfo";
			// The casino select panel holds the select manager, its bet (100 coins up to 1,000) and its time (15 to
			// 30 minutes, the test menu's choices).
			SceneBuilder.Panels["CasinoEntranceManager.casinoSelectPanel"] = new[] { typeof(BetUICtrl), typeof(TimeUICtrl), typeof(SugorokuSelectManager) };
			// A value in Values is written even when the field already holds one, and the field
			// then gets no further filling. It is applied each time a BetUICtrl or TimeUICtrl is
			// wired.
			SceneBuilder.Values["BetUICtrl.minBetCoin"] = 100;
			SceneBuilder.Values["BetUICtrl.maxBetCoin"] = 1000;
			SceneBuilder.Values["TimeUICtrl.minTime"] = 15;
			SceneBuilder.Values["TimeUICtrl.maxTime"] = 30;
			// Both BetUICtrl fields get separate live copies of the same laid-out prefab.
			SceneBuilder.SceneObjects["BetUICtrl.text"] = SceneBuilder.SceneObjects["BetUICtrl.coin"] = "Casino/NumbersPanel";
			SceneBuilder.SceneObjects["TimeUICtrl.text"] = "Casino/NumbersPanel";
			SceneBuilder.Prefabs["PromoCodesUIManager.cellRowPrefab"] = "Menu/PromoCodeCell";
			SceneBuilder.Prefabs["ChangeClothesManager.characterPrefab"] = "Menu/MenuCharacter";
			SceneBuilder.Prefabs["ChangeClothesManager.allClothesSLButtonPrefab"] = "Menu/ChangeClothesRow";
			SceneBuilder.Prefabs["ChangeClothesManager.currentClothesSLButtonPrefab"] = "Menu/ChangeClothesRow";
			SceneBuilder.ArraySizes["ChangeClothesPopup.buttons"] = 2;
			// Each table entry gets a fresh Controllers delegate, which clears the previous
			// scene's controller list when it runs.
			foreach (var (name, controllers) in Table)
				EngineLoop.RegisterScene (name, SceneBuilder.Controllers (controllers));
			// Each stage level that the stage catalogue names.
			foreach (UnityLevelData level in StagesDatabase.Instance.LevelData)
				EngineLoop.RegisterScene (level.levelName, SceneBuilder.Level (level.levelName));
		}
	}
}
