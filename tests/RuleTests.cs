/*
 * xUnit tests that check game rules by driving the app through text commands such as "click",
 * "wait" and "pause", switching on named debug presets, and then asserting on saved data,
 * currency, on-screen text and logged ad events. The first test reads level definitions directly,
 * and the others go through the running game. None of the commands or presets is defined here;
 * their effects are inferred only from what each test asserts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void LevelDefinitionsGoOnPastTheEndOfTheirLists()
    {
        var def = App.coreGame.def;

        // Costs past level 2 are expected to rise by 40 per level, so level 4 costs 60 + 2 × 40 =
        // 140.
        Assert.Equal(60, def.GetLevelCost(SavedDataTUType.HAND_CLEAN_SIZE_LEVEL, 2).count);
        Assert.Equal(60 + 2 * 40, def.GetLevelCost(SavedDataTUType.HAND_CLEAN_SIZE_LEVEL, 4).count);
        // Level 5 is expected to be three steps of 10 above 100, which gives 130.
        Assert.Equal(100 + 3 * 10f, ((UpgradableFloat)def.GetLevel(SavedDataTUType.HAND_CLEAN_SIZE_LEVEL, 5)).value);
        Assert.Equal(2 + 2 * 0.25f, ((UpgradableFloat)def.GetLevel(SavedDataTUType.AUTO_CLEAN_SPEED_LEVEL, 4)).value);
        Assert.Equal(4 + 2, def.GetGlobalLevel(5).sectionCount);
        Assert.Equal(150 + 3 * 50, def.GetLevelReward(5).count);
        // Exactly two surfaces, in this order, are expected to be new between levels 0 and 3, and
        // none between levels 1 and 2.
        Assert.Equal(new[] { "Station", "Tower" }, def.GetNewSurfaces(0, 3).Select(s => s.title));
        Assert.Empty(def.GetNewSurfaces(1, 2));
    }

    [Fact]
    public void AMaxedUpgradeCannotRise()
    {
        Debug("Rich");
        // Three clicks should reach count level 3 and spawn one AutoCleaner per level.
        Do("click UpgradeAutoCount", "click UpgradeAutoCount", "click UpgradeAutoCount", "wait 1");
        Assert.Equal(3, Count(SavedDataTUType.AUTO_CLEAN_COUNT_LEVEL));
        Assert.Equal(3, App.coreGame.instanceCont.GetComponentsInChildren<AutoCleaner>().Length);
        int currency = Currency;

        // A fourth click must change neither the level nor the currency.
        Do("click UpgradeAutoCount");

        Assert.Equal(3, Count(SavedDataTUType.AUTO_CLEAN_COUNT_LEVEL));
        Assert.Equal(currency, Currency);
        // The fourth upgrade button must not be marked ready once its upgrade is maxed.
        Assert.False(Object.FindObjectOfType<UICoreGame>().GetComponentsInChildren<UIUpgradeButton>()[3].GetComponent<Animator>().GetBool("ready"));
    }

    [Fact]
    public void AFreeUpgradeIsDrawnOnlyAfterTheDelayWithNothingAffordableAndGoesWhenSomethingIs()
    {
        Do("wait 4");
        Assert.DoesNotContain(App.coreGame.def.possibleFreeUpgrades, App.IsUpgradeFree);

        // No free upgrade is offered at 4 seconds, but one is by 6 seconds.
        Do("wait 2");
        Assert.Contains(App.coreGame.def.possibleFreeUpgrades, App.IsUpgradeFree);

        Debug("Rich");
        // Becoming rich removes the offer at once, and it stays gone for the next 10 seconds.
        Assert.DoesNotContain(App.coreGame.def.possibleFreeUpgrades, App.IsUpgradeFree);
        Do("wait 10");
        Assert.DoesNotContain(App.coreGame.def.possibleFreeUpgrades, App.IsUpgradeFree);
    }

    [Fact]
    public void IdleRewardsWaitForTheMinimumDurationAndAreDoubledOnce()
    {
        Do("pause", "resume", "wait 1");
        // Without the TestIdle preset, pausing and resuming shows no rewards popup.
        Assert.Null(Shown("Canvas/RewardsPopup/Currency"));

        Debug("TestIdle");
        Do("pause", "resume", "wait 1");
        Assert.Equal("\"480\"", Shown("Canvas/RewardsPopup/Currency"));

        // Doubling is requested twice, yet collecting must pay 480 × 2 = 960 and not 480 × 4.
        App.DoubleIdleRewards(ok => { });
        App.DoubleIdleRewards(ok => { });
        Do("click Collect", "wait 1");

        Assert.Equal(960, Currency);
    }

    [Fact]
    public void AStickerIsFoundOnlyOnceButPaysEachTime()
    {
        var sticker = Wall.GetComponentsInChildren<Sticker>()[0];
        int found = 0;
        App.onNewStickerFound.AddListener(s => found++);

        // Cleaning the same sticker twice should raise the found event and store the sticker once,
        // but pay its reward both times.
        App.coreGame.onStickerCleaned.Invoke(sticker);
        App.coreGame.onStickerCleaned.Invoke(sticker);

        Assert.Equal(1, found);
        Assert.Single(Saved.foundStickers);
        Assert.Equal(2 * sticker.Def.rewards, Currency);
    }

    [Fact]
    public void ACompletedNoAdsPurchaseMakesThePlayerPremium()
    {
        Do("click NoAds");

        App.OnPurchaseComplete("no_ads");

        Assert.Equal("\"Thank you!\"", Shown("Canvas/IapPopup/Success"));
        Assert.Null(Shown("Canvas/IapPopup/Failed"));
        Assert.True(VoodooSauce.IsPremium());
        Assert.Null(Shown("Canvas/CoreGame/TopButtons/NoAds"));
        Assert.Contains("Ad: banner hidden", output.ToString());

        // After 41 seconds and a cleaned wall, no interstitial must be logged, and a restart must
        // not show the banner again.
        Do("click Close", "wait 41");
        CleanWall();
        Assert.DoesNotContain("Ad: interstitial", output.ToString());
        Restart();
        Assert.DoesNotContain("Ad: banner shown", output.ToString());
    }

    [Fact]
    public void ADoubledLevelUpRewardLeavesTheNextRewardsAsTheyWere()
    {
        Debug("NextLevel", "CanLevelUp");
        Do("click LevelUp", "wait 1", "click Double", "wait 1");
        Assert.Equal(300, Currency);

        Debug("CanLevelUp");
        Do("click LevelUp", "wait 1");

        // Doubling the earlier reward must not carry over, so the next pending reward stays at
        // 200.
        Assert.Equal(200, App.PendingLevelUp.rewards.count);
    }
}
