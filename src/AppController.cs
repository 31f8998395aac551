/*
 * Coordinates the game. Core-game cleaning events become currency and section progress, upgrades
 * are bought with currency or after a rewarded video, and level-ups are staged in PendingLevelUp
 * before ApplyLevelUp commits them. Each change writes savedDataController.SavedData, calls
 * SaveData, refreshes CurrentLevelsHandler where levels matter and fires UnityEvents for
 * listeners. Awake builds the levels handler and wires listeners; Start applies ad conditions and
 * the faster core definition, then resets the game and idle setup. Update polls each frame to
 * grant or withdraw a free upgrade offer, and IAP results arrive through IPurchaseDelegate.
 */
using System;
using System.Collections.Generic;
using OHM.UnityToolkit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

/// <summary>
/// Staged level-up: levels before and after, the reward to grant, and a flag that stops a second
/// doubling.
/// </summary>
public class LevelUp
{
    public int prevLevel;
    public int newLevel;
    public SavedDataTU rewards;
    public bool doubled;
}

/// <summary>
/// Callbacks that AppController receives once registered with VoodooSauce.RegisterPurchaseDelegate;
/// each one updates IapReady or fires IAP events.
/// </summary>
public interface IPurchaseDelegate
{
    void OnInitializeSuccess();
    void OnInitializeFailure(InitializationFailureReason reason);
    void OnPurchaseComplete(string productId);
    void OnPurchaseFailure(string productId, PurchaseFailureReason reason);
}

public class AppController : MonoBehaviour, IPurchaseDelegate
{
    public CoreController coreGame;
    public SavedDataController savedDataController;
    public IdleController idleController;
    public SocialController socialController;
    
    [SerializeField] private CoreGameDef defaultCoredef;
    [SerializeField] private CoreGameDef fasterCoredef;

    [Space]
    public MetaDef metaDef;

    /// <summary>
    /// Fired after a successful upgrade with the upgraded stat type; AnalyticsController listens to
    /// it.
    /// </summary>
    public class UpgradeStat : UnityEvent<SavedDataTUType>
    {
    }

    [HideInInspector]
    public UpgradeStat onUpgradeStat = new UpgradeStat();

    [HideInInspector]
    public UnityEvent onGameExited;
    [HideInInspector]
    public UnityEvent onGameResult;

    [HideInInspector]
    public UnityEvent onCurrenciesChanged;
    [HideInInspector]
    public UnityEvent onUpgradesChanged;

    [HideInInspector]
    public UnityEvent onLevelChanged;

    [HideInInspector]
    public UnityEvent onIapUpdated;
    [HideInInspector]
    public UnityEvent onIapStarted;
    [HideInInspector]
    public UnityEvent onIapSuccess;

    /// <summary>
    /// Carries the amount gained and a transform; sticker rewards pass the sticker's transform,
    /// while section, level-up and idle rewards pass null.
    /// </summary>
    public class GainCurrencyEvent : UnityEvent<int, Transform>
    {
    }

    [HideInInspector]
    public GainCurrencyEvent onGainCurrency = new GainCurrencyEvent();

    public class StickerFoundEvent : UnityEvent<StickerDefScript>
    {
    }

    [HideInInspector]
    public StickerFoundEvent onNewStickerFound = new StickerFoundEvent();

    public class PurchaseFailedEvent : UnityEvent<PurchaseFailureReason>
    {
    }

    [HideInInspector]
    public PurchaseFailedEvent onIapFailed = new PurchaseFailedEvent();


    /// <summary>
    /// Set by InitLevelUp, possibly doubled by DoubleLevelUp, consumed and cleared by ApplyLevelUp;
    /// null while nothing is staged.
    /// </summary>
    public LevelUp PendingLevelUp { get; private set; }

    public LevelsHandler CurrentLevelsHandler { get; private set; }

    /// <summary>
    /// Runs before Start, so CurrentLevelsHandler exists before any reset. The cleaning listeners
    /// route core-game events into the reward methods below.
    /// </summary>
    public void Awake()
    {
        VoodooSauce.RegisterPurchaseDelegate(this);

        // Built from the definition present at Awake; InitAbTests later swaps coreGame.def, and
        // every refresh passes the current def to RefreshAll.
        CurrentLevelsHandler = new LevelsHandler(coreGame.def);
        UpdateCurrentLevelsHandler();

        Application.targetFrameRate = 60;

        idleController.onRewardsGivenEvent.AddListener(OnIdleRewards);

        coreGame.onSectionCleaned.AddListener(OnSectionCleaned);
        coreGame.onStickerCleaned.AddListener(OnStickerCleaned);
        coreGame.onTransitionCleaned.AddListener(OnTransitionCleaned);
    }

    /// <summary>
    /// Resumes the core game at the saved player level and saved section index; ResetNewLevel
    /// starts at section 0 instead.
    /// </summary>
    public void Reset()
    {
        coreGame.Reset(GetPlayerLevel(), savedDataController.SavedData.inventory.GetCount(SavedDataTUType.CURRENT_SECTION_IDX),
            CurrentLevelsHandler, IsAutoCleanersOn());
        VoodooSauce.OnGameStarted();
    }

    public void ResetNewLevel()
    {
        coreGame.Reset(GetPlayerLevel(), 0, CurrentLevelsHandler, IsAutoCleanersOn());
        VoodooSauce.OnGameStarted();
    }
    
    /// <summary>
    /// The cohort string selects the interstitial display conditions, and any other cohort gets the
    /// 40/40/999 set. coreGame.def becomes fasterCoredef whatever the cohort is.
    /// </summary>
    private void InitAbTests()
    {
        if (VoodooSauce.GetPlayerCohort() == "Ads_60_60_999")
        {
            VoodooSauce.SetInterstitialAdsDisplayConditions(60, 60, 999);
        }
        else
        {
            VoodooSauce.SetInterstitialAdsDisplayConditions(40, 40, 999);
        }
        
        coreGame.def = fasterCoredef;
    }

    public void Start()
    {
        // Must come before Reset and UpdateIdle so that both read fasterCoredef's values.
        InitAbTests();
        Reset();
        UpdateIdle();
    }

    public void Update()
    {
        // Polled every frame because the free offer depends on elapsed time and on whether
        // anything has become affordable.
        UpdateFreeUpgrade();
    }

    public void Quit()
    {
        Reset();
        onGameExited.Invoke();
    }

    /// <summary>
    /// The reward is the section-rewards level's float value truncated to int, so 12.7 gives 12.
    /// The saved section index is set to the current index plus one, so a later Reset resumes at
    /// the next section.
    /// </summary>
    void OnSectionCleaned()
    {
        var rewards = (int) CurrentLevelsHandler.GetTypedLevel<UpgradableFloat>(coreGame.def.sectionRewardsLevels).levelDef.value;

        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, rewards);
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.CURRENT_SECTION_IDX, coreGame.CurrentSectionIdx + 1);
        savedDataController.SaveData();

        // Refreshed after saving so that affordability checks see the new balance.
        UpdateCurrentLevelsHandler();

        onCurrenciesChanged.Invoke();
        onGainCurrency.Invoke(rewards, null);
        
        // A start immediately followed by a finish with score 0 reports each cleaned section to
        // the service as one finished game.
        VoodooSauce.OnGameStarted();
        VoodooSauce.OnGameFinished(0);
    }

    void OnTransitionCleaned()
    {
    }

    /// <summary>
    /// Returns false when the stat has no levels definition, when a positive maxLevel is reached
    /// (maxLevel 5 blocks levelIdx 5 and above; 0 or less means no cap), or when a paid upgrade's
    /// cost is not covered. Free upgrades skip only the cost check.
    /// </summary>
    public bool CanUpgrade(BaseLevelHandler level, bool free)
    {
        var def = coreGame.def.GetLevelsDef(level.type);
        if (def == null)
        {
            return false;
        }
        
        if (def.maxLevel > 0 && level.levelIdx >= def.maxLevel)
        {
            return false;
        }

        if (!free && !savedDataController.SavedData.inventory.HasCost(GetLevelCost(level)))
        {
            return false;
        }

        return true;
    }

    public SavedDataTU GetLevelCost(BaseLevelHandler level)
    {
        return coreGame.def.GetLevelCost(level.type, level.levelIdx);
    }

    /// <summary>
    /// A paid upgrade deducts its cost, while a free one consumes the current offer instead. In
    /// both cases the stat's saved count goes up by one and is saved. Returns false with no side
    /// effects when CanUpgrade refuses.
    /// </summary>
    bool Upgrade(SavedDataTUType type, bool free)
    {
        BaseLevelHandler level = CurrentLevelsHandler.GetLevel(type);
        if (CanUpgrade(level, free))
        {
            if (!free)
            {
                savedDataController.SavedData.inventory.PayCost(GetLevelCost(level));
            }
            else
            {
                currentFreeUpgrade = null;
            }

            savedDataController.SavedData.inventory.AddReward(level.type, 1);
            savedDataController.SaveData();

            UpdateCurrentLevelsHandler();

            onCurrenciesChanged.Invoke();
            onUpgradesChanged.Invoke();
            
            onUpgradeStat.Invoke(type);

            // These read CurrentLevelsHandler, so they must follow its refresh above.
            UpdateCoreUpgrades();
            UpdateIdle();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Applies the offer without a video; it logs and does nothing when the type is not the current
    /// free offer.
    /// </summary>
    public void UpgradeFree(SavedDataTUType type)
    {
        if (!IsUpgradeFree(type))
        {
            Debug.LogError("Trying to upgrade for free whereas not current free upgrade");
            return;
        }

        Upgrade(type, true);
    }

    /// <summary>
    /// For the offered stat, the upgrade happens only if the rewarded video completes, and the
    /// callback receives the video result rather than Upgrade's. Otherwise a paid upgrade runs at
    /// once and the callback gets its success.
    /// </summary>
    public void TryUpgrade(SavedDataTUType type, Action<bool> callback)
    {
        if (IsUpgradeFree(type))
        {
            VoodooSauce.ShowRewardedVideo(complete =>
            {
                if (complete)
                {
                    Upgrade(type, true);
                }

                callback(complete);
            });
        }
        else
        {
            bool success = Upgrade(type, false);
            callback(success);
        }
    }

    /// <summary>
    /// Re-derives every stat level from the current core def and saved inventory; call this after
    /// any inventory change that affects levels or costs.
    /// </summary>
    public void UpdateCurrentLevelsHandler()
    {
        CurrentLevelsHandler.RefreshAll(coreGame.def, savedDataController.SavedData.inventory);
    }

    public void UpdateCoreUpgrades()
    {
        coreGame.UpdateUpgrades(CurrentLevelsHandler, IsAutoCleanersOn());
    }

    /// <summary>
    /// Unlike Upgrade, this neither refreshes the levels handler nor fires events, so
    /// CurrentLevelsHandler keeps the old value until the next UpdateCurrentLevelsHandler.
    /// </summary>
    public void SetLevel(SavedDataTUType levelType, int level)
    {
        savedDataController.SavedData.inventory.SetCount(levelType, level);
        savedDataController.SaveData();
    }

    /// <summary>
    /// Picks uniformly because the integer Random.Range excludes its upper bound, so Count itself
    /// is never an index. Requires a non-empty possibleFreeUpgrades list.
    /// </summary>
    void DrawFreeUpgrade()
    {
        currentFreeUpgrade = coreGame.def.possibleFreeUpgrades[UnityEngine.Random.Range(0, coreGame.def.possibleFreeUpgrades.Count)];
    }

    /// <summary>
    /// Matches against currentFreeUpgrade, which is null while no offer is active.
    /// </summary>
    public bool IsUpgradeFree(SavedDataTUType type)
    {
        return type == currentFreeUpgrade;
    }

    /// <summary>
    /// The stat offered for free, or null. DrawFreeUpgrade sets it; a free Upgrade clears it, and
    /// so does a paid upgrade becoming affordable.
    /// </summary>
    private SavedDataTUType currentFreeUpgrade = null;

    /// <summary>
    /// Time.time when nothing was last found affordable, or -1 while no wait is running.
    /// </summary>
    private float noUpgradeTime = -1;

    /// <summary>
    /// Does nothing below freeUpgradeMinLevel. If no stat is affordable and no offer exists, a wait
    /// starts, and once the wait exceeds freeUpgradeMinDelay with a rewarded video available, an
    /// offer is drawn. For example, with a delay of 30 and a wait starting at Time.time 100, the
    /// offer appears on the first frame after 130 that has a video ready. If something becomes
    /// affordable, any offer is withdrawn.
    /// </summary>
    public void UpdateFreeUpgrade()
    {
        if (GetPlayerLevel() < coreGame.def.freeUpgradeMinLevel)
        {
            return;
        }
        
        bool hasUpgrade = false;

        foreach (var levelsHandler in CurrentLevelsHandler.levelsHandlers)
        {
            // Uses free = false, so maxed stats and unaffordable stats both count as unavailable.
            if (CanUpgrade(levelsHandler, false))
            {
                hasUpgrade = true;
                break;
            }
        }

        if (!hasUpgrade && currentFreeUpgrade == null)
        {
            if (noUpgradeTime == -1)
            {
                noUpgradeTime = Time.time;
            }
            
            float waitDuration = Time.time - noUpgradeTime;

            if (VoodooSauce.IsRewardedVideoAvailable() && waitDuration > coreGame.def.freeUpgradeMinDelay)
            {
                noUpgradeTime = -1;

                DrawFreeUpgrade();
                onUpgradesChanged.Invoke();
            }
        }
        else if (hasUpgrade && currentFreeUpgrade != null)
        {
            noUpgradeTime = -1;
            currentFreeUpgrade = null;
            onUpgradesChanged.Invoke();
        }
        else if (hasUpgrade && noUpgradeTime != -1)
        {
            noUpgradeTime = -1;
        }
    }

    public int GetCurrentLevel()
    {
        return savedDataController.SavedData.inventory.GetCount(SavedDataTUType.PLAYER_LEVEL);
    }

    public int GetNextLevel()
    {
        return GetCurrentLevel() + 1;
    }

    /// <summary>
    /// Raises the saved player level without ApplyLevelUp's section check, rewards or section
    /// reset, then resumes at the saved section index.
    /// </summary>
    public void DebugNextLevel()
    {
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.PLAYER_LEVEL, GetNextLevel());
        savedDataController.SaveData();
        Reset();
        onLevelChanged.Invoke();
    }

    /// <summary>
    /// Grants the sticker definition's rewards. Its ID is recorded the first time it is cleaned,
    /// and onNewStickerFound fires only then.
    /// </summary>
    void OnStickerCleaned(Sticker sticker)
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, sticker.Def.rewards);
        savedDataController.SaveData();

        if (!WasStickerFound(sticker.Def))
        {
            NewStickerFound(sticker.Def);
        }

        onCurrenciesChanged.Invoke();

        onGainCurrency.Invoke(sticker.Def.rewards, sticker.transform);
    }

    /// <summary>
    /// Matches by ID, which is the sprite name, so definitions that share a sprite count as one
    /// sticker.
    /// </summary>
    public bool WasStickerFound(StickerDefScript sticker)
    {
        return savedDataController.SavedData.foundStickers.Contains(sticker.ID);
    }

    void NewStickerFound(StickerDefScript sticker)
    {
        savedDataController.SavedData.foundStickers.Add(sticker.ID);
        savedDataController.SaveData();

        onNewStickerFound.Invoke(sticker);
    }

    /// <summary>
    /// The surface counts as unlocked when the core definition lists it among the surfaces up to
    /// the player's level.
    /// </summary>
    public bool IsSurfaceUnlocked(SurfaceDef surface)
    {
        int currentLevel = GetPlayerLevel();

        List<SurfaceDef> unlockedList = coreGame.def.GetAllSurfacesUpToLevel(currentLevel);
        return unlockedList.Contains(surface);
    }

    /// <summary>
    /// Returns the index of the first level whose newSurfaces contains the surface, e.g. 3 if it
    /// first appears in levels[3]. Returns 999 when no level introduces it.
    /// </summary>
    public int GetSurfaceUnlockLevel(SurfaceDef surface)
    {
        for (int i = 0; i < coreGame.def.levels.Count; ++i)
        {
            var level = coreGame.def.levels[i];
            if (level.newSurfaces.Contains(surface))
            {
                return i;
            }
        }

        return 999;
    }

    public bool IsAutoCleanersOn()
    {
        return savedDataController.SavedData.autoCleanersEnabled;
    }

    /// <summary>
    /// Saves the preference and pushes it to the core game at once through UpdateCoreUpgrades.
    /// </summary>
    public void SetAutoCleanersOn(bool on)
    {
        savedDataController.SavedData.autoCleanersEnabled = on;
        savedDataController.SaveData();

        UpdateCoreUpgrades();
    }

    /// <summary>
    /// True once the section index reaches the level's section count; with 5 sections, that is
    /// index 5 after all of them are cleaned.
    /// </summary>
    public bool CanLevelUp()
    {
        return coreGame.CurrentSectionIdx >= coreGame.CurrentLevel.sectionCount;
    }

    public int GetPlayerLevel()
    {
        return savedDataController.SavedData.inventory.GetCount(SavedDataTUType.PLAYER_LEVEL);
    }

    /// <summary>
    /// Stages the next level's reward from the core definition without touching saved data, and
    /// returns null if the level isn't finished. Calling it again replaces any staged level-up and
    /// resets doubled.
    /// </summary>
    public LevelUp InitLevelUp()
    {
        if (!CanLevelUp())
        {
            return null;
        }

        PendingLevelUp = new LevelUp();
        PendingLevelUp.prevLevel = GetPlayerLevel();

        int newLevel = GetPlayerLevel() + 1;
        PendingLevelUp.rewards = coreGame.def.GetLevelReward(newLevel);
        PendingLevelUp.newLevel = newLevel;
        PendingLevelUp.doubled = false;

        return PendingLevelUp;
    }

    /// <summary>
    /// Commits the staged level-up: new player level, section index back to 0 and rewards added,
    /// all saved at once, after which the core game switches level. The leaderboard score is the
    /// new level plus one.
    /// </summary>
    public void ApplyLevelUp()
    {
        if (PendingLevelUp == null)
        {
            return;
        }
        
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.PLAYER_LEVEL, PendingLevelUp.newLevel);
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.CURRENT_SECTION_IDX, 0);
        
        savedDataController.SavedData.inventory.AddReward(PendingLevelUp.rewards);
        
        savedDataController.SaveData();
        
        coreGame.ChangeLevel(GetPlayerLevel());
        onLevelChanged.Invoke();
        onCurrenciesChanged.Invoke();

        onGainCurrency.Invoke(PendingLevelUp.rewards.count, null);

        // Cleared before the leaderboard call, so a repeated ApplyLevelUp returns early instead of
        // granting the rewards twice.
        PendingLevelUp = null;
        
        socialController.ReportScoreToLeaderboard(GetPlayerLevel() + 1, LeaderboardAppId.DEFAULT);
    }

    /// <summary>
    /// After a completed video, doubles the staged reward count once, so 50 becomes 100; the
    /// doubled flag blocks a second doubling. Expects InitLevelUp to have staged a level-up first.
    /// </summary>
    public void DoubleLevelUp(Action<bool> cb)
    {
        VoodooSauce.ShowRewardedVideo(success =>
        {
            if (success && !PendingLevelUp.doubled)
            {
                PendingLevelUp.rewards = new SavedDataTU(PendingLevelUp.rewards.type, PendingLevelUp.rewards.count * 2);
                PendingLevelUp.doubled = true;
            }
            cb(success);
        });
    }

    public bool CanDoubleLevel()
    {
        return VoodooSauce.IsRewardedVideoAvailable();
    }

    /// <summary>
    /// Set only by the IAP initialization callbacks; false until initialization succeeds.
    /// </summary>
    public bool IapReady { get; private set; }

    /// <summary>
    /// Skips the purchase when premium is already active; the result arrives later through
    /// OnPurchaseComplete or OnPurchaseFailure.
    /// </summary>
    public void PurchasePremium()
    {
        if (!VoodooSauce.IsPremium())
        {
            onIapStarted.Invoke();
            VoodooSauce.Purchase(metaDef.premiumIapId);
        }
    }

    public void DisablePremium()
    {
        PlayerPrefs.DeleteKey("VoodooSauce.Premium");
        onIapUpdated.Invoke();
    }

    public void OnInitializeSuccess()
    {
        IapReady = true;
        onIapUpdated.Invoke();
    }

    public void OnInitializeFailure(InitializationFailureReason reason)
    {
        IapReady = false;
        onIapUpdated.Invoke();
    }

    /// <summary>
    /// Only the premium product hides the banner and enables premium, but any completed product
    /// fires the success and update events.
    /// </summary>
    public void OnPurchaseComplete(string productId)
    {
        if (metaDef.premiumIapId == productId)
        {
            VoodooSauce.HideBanner();
            VoodooSauce.EnablePremium();
        }

        onIapSuccess.Invoke();
        onIapUpdated.Invoke();
    }

    public void RestorePurchases()
    {
        VoodooSauce.RestorePurchases();
    }

    public void OnPurchaseFailure(string productId, PurchaseFailureReason reason)
    {
        Debug.Log("Purchase failure " + reason);
        onIapFailed.Invoke(reason);
        onIapUpdated.Invoke();
    }

    void WinCurrencies(int count)
    {
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, count);
        savedDataController.SaveData();

        onCurrenciesChanged.Invoke();
    }

    public int GetCurrencies()
    {
        return savedDataController.SavedData.inventory.GetCount(SavedDataTUType.CURRENCY);
    }

    /// <summary>
    /// Rebuilds the idle configuration from the core definition's duration bounds and the current
    /// idle level's per-minute reward. It must therefore follow each levels refresh.
    /// </summary>
    void UpdateIdle()
    {
        var idleConf = new IdleConf();
        idleConf.minIdleDurationSeconds = coreGame.def.minIdleDurationSeconds;
        idleConf.maxIdleDurationSeconds = coreGame.def.maxIdleDurationSeconds;
        idleConf.rewardsPerMinute = CurrentLevelsHandler.GetTypedLevel<UpgradableFloat>(coreGame.def.idleLevels).levelDef.value;
        idleController.SetConf(idleConf);
    }

    public bool CanDoubleIdle()
    {
        return VoodooSauce.IsRewardedVideoAvailable();
    }

    /// <summary>
    /// The idle controller doubles its pending rewards only once, so this belongs between fetching
    /// those rewards and applying them.
    /// </summary>
    public void DoubleIdleRewards(Action<bool> cb)
    {
        VoodooSauce.ShowRewardedVideo(complete =>
        {
            if (complete)
            {
                idleController.DoubleRewards();
            }
            cb(complete);
        });
    }

    /// <summary>
    /// IdleController adds the rewards to the inventory itself; this method only notifies
    /// listeners.
    /// </summary>
    void OnIdleRewards(SavedDataTU rewards)
    {
        onCurrenciesChanged.Invoke();
        onGainCurrency.Invoke(rewards.count, null);
    }

    /// <summary>
    /// Clears all PlayerPrefs keys and the saved data, notifies listeners, then rebuilds the
    /// levels, core upgrades and idle config from the empty data. It also drops any staged level-up
    /// and restarts through Quit.
    /// </summary>
    public void ResetData()
    {
        PlayerPrefs.DeleteAll();
        
        savedDataController.ResetData();
        onCurrenciesChanged.Invoke();
        onUpgradesChanged.Invoke();
        onLevelChanged.Invoke();

        UpdateCurrentLevelsHandler();
        UpdateCoreUpgrades();
        UpdateIdle();
        PendingLevelUp = null;

        Quit();
    }

    public void Rich()
    {
        // Adds a fixed amount and notifies listeners without refreshing the levels handler.
        savedDataController.SavedData.inventory.AddReward(SavedDataTUType.CURRENCY, 100000);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }

    public void Poor()
    {
        savedDataController.SavedData.inventory.SetCount(SavedDataTUType.CURRENCY, 0);
        savedDataController.SaveData();
        onCurrenciesChanged.Invoke();
    }

    public void TestIdle()
    {
        // Moves the last idle collection back 24 hours; the idle controller then caps that time at
        // maxIdleDurationSeconds.
        savedDataController.SavedData.lastIdleGetTime = (DateTime.UtcNow - new TimeSpan(24, 0, 0)).Ticks;
        savedDataController.SaveData();
    }

    private const string PrefsCohort = "VoodooSauce_Cohort";

    
    /// <summary>
    /// A null cohort deletes the stored key, and any other value is stored. InitAbTests then
    /// reapplies the ad conditions for the cohort the service reports.
    /// </summary>
    public void SetPlayerCohort(string cohort)
    {
        if (cohort == null)
        {
            if (PlayerPrefs.HasKey(PrefsCohort))
            {
                PlayerPrefs.DeleteKey(PrefsCohort);
            }
        }
        else
        {
            PlayerPrefs.SetString(PrefsCohort, cohort);    
        }
        
        onCohortChanged.Invoke();
        
        InitAbTests();
    }

    public UnityEvent onCohortChanged;

}
