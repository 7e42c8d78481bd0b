/*
 * Holds fixed game settings as compile-time constants: preference key strings, resource folder
 * prefixes, gameplay limits, layer numbers and help page addresses in English and Japanese pairs.
 * Two promo code addresses are properties built from a base URL kept in DefaultRoar. OpenURL picks
 * one address from an English and Japanese pair and shows it in an in-app web view.
 */
using UnityEngine;

//
// Shared game settings, resource paths and help page addresses
//
public class Constants
{
    //
    // Player preference keys
    //
    public const string playerPrefSoundKey = "SoundFX";
    /// <summary>
    /// These keys are lookup strings for stored settings, so changing one means a value stored
    /// under the old string is no longer found through it. Because they are const, C# copies their
    /// values into each place that uses them at compile time.
    /// </summary>
    public const string playerPrefVibrateKey = "VibrateFX";
    public const string playerPrefMusicKey = "BGMusic";
    public const string playerPrefJoystickRightKey = "JoystickOnRight";
    public const string playerPrefShadowsKey = "ShadowsEnabled";
    public const string playerPrefCameraTiltKey = "CameraTilt";
    public const string playerPrefUseAnnexedGameUI = "UseAnnexedGameUI";
    public const string parentalLockKey = "parentalLock";

    public const int freeGashaponQuota = 1;
    public const int lunaGashaponQuota = 10;

    /// <summary>
    /// These two keys work the same way, so renaming them loses track of the last saved file names.
    /// </summary>
    public const string lastSaveGameFileNameKey = "LastSavedGameFile";
    public const string lastSugorokuSaveGameFileNameKey = "lastSugorokuSavedGameFile";

    //
    // Resource paths
    //
    public const string mapThumbnailResourcePath = "MapThumbnail/";
    /// <summary>
    /// Each path ends in a slash, so a caller can append an asset name directly; for example,
    /// "Portraits/" plus a name N gives "Portraits/N".
    /// </summary>
    public const string mapFullResourcePath = "MapFull/";
    public const string missionInterstitialResourcePath = "MissionInterstitials/";
    public const string portraitResourcePath = "Portraits/";
    public const string acquirableObjectPrefabsResourcePath = "ItemAcquirableObjectPrefabs/";
    public const string carAgentPrefabsPath = "MovingCar/";
    public const string hunterAgentPrefabsPath = "Hunter/";
    public const string runnerAgentPrefabsPath = "NPCRunner/";

    //
    // Gameplay settings
    //
    public const int maxRunnersInAStage = 25;
    public const int maxHuntersInAStage = 50;
    public const float skipStageIntroCameraSpeed = 3f;
    public const float freezeGunFreezeDuration = 60f;
    public const float netGunNetDuration = 120f;

    public const string tutorialUnityLevelName = "Shibuya1Tutorial";
    public const string tutorialStage1Name = "Stage_01";
    public const string tutorialStage2Name = "Stage_02";
    public const string tutorialStage3Name = "Stage_03";

    //
    // Layers
    //
    public const int layerAgents = 9;
    /// <summary>
    /// layerAgents and layerCharacters both hold 9, so a mask or layer test built from either one
    /// matches the same objects. Unity layer numbers run from 0 to 31.
    /// </summary>
    public const int layerCharacters = 9;
    public const int layerGUIStretch = 12;
    public const int layerSkybox = 13;
    public const int layerGUIMasking = 14;
    /// <summary>
    /// As a layer mask bit, 1 &lt;&lt; 19 gives 524288, and OR-ing it with 1 &lt;&lt; 9 gives a
    /// mask covering both layer 19 and layer 9.
    /// </summary>
    public const int layerEntities = 19;

    public const int continueGameTerraCost = 1;
    public const int runnerCageNavMeshLayer = 15;
    public const float singleHunterInfluence = -0.4f;
    public const int maxItemDurability = 3;
    public const float maxPlayerStatValue = 40f;
    public const float hunterCatchRunnerDistance = 0.725f;

    //
    // Web pages
    //
    public const string URLSettingsFAQ_EN = "http://support.game-help.example/cms/contact/?page=faq&lang=en";
    /// <summary>
    /// Each address comes as an _EN and _JA pair. Callers pass both members of a pair to OpenURL,
    /// which chooses between them.
    /// </summary>
    public const string URLSettingsFAQ_JA = "http://support.game-help.example/cms/contact/?page=faq&lang=ja";
    public const string URLSettingsContact_EN = "http://support.game-help.example/cms/contact/?page=contact&lang=en";
    public const string URLSettingsContact_JA = "http://support.game-help.example/cms/contact/?page=contact&lang=ja";
    public const string URLSettingsTOS_EN = "http://support.game-help.example/cms/contact/?page=page-agreement-android&lang=en";
    public const string URLSettingsTOS_JA = "http://support.game-help.example/cms/contact/?page=page-agreement-android&lang=ja";
    public const string URLSettingsIAP_EN = "http://support.game-help.example/cms/contact/?page=page-payment-android&lang=en";
    public const string URLSettingsIAP_JA = "http://support.game-help.example/cms/contact/?page=page-payment-android&lang=ja";
    public const string URLSettingsLaw_EN = "http://support.game-help.example/cms/contact/?page=page-law-android&lang=en";
    public const string URLSettingsLaw_JA = "http://support.game-help.example/cms/contact/?page=page-law-android&lang=ja";
    public const string URLSettingsCredits_EN = "http://support.game-help.example/cms/contact/?page=page-credits&lang=en";
    public const string URLSettingsCredits_JA = "http://support.game-help.example/cms/contact/?page=page-credits&lang=ja";
    public const string URLRaffleFeatured_EN = "http://promo.game-portal.example/sp/gacha/gacha_list_head_en.html";
    public const string URLRaffleFeatured_JA = "http://promo.game-portal.example/sp/gacha/gacha_list_head.html";
    public const string URLLeaderboardRewardsNormal_EN = "http://promo.game-portal.example/sp/event/event_1.html?lang=en";
    public const string URLLeaderboardRewardsNormal_JA = "http://promo.game-portal.example/sp/event/event_1.html?lang=ja";
    public const string URLLeaderboardRewardsChallenge_EN = "http://promo.game-portal.example/sp/event/event_2.html?lang=en";
    public const string URLLeaderboardRewardsChallenge_JA = "http://promo.game-portal.example/sp/event/event_2.html?lang=ja";
    public const string URLTicker_EN = "http://promo.game-portal.example/sp/promo/promo_1.html?lang=en";
    public const string URLTicker_JA = "http://promo.game-portal.example/sp/promo/promo_1.html?lang=ja";
    /// <summary>
    /// These two hold the same strings as the URLTicker pair, so both open the same page.
    /// </summary>
    public const string URLMyPageEventBunnerWebView_EN = "http://promo.game-portal.example/sp/promo/promo_1.html?lang=en";
    public const string URLMyPageEventBunnerWebView_JA = "http://promo.game-portal.example/sp/promo/promo_1.html?lang=ja";

    public static string URLPromoCodeEntry_EN
    {
        get
        {
            // The address is rebuilt on every read by joining the current DefaultRoar.roarAPIUrl
            // with a fixed path and query. It therefore follows any change to that base value,
            // which a const could not do.
            return DefaultRoar.roarAPIUrl + "/promocodes/use/index.php?lang=en";
        }
    }

    public static string URLPromoCodeEntry_JA
    {
        get
        {
            return DefaultRoar.roarAPIUrl + "/promocodes/use/index.php?lang=ja";
        }
    }

    //Opens the page in the player's language
    public static void OpenURL( string englishURL, string japaneseURL )
    {
        // Only a language code equal to JA selects the Japanese page. Every other language falls
        // to the English one, so the English address acts as the default.
        if (Language.CurrentLanguage() == LanguageCode.JA)
            EtceteraAndroid.showWebView( japaneseURL );
        else
            EtceteraAndroid.showWebView( englishURL );
    }
}
