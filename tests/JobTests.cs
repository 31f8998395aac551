/*
 * Checks each feature of the game from start to finish. Every test starts from the fresh scene and
 * save that GameTest gives it, drives the game with the player loop's text commands (wait, swipe,
 * click, type, resume) and reads the result back, either from the game objects or from the screen
 * dump through Shown. Cheat buttons on the debug panel, clicked through Debug, reach late states
 * quickly, and Restart checks what survives a new start on the same save. Shown keeps a text's
 * quotes, so a label showing 1 is compared to "\"1\"", and null means the object shows nothing.
 */
using System.Linq;
using OHM.UnityToolkit.Vibration;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>One test for each job of the game, through GameStart's scene and the loop's input.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void Job01_StartShowsFirstSectionOfLevelOneWithPricedUpgrades()
    {
        Do("wait 1");

        // A fresh save has player level 0, and the label shows level + 1, so it reads "1". Job07
        // and Job15 hold the same rule: level 2 shows as "3".
        Assert.Equal("\"0/2\"", Shown("Canvas/CoreGame/Progression/SectionCount"));
        Assert.Equal("\"1\"", Shown("Canvas/CoreGame/Level"));
        Assert.Equal("\"0\"", Shown("Canvas/CoreGame/Currency"));
        Assert.Equal(3, App.coreGame.instanceCont.GetComponentsInChildren<CleanableSurface>().Length);
        Assert.Equal("\"10\"", Shown("Canvas/CoreGame/Menus/Upgrades/UpgradeHandSize/Cost"));
        Assert.Equal("\"30\"", Shown("Canvas/CoreGame/Menus/Upgrades/UpgradeAutoCount/Cost"));
        // Job05 raises this hand size from 60 to a width of 80 with one upgrade, and the next
        // upgrade then costs 30.
        Assert.Equal("\"Hand size 60\"", Shown("Canvas/CoreGame/Menus/Upgrades/UpgradeHandSize/Value"));
    }

    [Fact]
    public void Job02_SwipingCleansTheWallAndACleanWallPaysAndMovesOn()
    {
        // The listener is added before any swipe, so every sticker cleaned on the way is counted
        // in the expected pay.
        int stickerRewards = 0;
        App.coreGame.onStickerCleaned.AddListener(s => stickerRewards += s.Def.rewards);
        // A row at y 1500 misses the wall, so nothing is cleaned. The next swipe runs across the
        // middle row and should clean 10 to 20%.
        Do("swipe 100 1500 300 1500");
        Assert.Equal(0f, Wall.CleanRatio);

        Do("swipe 400 960 680 960");
        Assert.InRange(Wall.CleanRatio, 0.1f, 0.2f);

        var first = Wall;
        CleanWall();

        Assert.True(first.Cleaned);
        Assert.NotSame(first, Wall);
        Assert.Equal(1, App.coreGame.CurrentSectionIdx);
        // A cleaned wall pays 10, and each sticker found on it adds its own reward. With stickers
        // worth 5 in total, for example, the currency would be 15.
        Assert.Equal(10 + stickerRewards, Currency);
        Assert.Equal(1, Count(SavedDataTUType.CURRENT_SECTION_IDX));
    }

    [Fact]
    public void Job03_CleaningOverAStickerPaysAndMarksItFound()
    {
        var sticker = Wall.GetComponentsInChildren<Sticker>()[0];
        var def = sticker.Def;

        // A tap is a swipe from the sticker's screen point to the same point, in one step.
        Tap(sticker.transform.position);
        Do("wait 1");

        Assert.True(sticker.Cleaned);
        Assert.Equal(def.rewards, Currency);
        Assert.Equal(new[] { def.ID }, Saved.foundStickers);
        Assert.Contains(def.ID, PlayerPrefs.GetString("SavedData"));
        var slot = Object.FindObjectOfType<UIStickers>().GetComponentsInChildren<UIStickerSlot>().Single(s => s.Def == def);
        Assert.Equal(0, slot.GetComponent<Animator>().GetInteger("state"));
        var building = Wall.bg.GetComponentsInChildren<BuildingSticker>().Single(b => b.name == "Building" + def.rarity);
        Assert.True(building.GetComponent<Animator>().GetBool("on"));
        // One sticker found out of the nine slots that Job10 counts gives 1/9, which is shown
        // rounded to 0.111.
        Assert.Equal("fill=0.111", Shown("Canvas/CoreGame/Menus/Collection/CompletionGauge"));
    }

    [Fact]
    public void Job04_AutoCleanersCleanAloneUntilTurnedOff()
    {
        // Rich sets the currency to 100000 (see Job15), which covers the auto-cleaner's cost of
        // 30.
        Debug("Rich");
        Do("click UpgradeAutoCount", "wait 3");

        Assert.Single(App.coreGame.instanceCont.GetComponentsInChildren<AutoCleaner>());
        Assert.True(Wall.CleanRatio > 0.02f);

        // Turning the toggle off removes the cleaners at once, so the clean ratio must not move
        // during the next two seconds, and the choice is saved.
        Do("click AutoCleanerToggle");
        float cleaned = Wall.CleanRatio;
        Do("wait 2");

        Assert.Empty(App.coreGame.instanceCont.GetComponentsInChildren<AutoCleaner>());
        Assert.Equal(cleaned, Wall.CleanRatio);
        Assert.False(Saved.autoCleanersEnabled);
    }

    [Fact]
    public void Job05_UpgradesPayAndRaiseWhenAffordable()
    {
        // With no currency the first click cannot pay the cost of 10, so the level stays at 0.
        Do("click UpgradeHandSize");
        Assert.Equal(0, Count(SavedDataTUType.HAND_CLEAN_SIZE_LEVEL));

        Debug("Rich");
        Do("click UpgradeHandSize", "wait 1");

        Assert.Equal(1, Count(SavedDataTUType.HAND_CLEAN_SIZE_LEVEL));
        Assert.Equal(100000 - 10, Currency);
        Assert.Equal(80, App.coreGame.GetComponentInChildren<HandCleaner>().Width);
        Assert.Equal("\"30\"", Shown("Canvas/CoreGame/Menus/Upgrades/UpgradeHandSize/Cost"));
    }

    [Fact]
    public void Job06_AFreeUpgradeAfterARewardedVideoWhenNoneIsAffordable()
    {
        // After six seconds with nothing affordable, exactly one of the possible free upgrades
        // must be offered. Single fails on zero or on several.
        Do("wait 6");

        var free = App.coreGame.def.possibleFreeUpgrades.Single(App.IsUpgradeFree);
        var button = Object.FindObjectOfType<UICoreGame>().GetComponentsInChildren<UIUpgradeButton>().Single(b => b.type == free);
        Assert.True(button.GetComponent<Animator>().GetBool("free"));

        // The stub's rewarded video always completes, so the upgrade is granted and no currency is
        // spent.
        Do("click " + button.name);

        Assert.Equal(1, Count(free));
        Assert.Equal(0, Currency);
        Assert.Contains("Ad: rewarded video", output.ToString());
        Assert.False(App.IsUpgradeFree(free));
    }

    [Fact]
    public void Job07_LevelUpWithPopupDoubleAndLeaderboardThenAutoLevelUpCohort()
    {
        // NextLevel takes the level from 0 to 1 before the level-up, which is why the popup shows
        // "2" to "3".
        Debug("NextLevel", "CanLevelUp");
        Do("click LevelUp", "wait 1");

        Assert.Equal("\"2\"", Shown("Canvas/LevelUpPopup/LevelBefore"));
        Assert.Equal("\"3\"", Shown("Canvas/LevelUpPopup/LevelAfter"));
        // No count is shown for new surfaces or stickers, so this level-up brings neither of them.
        Assert.Equal("\"150\"", Shown("Canvas/LevelUpPopup/Currency"));
        Assert.Null(Shown("Canvas/LevelUpPopup/NewSurfaces/Count"));
        Assert.Null(Shown("Canvas/LevelUpPopup/NewStickers/Count"));

        // Double pays the popup's 150 twice, which gives 300.
        Do("click Double", "wait 1");

        Assert.Null(Shown("Canvas/LevelUpPopup/Currency"));
        Assert.Equal(2, App.GetPlayerLevel());
        Assert.Equal(300, Currency);
        Assert.Equal(0, App.coreGame.CurrentSectionIdx);
        // The leaderboard gets the shown level, 3, not the stored level, 2.
        Assert.Equal(3, ((Local)Social.Active).Scores["level_leaderboard"]);

        // With the Auto_Level_Up cohort, making a level-up possible is enough: the ticket popup
        // opens without a LevelUp click, going from level 2 to the shown "4".
        Do("click DebugToggle", "click Auto_Level_Up", "click CanLevelUp", "click DebugToggle", "wait 1");

        Assert.Equal("\"4\"", Shown("Canvas/LevelUpTicketPopup/LevelAfter"));
    }

    [Fact]
    public void Job08_ANewCityComesWithAScratchTicketThenTheCoreRestartsThere()
    {
        // From level 0 the level-up leads to a new city, so the ticket popup and its transition
        // wall come up in place of the plain popup.
        Debug("CanLevelUp");
        Do("click LevelUp", "wait 1");

        Assert.Equal("\"Station\"", Shown("Canvas/LevelUpTicketPopup/Destination"));
        Assert.Equal("\"Station\"", Shown("Canvas/LevelUpTicketPopup/NewSurfaces/Slots/SurfaceSlot(Clone)/Title"));
        Assert.Equal(3, Object.FindObjectOfType<UILevelUpPopup>().GetComponentsInChildren<UIStickerSlot>().Length);
        Assert.Null(Shown("Canvas/LevelUpTicketPopup/Collect"));
        Assert.True(App.coreGame.IsTransition);

        // Rows 50 pixels apart, eight of them, are enough to clean the ticket wall, and only then
        // is Collect shown.
        CleanWall(50);
        Assert.Equal("\"Collect\"", Shown("Canvas/LevelUpTicketPopup/Collect"));

        // Collecting ends the transition and restarts the core on Station with three sections and
        // the popup's 100 currency.
        Do("click Collect", "wait 1");

        Assert.Equal(1, App.GetPlayerLevel());
        Assert.Equal(100, Currency);
        Assert.False(App.coreGame.IsTransition);
        Assert.Equal("Station", App.coreGame.CurrentSurfaceDef.title);
        Assert.Equal("\"0/3\"", Shown("Canvas/CoreGame/Progression/SectionCount"));
    }

    [Fact]
    public void Job09_OfflineEarningsOnStartCollectAndDouble()
    {
        // TestIdle takes effect on the next start, which Restart provides on the same save.
        Debug("TestIdle");
        Restart();
        Do("wait 1");

        Assert.Equal("\"Offline earnings\"", Shown("Canvas/RewardsPopup/Reason"));
        // The 480 offline earnings are doubled to 960 when Double is clicked.
        Assert.Equal("\"480\"", Shown("Canvas/RewardsPopup/Currency"));

        Do("click Double", "wait 1");

        Assert.Null(Shown("Canvas/RewardsPopup/Currency"));
        Assert.Equal(960, Currency);
        Assert.False(App.idleController.ShouldGiveIdleRewards());
    }

    [Fact]
    public void Job10_CollectionShowsStickersSurfacesAndTheCityPopup()
    {
        Do("click CollectionTab");
        var surfaces = Object.FindObjectOfType<UISurfaces>().GetComponentsInChildren<UISurfaceSlot>();

        Assert.Equal(9, Object.FindObjectOfType<UIStickers>().GetComponentsInChildren<UIStickerSlot>().Length);
        // The three surface slots' animator states are checked in order: the first is 0 and the
        // other two are 2.
        Assert.Equal(new[] { 0, 2, 2 }, surfaces.Select(s => s.GetComponent<Animator>().GetInteger("state")));

        Do("click Harbour");
        Assert.Equal("\"Harbour\"", Shown("Canvas/CityPopup/CityName"));
        Assert.Null(Shown("Canvas/CityPopup/Locked"));
        Assert.Equal(3, Object.FindObjectOfType<UICityPopup>().GetComponentsInChildren<UIStickerSlot>().Length);

        // The city after Harbour is locked, so its name is masked and Locked is shown.
        Do("click Next");
        Assert.Equal("\"????\"", Shown("Canvas/CityPopup/CityName"));
        Assert.Equal("\"Locked\"", Shown("Canvas/CityPopup/Locked"));

        // Two Prev clicks from the locked city pass Harbour and land on another locked city, which
        // is checked for its unlock level.
        Do("click Prev", "click Prev");
        Assert.Equal("\"????\"", Shown("Canvas/CityPopup/CityName"));
        Assert.Equal("\"4\"", Shown("Canvas/CityPopup/Locked/LockedLevel"));

        Do("click Close");
        Assert.Null(Shown("Canvas/CityPopup/CityName"));
    }

    [Fact]
    public void Job11_NoAdsPurchaseIsDeclinedAndRestoreGivesNothing()
    {
        // The stub store declines every purchase, so the popup goes straight to Failed and never
        // shows Waiting or Success.
        Do("click NoAds");

        Assert.Equal("\"Purchase failed\"", Shown("Canvas/IapPopup/Failed"));
        Assert.Null(Shown("Canvas/IapPopup/Waiting"));
        Assert.Null(Shown("Canvas/IapPopup/Success"));

        // Restore finds nothing, so premium stays off and the NoAds button is still shown.
        Do("click Close", "click RestorePurchase");

        Assert.Null(Shown("Canvas/IapPopup/Failed"));
        Assert.False(VoodooSauce.IsPremium());
        Assert.Equal("\"NoAds\"", Shown("Canvas/CoreGame/TopButtons/NoAds"));
    }

    [Fact]
    public void Job12_VibrationToggleIsSaved()
    {
        // Vibration must be off before the swipe so that the count of vibrations stays at 0.
        Do("click VibrationToggle");
        Assert.False(VibrationManager.Enabled);

        Do("swipe 400 960 680 960");
        Assert.Equal(0, VibrationManager.Count);

        Restart();
        // "[ ]" is how the screen shows a toggle that is off. The setting survives the restart.
        Assert.Equal("[ ]", Shown("Canvas/CoreGame/VibrationToggle"));
        Assert.False(VibrationManager.Enabled);

        Do("click VibrationToggle", "swipe 400 960 680 960");
        Assert.True(VibrationManager.Count > 0);
    }

    [Fact]
    public void Job13_LeaderboardButtonShowsTheLeaderboard()
    {
        Do("click Leaderboard");

        Assert.Contains("Leaderboard: no score", output.ToString());

        App.socialController.ReportAchievement("first_wall", 100);
        Assert.Equal(100, ((Local)Social.Active).Progress["first_wall"]);
    }

    [Fact]
    public void Job14_DebugPanelOverridesSurfaceCohortColourAndUi()
    {
        // Station 2 is a single button name that contains a space.
        Do("click DebugToggle", "click Station 2");
        Assert.Equal("Station", App.coreGame.CurrentSurfaceDef.title);

        Do("click Ads_60_60_999");
        Assert.Equal("Ads_60_60_999", VoodooSauce.GetPlayerCohort());
        Assert.EndsWith("A/B Cohort : Ads_60_60_999\"", Shown("Canvas/Debug/Infos"));

        // A valid hex code sets the camera's background colour.
        Do("type BgHex #FF0000");
        Assert.Equal("camera size=9.6 bg=#FF0000", Shown("Main Camera"));
        // An invalid code such as #GG0000 must leave the last colour in place.
        Do("type BgHex #GG0000");
        Assert.Equal("camera size=9.6 bg=#FF0000", Shown("Main Camera"));

        // ToggleUi hides the game UI, and ToggleToggleVisible hides the DebugToggle button itself.
        Do("click ToggleFingerTracking", "click ToggleToggleVisible", "click ToggleUi");
        Assert.Null(Shown("Canvas/CoreGame/Currency"));
        Assert.Null(Shown("Canvas/DebugToggle"));
        // Index 0 is the component's own RectTransform, so index 1 is the first child, the finger
        // marker.
        var finger = Object.FindObjectOfType<DebugFingerTracking>().GetComponentsInChildren<RectTransform>(true)[1];
        Assert.False(finger.gameObject.activeSelf);
        // The marker's anchor is the touch as a fraction of the screen: on a 1080 by 1920 screen,
        // 108/1080 and 192/1920 both give 0.1.
        Do("swipe 108 192 108 192 1");
        Assert.Equal(new Vector2(0.1f, 0.1f), finger.anchorMin);
    }

    [Fact]
    public void Job15_Cheats()
    {
        // The panel stays open, so the cheats below are clicked one after another, and each step
        // builds on the state left by the one before.
        Do("click DebugToggle", "click Rich");
        Assert.Equal(100000, Currency);
        Do("click Poor");
        Assert.Equal(0, Currency);

        Do("click NextLevel");
        Assert.Equal(1, App.GetPlayerLevel());
        Do("click CanLevelUp");
        Assert.True(App.CanLevelUp());
        Do("click CanLevelUpNext");
        Assert.Equal(App.coreGame.CurrentLevel.sectionCount - 1, App.coreGame.CurrentSectionIdx);

        Do("click ShowTransition");
        Assert.True(App.coreGame.IsTransition);

        // resume makes the idle rewards show without a restart.
        Do("click TestIdle", "resume", "wait 1");
        Assert.Equal("\"480\"", Shown("Canvas/RewardsPopup/Currency"));
        Do("click Collect", "wait 1");

        VoodooSauce.EnablePremium();
        Do("click DisablePremium");
        Assert.False(VoodooSauce.IsPremium());

        // ResetData clears currency, level and any transition.
        Do("click ResetData", "wait 1");
        Assert.Equal(0, Currency);
        Assert.Equal(0, App.GetPlayerLevel());
        Assert.False(App.coreGame.IsTransition);
    }

    [Fact]
    public void Job16_ProgressIsSavedAndRestoredOnTheNextStart()
    {
        // Cleaning the first wall also finds stickers, and their IDs are compared after the
        // restart.
        CleanWall();
        Debug("Rich");
        Do("click UpgradeSectionRewards");
        int currency = Currency;
        var found = Saved.foundStickers.ToArray();

        Restart();
        Do("wait 1");

        Assert.Equal(currency, Currency);
        Assert.Equal($"\"{currency}\"", Shown("Canvas/CoreGame/Currency"));
        Assert.Equal(1, App.coreGame.CurrentSectionIdx);
        Assert.Equal(1, Count(SavedDataTUType.SECTION_REWARDS_LEVEL));
        Assert.Equal(found, Saved.foundStickers);
    }

    [Fact]
    public void Job17_InterstitialsArePacedByCohortAndSkippedUnderARewardPopup()
    {
        // Waiting 41 seconds meets the first-delay condition of the interstitial pacing before any
        // wall is cleaned.
        Do("wait 41");
        CleanWall();
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("Ad: interstitial"));
        // The second wall comes too soon after the first ad, so there is still just one.
        CleanWall();
        Assert.Single(output.ToString().Split('\n'), l => l.StartsWith("Ad: interstitial"));

        Restart();
        // Under the Ads_60_60_999 cohort, no interstitial shows at 41 seconds.
        Debug("Ads_60_60_999");
        Do("wait 41");
        CleanWall();
        Assert.DoesNotContain("Ad: interstitial", output.ToString());

        // While the rewards popup is open, cleaning a wall must not show an interstitial, even
        // though the time has now passed 60 seconds.
        Debug("TestIdle");
        Do("resume", "wait 20");
        Assert.NotNull(Shown("Canvas/RewardsPopup/Currency"));
        CleanWall();
        Assert.DoesNotContain("Ad: interstitial", output.ToString());

        // Once the popup is collected, the next clean wall shows the ad.
        Do("click Collect");
        CleanWall();
        Assert.Contains("Ad: interstitial", output.ToString());
    }

    [Fact]
    public void Job18_CameraAndMarginsFitTheScreen()
    {
        // The camera's orthographic size is compared to 3 decimal places and the corner point to
        // 1.
        Assert.Equal(9.6f, Camera.main.orthographicSize, 3);
        var safeArea = Object.FindObjectOfType<WideMargins>().GetComponent<RectTransform>();
        Assert.Equal(0f, safeArea.offsetMin.y);
        Assert.Equal(0f, safeArea.offsetMax.y);
        // Pixel (0, 0) of the wall must land at screen point 390, 760, so the wall sits in the
        // band that CleanWall swipes.
        var corner = Camera.main.WorldToScreenPoint(Wall.PixelToWorldPos(0, 0));
        Assert.Equal(390f, corner.x, 1);
        Assert.Equal(760f, corner.y, 1);
    }
}
