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
		public const string First = "Title";

		public static readonly (string name, Type[] controllers)[] Table = {
			("Title", new[] { typeof(TitleController) }),
			("CharacterCreation", new[] { typeof(CharacterMakingManager), typeof(DialogManager) }),
			("MyPage", new[] { typeof(MyPageManager), typeof(LoginBonusManager), typeof(MyPageTerraPurchaser), typeof(CasinoEntranceManager),
				typeof(SugorokuSelectManager), typeof(NewsScrollView), typeof(NewsTickerControl), typeof(LunaTerraExchanger) }),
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
			("TestMenu", new[] { typeof(ScnDiveTestController) }),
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

		public static void RegisterAll ()
		{
			SceneBuilder.ArraySizes["CharacterMakingManager.panels"] = 6;
			foreach (var (name, controllers) in Table)
				EngineLoop.RegisterScene (name, SceneBuilder.Controllers (controllers));
		}
	}
}
