/*
 * Drives the main menu, and the city's pause menu, through click, slide and key commands. Results
 * are read from the menu's text fields, PlayerPrefs, and the lists and flags kept by the audio,
 * ads, purchasing, social and engine classes. Restart rebuilds the world but keeps PlayerPrefs, so
 * the tests for saved settings, gems and ads write data, restart and read it back. PauseInTheCity
 * saves a finished tutorial and fists before playing, so the pause button is there to click.
 */
using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using TrafficSystem;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Video = UnityEngine.Monetization.Monetization;

/// <summary>The main menu's jobs, then the rules they rest on.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Reads the ScoreManager's gem label; it throws if the loaded scene has no ScoreManager.
    /// </summary>
    static string Gems
    {
        get { return Find<ScoreManager>().gemsText.text; }
    }

    /// <summary>What the stand-ins print while the commands run (the store, social and URL screens).</summary>
    static string Printed(params string[] commands)
    {
        // The current writer is kept so that the finally block can put it back even if a command
        // throws; otherwise later output would keep going into the StringWriter.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            foreach (string command in commands)
            {
                Do(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>A new start of the app: the world is rebuilt, the saved data stays.</summary>
    static void Restart(string scene)
    {
        // Unlike the base constructor, this resets only the engine and never calls
        // PlayerPrefs.DeleteAll, so saved money, gems, volumes and ad settings survive. One more
        // frame is stepped than Load alone steps.
        Engine.Reset();
        Load(scene);
        Engine.Step();
    }

    [Fact]
    public void MenuOpensWithMusicBannerSignInAndSavedMoney()
    {
        // Money and gems are seeded before Load so that the menu's first frame shows them.
        PlayerPrefs.SetInt("money", 1234);
        PlayerPrefs.SetInt("gems", 7);
        Load("MainMenuScene");

        Assert.Equal("MusicTrack_1", AudioController.MusicId);
        Assert.Single(Advertisement.Banner.Shown);
        Assert.True(PlayGamesPlatform.Authenticated);
        Assert.Equal("1234", Money);
        Assert.Equal("7", Gems);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PlayLoadsTheCity()
    {
        Load("MainMenuScene");
        Do("click PlayButton");

        Assert.Equal("Blockburg", SceneManager.GetActiveScene().name);
        Assert.Equal("MusicTrack_2", AudioController.MusicId);
        Assert.NotNull(GameObject.FindGameObjectWithTag("Player"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SettingsOpenApplyAndSaveTheVolumesAndClose()
    {
        Load("MainMenuScene");
        Do("click SettingsButton");
        Assert.True(Shown("SettingsPanel"));
        Assert.False(Shown("PlayButton"));
        Assert.False(Shown("CarTraffic"));

        // The FX slider sets two categories at once, Weapon and Environment, and each slider also
        // saves its value under its own key.
        Do("slide GlobalVolume 0.5");
        Do("slide MusicVolume 0.25");
        Do("slide FXVolume 0.75");
        Assert.Equal(0.5f, AudioController.GlobalVolume);
        Assert.Equal(0.25f, AudioController.CategoryVolumes["Music"]);
        Assert.Equal(0.75f, AudioController.CategoryVolumes["Weapon"]);
        Assert.Equal(0.75f, AudioController.CategoryVolumes["Environment"]);
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("soundGlobal"));
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("soundMusic"));
        Assert.Equal(0.75f, PlayerPrefs.GetFloat("soundFX"));

        Do("click SettingsButton");
        Assert.False(Shown("SettingsPanel"));
        Assert.True(Shown("PlayButton"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShopOpensOnGemsSwitchesTabsAndCloses()
    {
        Load("MainMenuScene");
        Do("click ShopButton");
        Assert.True(Shown("ShopPanel"));
        Assert.True(Shown("GemsPanel"));
        Assert.False(Shown("PlayButton"));
        Assert.False(Shown("PoliceTopic"));
        Assert.False(Shown("WeaponTopic"));

        Do("click MoneyTopic");
        Assert.True(Shown("MoneyPanel"));
        Assert.False(Shown("GemsPanel"));
        Do("click GemsTopic");
        Assert.True(Shown("GemsPanel"));
        Assert.False(Shown("MoneyPanel"));

        Do("click ShopButton");
        Assert.False(Shown("ShopPanel"));
        Assert.True(Shown("PlayButton"));
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Offer 2 costs 10 gems for 6000 cash, so 12 gems leave 2 and no insufficient panel appears.
    /// </summary>
    [Fact]
    public void TenGemsBuySixThousandCash()
    {
        PlayerPrefs.SetInt("gems", 12);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer2");

        Assert.Equal("6000", Money);
        Assert.Equal("2", Gems);
        Assert.Equal(6000, PlayerPrefs.GetInt("money"));
        Assert.Equal(2, PlayerPrefs.GetInt("gems"));
        Assert.False(Shown("InsufficientPanel"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void GemPacksGoToTheStoreWhichAnswersUnpaid()
    {
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click GemOffer1");
        Do("click GemOffer2");
        Do("click GemOffer3");
        Do("click RestoreButton");

        // Only the three gem packs reach the store, in click order. No purchase completes, so the
        // gem count stays 0 and no ad flag is saved.
        Assert.Equal(new[] { "offer_1", "offer_2", "offer_3" }, UnityPurchasing.Attempts);
        Assert.Equal("0", Gems);
        Assert.False(PlayerPrefs.HasKey("isAdsDisabled"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StoreSampleButtonsAskTheStore()
    {
        Load("MainMenuScene");
        Do("click BuyConsumableButton");
        Do("click BuyNonConsumableButton");
        Do("click BuySubscriptionButton");
        Do("click SampleRestoreButton");

        Assert.Equal(new[] { "consumable", "nonconsumable", "subscription" }, UnityPurchasing.Attempts);
        Assert.Equal("0", Gems);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Offer 1 is a rewarded video worth 500. The plain video button shows a video and pays
    /// nothing, so the recorded shows are the rewarded one and then the plain one.
    /// </summary>
    [Fact]
    public void RewardedVideoPaysFiveHundredAndPlainVideoShows()
    {
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer1");
        Assert.Equal("500", Money);
        Assert.Equal(500, PlayerPrefs.GetInt("money"));

        Do("click ShopButton");
        Do("click VideoButton");
        Assert.Equal(new[] { "rewardedVideo", "video" }, Video.Shown);
        Assert.Equal("500", Money);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AchievementsShowWhatMoneyUnlockedAndLeaderboardsShow()
    {
        // 24600 plus the 500 from the rewarded video gives 25100, which crosses 25000, so the
        // achievement screen prints full progress. The test below shows 24500 unlocks nothing.
        PlayerPrefs.SetInt("money", 24600);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer1");
        Do("click ShopButton");

        string shown = Printed("click AchievementsButton", "click LeaderboardButton");
        Assert.Contains("ACHIEVEMENT_ID_PLACEHOLDER progress 100", shown);
        Assert.Contains("[social] leaderboards: 0", shown);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SocialButtonsOpenTheStudioPages()
    {
        Load("MainMenuScene");
        Do("click FacebookButton");
        // Only the start of each opened address is checked.
        Assert.StartsWith("https://www.facebook.com/", Application.LastOpenedURL);
        Do("click YouTubeButton");
        Assert.StartsWith("https://www.youtube.com/", Application.LastOpenedURL);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ExitButtonQuitsFromTheMenu()
    {
        Load("MainMenuScene");
        Do("click ExitButton");

        Assert.True(Engine.QuitRequested);
        Assert.Empty(Engine.Errors);
    }

    // Settings

    [Fact]
    public void SavedSettingsComeBackAtTheNextStart()
    {
        Load("MainMenuScene");
        Do("click SettingsButton");
        Do("slide GlobalVolume 0.5");
        Do("slide MusicVolume 0.25");
        Do("slide FXVolume 0.75");
        // The saved volumes must come back both on the sliders and in the audio controller.
        Restart("MainMenuScene");

        Assert.Equal(0.5f, Slider("GlobalVolume"));
        Assert.Equal(0.25f, Slider("MusicVolume"));
        Assert.Equal(0.75f, Slider("FXVolume"));
        Assert.Equal(0.5f, AudioController.GlobalVolume);
        Assert.Equal(0.25f, AudioController.CategoryVolumes["Music"]);
        Assert.Equal(0.75f, AudioController.CategoryVolumes["Environment"]);
    }

    /// <summary>Plays the city with the tutorial done (pause button shown, fists saved) and opens the pause menu.</summary>
    static void PauseInTheCity()
    {
        // Tutorial step 5 shows the pause button, and only the fists are saved as available. No
        // traffic limits are written, so the scene's own values apply.
        PlayerPrefs.SetInt("tutorialCondition", 5);
        PlayerPrefsX.SetBoolArray("isAvailable", new[] { true, false, false, false, false, false, false, false, false });
        PlayerPrefsX.SetIntArray("bulletsCounter", new int[9]);
        Load("MainMenuScene");
        Do("click PlayButton");
        Do("click PauseButton");
    }

    [Fact]
    public void TrafficSlidersInTheCitySetAndSaveTheLimits()
    {
        PauseInTheCity();
        Do("click SettingsButton");
        // The value 5.4 is stored as the whole number 5. The car slider sets the parked car limit
        // too.
        Do("slide CarTraffic 5.4");
        Do("slide PedestrianTraffic 8");

        var traffic = Find<TrafficSystemManager>();
        Assert.Equal(5, traffic.maxCarSpawnLimit);
        Assert.Equal(5, traffic.maxParkedCarSpawnLimit);
        Assert.Equal(8, traffic.maxPedSpawnLimit);
        Assert.Equal(5, PlayerPrefs.GetInt("CarSpawnLimit"));
        Assert.Equal(5, PlayerPrefs.GetInt("ParkedCarSpawnLimit"));
        Assert.Equal(8, PlayerPrefs.GetInt("PedSpawnLimit"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASavedPedestrianLimitAloneLeavesTheCarLimitsAsTheSceneSetsThem()
    {
        PauseInTheCity();
        Do("click SettingsButton");
        // Only the pedestrian limit is saved. After leaving for the menu and playing again, the
        // car limits keep the scene's values of 6 and 4.
        Do("slide PedestrianTraffic 4");
        Do("click SettingsButton");
        Do("click ExitButton");
        Do("click PlayButton");
        Do("wait 0.1");

        var traffic = Find<TrafficSystemManager>();
        Assert.Equal(4, traffic.maxPedSpawnLimit);
        Assert.Equal(6, traffic.maxCarSpawnLimit);
        Assert.Equal(4, traffic.maxParkedCarSpawnLimit);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ResetSavingsForgetsMoneyAndSettings()
    {
        PlayerPrefs.SetInt("money", 900);
        Load("MainMenuScene");
        Do("click SettingsButton");
        Do("slide GlobalVolume 0.4");
        // Reset removes the saved money and volume keys, so after a restart the cash reads 0 and
        // the global volume is back to 1.
        Do("click ResetButton");
        Assert.False(PlayerPrefs.HasKey("money"));
        Assert.False(PlayerPrefs.HasKey("soundGlobal"));

        Restart("MainMenuScene");
        Assert.Equal("0", Money);
        Assert.Equal(1f, Slider("GlobalVolume"));
        Assert.Equal(1f, AudioController.GlobalVolume);
    }

    // Shop tabs

    [Fact]
    public void CityShopOffersPoliceAndWeaponTabs()
    {
        // The shop opened from the city's pause menu adds the police and weapon tabs, which the
        // menu's shop hides.
        PauseInTheCity();
        Do("click ShopButton");

        Assert.True(Shown("ShopPanel"));
        Assert.True(Shown("PoliceTopic"));
        Assert.True(Shown("WeaponTopic"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MenuMoneyTabShowsNoPolicePanel()
    {
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");

        Assert.True(Shown("MoneyPanel"));
        Assert.False(Shown("PolicePanel"));
        // With no police panel shown, pressing bribe must still log no error.
        Do("click BribeButton");
        Assert.Empty(Engine.Errors);
    }

    // Gems for cash

    [Fact]
    public void TooFewGemsShowTheInsufficientPanelAndChargeNothing()
    {
        // Offer 3 costs 15 gems, so 14 gems show the insufficient panel and change neither the
        // cash nor the gems.
        PlayerPrefs.SetInt("gems", 14);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer3");
        Assert.True(Shown("InsufficientPanel"));
        Assert.Equal("0", Money);
        Assert.Equal("14", Gems);

        Do("click CloseInsufficientButton");
        Assert.False(Shown("InsufficientPanel"));
    }

    [Fact]
    public void FifteenGemsBuyTwelveThousandCash()
    {
        // Exactly 15 gems buy offer 3 and leave none.
        PlayerPrefs.SetInt("gems", 15);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer3");

        Assert.Equal("12000", Money);
        Assert.Equal("0", Gems);
        Assert.False(Shown("InsufficientPanel"));
    }

    [Fact]
    public void NineGemsCannotBuyTheSmallOffer()
    {
        // Offer 2 needs 10 gems, so 9 gems are refused and the saved count is unchanged.
        PlayerPrefs.SetInt("gems", 9);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer2");

        Assert.True(Shown("InsufficientPanel"));
        Assert.Equal("0", Money);
        Assert.Equal(9, PlayerPrefs.GetInt("gems"));
    }

    // Paid gem packs

    [Fact]
    public void PaidGemPacksAddTheirGemsAndRemoveAdsForGood()
    {
        // The menu, the city and the menu are loaded in turn before the purchases complete.
        Load("MainMenuScene");
        Load("Blockburg");
        Load("MainMenuScene");
        // The packs add 20, 40 and 60 gems, giving 20, 60 and then 120. After any paid pack the
        // video button shows nothing, and after a restart no banner appears.
        UnityPurchasing.CompletePurchaseForTest("offer_1");
        Assert.Equal("20", Gems);
        UnityPurchasing.CompletePurchaseForTest("offer_2");
        Assert.Equal("60", Gems);
        UnityPurchasing.CompletePurchaseForTest("offer_3");
        Assert.Equal("120", Gems);
        Assert.Equal(120, PlayerPrefs.GetInt("gems"));
        Do("click VideoButton");
        Assert.Empty(Video.Shown);

        Restart("MainMenuScene");
        Assert.Equal("120", Gems);
        Assert.Empty(Advertisement.Banner.Shown);
    }

    // Ads

    [Fact]
    public void RemovedAdsShowNoBannerNoVideoAndPayNothing()
    {
        // With ads saved as disabled, the rewarded offer plays no video, so it pays nothing
        // either.
        PlayerPrefsX.SetBool("isAdsDisabled", true);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer1");
        Do("click ShopButton");
        Do("click VideoButton");

        Assert.Empty(Advertisement.Banner.Shown);
        Assert.Empty(Video.Shown);
        Assert.Equal("0", Money);
    }

    // Achievements

    [Fact]
    public void MoneyBelowTwentyFiveThousandUnlocksNothing()
    {
        // 24000 plus 500 is 24500, which is below 25000, so no achievement progress is reported.
        PlayerPrefs.SetInt("money", 24000);
        Load("MainMenuScene");
        Do("click ShopButton");
        Do("click MoneyTopic");
        Do("click MoneyOffer1");

        Assert.Equal("24500", Money);
        Assert.Empty(PlayGamesPlatform.AchievementProgress);
    }

    // Back and exit

    [Fact]
    public void BackKeyLeavesTheCityForTheMenuThenQuits()
    {
        Load("MainMenuScene");
        Do("click PlayButton");
        // Escape in the city loads the menu without quitting, and a second Escape in the menu
        // quits.
        Do("key Escape");
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Assert.False(Engine.QuitRequested);
        Assert.True(Shown("PlayButton"));

        Do("key Escape");
        Assert.True(Engine.QuitRequested);
    }
}
