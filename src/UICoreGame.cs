/*
 * Main gameplay HUD. Start subscribes to app controller events (upgrades, currency, level, gained
 * currency, purchases, section start, new sticker) and initialises counters, toggles and gauges.
 * From then on Update polls each frame to drive the level gauge, the section text, level-up
 * readiness and hints, the idle-reward popup and automatic level-up. The inReward flag is shared
 * by the reward and level-up popups and OnSectionStart, so no interstitial is requested while a
 * reward popup is open. Stored levels are zero-based and the current-level counters display them
 * plus one.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.UI;
using OHM.UnityToolkit.Pooling;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using OHM.UnityToolkit.Localization;
using UnityEngine.Events;


public class UICoreGame : UIMenu
{
    [SerializeField]
    private CoreController core;

    [SerializeField]
    private Image levelGauge;

    [SerializeField]
    private UIIncrementableCounter levelSectionsCount;

    [SerializeField]
    private UIIncrementableCounter levelCurrent;

    [SerializeField]
    private UIIncrementableCounter levelNext;

    [SerializeField]
    private GameObject upgradesNotif;

    [SerializeField]
    private UIUpgradeButton[] upgrades;

    [SerializeField]
    private UIUpgradeButton[] lockedCleanerUpgrades;

    [SerializeField]
    private UIIncrementableCounter currencyCounter;

    [SerializeField]
    private Animator levelUpAnimator;

    [SerializeField]
    private UIRewardsPopup rewardsPopup;

    [SerializeField]
    private UILevelUpPopup levelUpPopup;
    [SerializeField]
    private UILevelUpPopup levelUpPopupTicket;

    [SerializeField]
    private GameObject levelUpTutoObj;
    [SerializeField]
    private float levelUpTutoDelay;

    [SerializeField]
    private UIIncrementableCounter levelCounter;

    [SerializeField]
    private TextWrapper currentSectionCount;

    [SerializeField]
    private Toggle vibrationToggle;

    [SerializeField]
    private Toggle autoCleanerToggle;

    [SerializeField]
    private GameObject cleanTutoObj;

    [SerializeField]
    private UIIncrementableCounter poppingCurrency;
    [SerializeField]
    private Transform spawnCont;
    [SerializeField]
    private RectTransform defaultCurrencyPopOrigin;


    [SerializeField]
    private UIStickers stickers;
    [SerializeField]
    private UISurfaces surfaces;

    [SerializeField]
    private Image[] globalCompletionGauges;
    [SerializeField]
    private UIIncrementableCounter completionPercent;

    [SerializeField]
    private GameObject noAds;
    [SerializeField]
    private GameObject restorePurchase;

    [SerializeField]
    private Image crossPromoImageSafety;

    [SerializeField]
    private string idleRewardLocKey;

    [SerializeField]
    private Transform buildingUnlockPoppingPrefab;
    [SerializeField]
    private Transform cityCompletePrefab;

    /// <summary>
    /// Time.time when level-up first became available, or -1 while it is not; UpdateLevelUp uses it
    /// to delay the level-up hint.
    /// </summary>
    private float levelReadySince = -1f;
    /// <summary>
    /// True from opening an idle-reward or level-up popup until that popup's close callback runs.
    /// </summary>
    private bool inReward = false;

    [SerializeField]
    private TextWrapper toolTip;
    [SerializeField]
    private Animator toolTipAnim;

    public void Start()
    {
        appController.onUpgradesChanged.AddListener(RefreshUpgrades);
        appController.onCurrenciesChanged.AddListener(OnCurrencyChanged);
        appController.onLevelChanged.AddListener(OnLevelChanged);
        appController.onGainCurrency.AddListener(PopCurrency);
        appController.onIapUpdated.AddListener(UpdateIapButtons);

        appController.coreGame.onSectionStart.AddListener(OnSectionStart);

        appController.onNewStickerFound.AddListener(OnNewStickerFound);

        currencyCounter.Init(0);

        // The stored player level is zero-based, so level 0 shows as 1.
        levelCounter.Init(appController.GetPlayerLevel() + 1);
        // Called directly so counters and the tutorial state are right before any level change
        // event fires.
        OnLevelChanged();

        InitVibrate();

        InitAutoCleaners();
        // Forced on here; CheckShowTuto then decides its real visibility every frame.
        cleanTutoObj.SetActive(true);

        stickers.Init(appController);
        surfaces.Init(appController);

        UpdateIapButtons();

        ListenToUpgradeButton();

        UpdateCompletionGauge();

        VoodooSauce.ShowBanner();
    }

    private void OnSectionStart()
    {
        // An interstitial is requested at each section start unless a reward popup is open.
        if(!inReward)
        {
            VoodooSauce.ShowInterstitial(() => { });
        }
    }

    private void OnStickerCleaned(Sticker sticker)
    {
        PopCurrency(sticker.Def.rewards, sticker.transform);
    }

    public void Update()
    {
        // Automatic level-up happens only for the cohort named exactly "Auto_Level_Up", and only
        // when no reward or level-up popup is showing, so it cannot open a second popup over a
        // visible one.
        if (!rewardsPopup.gameObject.activeSelf
            && !levelUpPopup.gameObject.activeSelf
            && !levelUpPopupTicket.gameObject.activeSelf
            && appController.CanLevelUp()
            && (VoodooSauce.GetPlayerCohort() == "Auto_Level_Up" ))
        {
            LevelUp();
        }

        if (core.cleanController.toClean != null)
        {
            // Only the first surface in toClean drives the level gauge.
            UpdateGauge(levelGauge, core.cleanController.toClean[0]);
        }

        currentSectionCount.text = string.Format("{0}/{1}", appController.coreGame.CurrentSectionIdx, appController.coreGame.CurrentLevel.sectionCount);
        UpdateLevelUp();

        // Checking the popup's active state keeps the idle-reward popup from being reopened while
        // it is already showing.
        if(appController.idleController.ShouldGiveIdleRewards() && !rewardsPopup.gameObject.activeSelf)
        {
            inReward = true;
            var toGive = appController.idleController.GetPendingIdleRewards();
            // Rewards are applied only in the close callback; when doubling is not allowed the
            // popup gets null instead of a double handler.
            rewardsPopup.ShowWithRewards(toGive.count,idleRewardLocKey, () => {
                inReward = false;
                appController.idleController.ApplyPendingIdleRewards();
            }, appController.CanDoubleIdle() ? appController.DoubleIdleRewards : null);
            rewardsPopup.ShowCrossPromo();
        }

        CheckShowTuto();

        // Hides the cross-promo whenever its image is enabled while the rewards popup is closed,
        // tying the cross-promo to that popup.
        if (crossPromoImageSafety.enabled && rewardsPopup.gameObject.activeSelf == false)
        {
            VoodooSauce.HideCrossPromo();
        }
    }

    public void CheckShowTuto()
    {
        // The clean hint shows on the very first section of the first level, or during a
        // transition, and only while the first surface's CleanRatio is exactly 0, so it vanishes
        // as soon as any cleaning happens.
        var firstStart = appController.GetCurrentLevel() == 0 && appController.coreGame.CurrentSectionIdx == 0;
        var transition = appController.coreGame.IsTransition;

        cleanTutoObj.SetActive((firstStart || transition) && appController.coreGame.cleanController.toClean[0].CleanRatio == 0);
    }

    public override void Show()
    {
        base.Show();
        RefreshUpgrades();
        UpdateCurrency();
    }

    private void OnCurrencyChanged()
    {
        RefreshUpgrades();
        UpdateCurrency();
    }

    private void UpdateCurrency()
    {
        currencyCounter.SetTargetValue(appController.GetCurrencies());
    }

    private void UpdateGauge(Image gauge, CleanableSurface surface)
    {
        // Each section is an equal slice of the gauge, and the fill is the completed sections plus
        // the cleaned share of the current one: with 4 sections, section index 2 and CleanRatio
        // 0.5, that is 2/4 + 0.5*0.25 = 0.625.
        var sectionPercent = 1f / appController.coreGame.CurrentLevel.sectionCount;
        var currentStart = appController.coreGame.CurrentSectionIdx * 1f / appController.coreGame.CurrentLevel.sectionCount;
        var currentContrib = surface.CleanRatio * sectionPercent;

        gauge.fillAmount = (currentStart + currentContrib);
    }

    private void UpdateLevelUp()
    {
        var ready = appController.CanLevelUp();
        var tuto = false;

        if (ready && appController.PendingLevelUp == null)
        {
            // The first ready frame records the time and starts the "ready" animation; the hint
            // appears only after levelUpTutoDelay more seconds.
            if (levelReadySince < 0)
            {
                levelReadySince = Time.time;
                levelUpAnimator.SetBool("ready", ready);
            }
            else if (Time.time - levelReadySince > levelUpTutoDelay)
            {
                tuto = true;
            }
        }
        else
        {
            // Any frame without readiness, or with a level-up already pending, restarts the timer;
            // the animation flag is cleared only when no level-up is pending, so an open level-up
            // keeps it.
            levelReadySince = -1;
            if(appController.PendingLevelUp == null)
            {
                levelUpAnimator.SetBool("ready", false);
            }
        }

        levelUpTutoObj.SetActive(tuto);
    }

    public void LevelUp()
    {
        // InitLevelUp sets up PendingLevelUp; the close callback reads its reward count before
        // calling ApplyLevelUp, so that order must be kept.
        var lvlUp = appController.InitLevelUp();
        inReward = true;
        var newSurfaces = appController.coreGame.def.GetNewSurfaces(lvlUp.prevLevel, lvlUp.newLevel);
        // The ticket variant of the popup is used when the level range unlocks at least one new
        // surface.
        var showTicket= newSurfaces.Count > 0;
        var popup = showTicket ? levelUpPopupTicket : levelUpPopup;

        popup.ShowWithLevel(lvlUp.rewards.count, string.Empty, lvlUp.prevLevel, lvlUp.newLevel, () => {
            inReward = false;
            PopCurrency(appController.PendingLevelUp.rewards.count, null);
            appController.ApplyLevelUp();
            levelUpAnimator.SetBool("ready", false);

            levelCounter.SetTargetValue(appController.GetPlayerLevel() + 1);

        }, appController.CanDoubleLevel() ? appController.DoubleLevelUp : null);
    }

    private void OnLevelChanged()
    {
        // levelSectionsCount is optional and may be left unassigned.
        if(levelSectionsCount != null)
        {
            levelSectionsCount.Init(appController.coreGame.CurrentLevel.sectionCount);
        }

        levelCounter.SetTargetValue(appController.GetPlayerLevel() + 1);
        levelCurrent.SetTargetValue(appController.GetPlayerLevel() + 1);
        // The next-level counter shows the stored level plus two, one above the current display.
        levelNext.SetTargetValue(appController.GetPlayerLevel() + 2);

        CheckShowTuto();
    }

    private void RefreshUpgrades()
    {
        var count = 0;

        var levels = appController.CurrentLevelsHandler;

        foreach (var upg in upgrades)
        {
            // Buttons whose Refresh returns true are counted, and the notification badge shows if
            // any is.
            if (upg.Refresh(levels, appController))
            {
                count++;
            }
        }

        // Auto-cleaner upgrades and their toggle unlock once the AUTO_CLEAN_COUNT_LEVEL upgrade is
        // above level 0.
        var autoUnlocked = appController.CurrentLevelsHandler.GetLevel(SavedDataTUType.AUTO_CLEAN_COUNT_LEVEL).levelIdx > 0;

        foreach (var upg in lockedCleanerUpgrades)
        {
            upg.SetLocked(!autoUnlocked);
        }

        if (upgradesNotif != null)
        {
            upgradesNotif.gameObject.SetActive(count > 0);
        }

        autoCleanerToggle.gameObject.SetActive(autoUnlocked);
    }

    private void PopCurrency(int count, Transform origin)
    {
        // Each pop takes its own counter from the pool under spawnCont.
        var poppingCounter = PoolsManager.InstantiatePrefab(poppingCurrency, spawnCont, default(Vector3), default(Quaternion), false);
        // alignement
        if (origin != null)
        {
            // With an origin the counter is placed over that world object on screen; without one,
            // as after a level-up, it uses the default pop position.
            UIUtils.AlignToWorldObject(origin, poppingCounter.GetComponent<RectTransform>());
        }
        else
        {
            poppingCounter.GetComponent<RectTransform>().anchoredPosition = defaultCurrencyPopOrigin.anchoredPosition;
        }

        poppingCounter.Init(count);
        poppingCounter.gameObject.SetActive(true);

    }

    #region Button Events

    public void ShowLeaderboard()
    {
        appController.socialController.ShowLeaderboard(LeaderboardAppId.DEFAULT);
    }

    public void UpdateIapButtons()
    {
        noAds.SetActive(appController.IapReady && !VoodooSauce.IsPremium());
        restorePurchase.SetActive(appController.IapReady && !VoodooSauce.IsPremium());
    }
    #endregion

    #region stickers
    private void OnNewStickerFound(StickerDefScript sticker)
    {
        var unlockingPopping = PoolsManager.InstantiatePrefab(buildingUnlockPoppingPrefab, spawnCont, default(Vector3), default(Quaternion), false);
        unlockingPopping.gameObject.SetActive(true);

        var complete = true;

        // Stops at the first sticker not found; if every sticker of the current surface is found,
        // a city-complete effect is spawned as well.
        foreach(var def in appController.coreGame.CurrentSurfaceDef.stickers)
        {
            if(!appController.WasStickerFound(def))
            {
                complete = false;
                break;
            }
        }

        if(complete)
        {
            var completeRef = PoolsManager.InstantiatePrefab(cityCompletePrefab, spawnCont, default(Vector3), default(Quaternion), false);
            completeRef.gameObject.SetActive(true);
        }


        // Refreshing the global gauge here keeps it in step with each new sticker.
        UpdateCompletionGauge();
    }

    private void UpdateCompletionGauge()
    {
        var total = 0;
        var found = 0;

        // Counts every sticker of every surface introduced by any level, whether found or not.
        foreach (var levelDef in core.def.levels)
        {
            foreach (var surfDef in levelDef.newSurfaces)
            {
                foreach (var sticker in surfDef.stickers)
                {
                    total++;
                    if (appController.WasStickerFound(sticker))
                    {
                        found++;
                    }
                }
            }
        }

        // The float cast avoids integer division, which would give 0 until every sticker is found.
        var completion = found / (float)total;


        foreach (var gauge in globalCompletionGauges)
        {
            gauge.fillAmount = completion;
        }

        // The percent is truncated, so a completion of 0.299 shows as 29.
        completionPercent.Init((int)(completion * 100));
    }
    #endregion

    private void ListenToUpgradeButton()
    {
        foreach (var btn in upgrades)
        {
            // Foreach variables are fresh on each iteration in C#, so each lambda uses its own
            // button.
            btn.onDown.AddListener(() => 
            {
                // Pressing shows the tooltip with the button's description, releasing hides it,
                // and upgrading triggers the upgrade animation; each one refreshes the text first.
                toolTip.text = btn.GetDescription();
                toolTipAnim.SetBool("Show",true);
            });
            btn.onUp.AddListener(() => 
            {
                toolTip.text = btn.GetDescription();
                toolTipAnim.SetBool("Show", false);
            });
            btn.onUpgrade.AddListener(()=> 
            {
                toolTip.text = btn.GetDescription();
                toolTipAnim.SetTrigger("Upgrade");
            });
        }
    }

    #region Debug

    public void InitAutoCleaners()
    {
        // The toggle mirrors the saved setting at start, and changes go back through
        // ToggleAutoCleaners.
        autoCleanerToggle.isOn = appController.IsAutoCleanersOn();
    }

    public void ToggleAutoCleaners(bool on)
    {
        appController.SetAutoCleanersOn(on);
    }

    public void InitVibrate()
    {
        vibrationToggle.isOn = AppSettings.Instance.VibrationsEnabled;
    }

    public void ToggleVibrate(bool on)
    {
        AppSettings.Instance.VibrationsEnabled = on;
    }

    #endregion
}
