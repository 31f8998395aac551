/*
 * Extends the rewards popup for a level-up: it shows the old and new level numbers, lists the
 * surfaces unlocked between the two levels and the stickers of the first of them, and can play a
 * level transition behind a scratch ticket. ShowWithLevel first shows the base rewards and then
 * fills the rows. InitSurfaces picks nextSurface, which InitStickers, the transition and
 * MiddleTransition all read. While the ticket is up, the collect and double buttons stay hidden
 * until the core game reports the transition cleaned.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.Pooling;
using OHM.UnityToolkit.UI;
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILevelUpPopup : UIRewardsPopup
{
    [SerializeField] TextWrapper levelBeforeTxt;
    [SerializeField] TextWrapper levelAfterTxt;
    [SerializeField] UISurfaceSlot surfaceSlotPrefab;
    [SerializeField] GameObject surfacesGroup;
    [SerializeField] UIIncrementableCounter newSurfaces;
    [SerializeField] RectTransform surfacesCont;
    [SerializeField] UIStickerSlot stickerSlotPrefab;
    [SerializeField] GameObject stickersGroup;
    [SerializeField] UIIncrementableCounter newStickers;
    [SerializeField] RectTransform stickersCont;

    /// <summary>
    /// When set and a new surface exists, the popup drives a level transition and holds back its
    /// buttons until the ticket is cleared.
    /// </summary>
    [SerializeField] bool withScratchingTicket;
    /// <summary>
    /// Overwritten on every ShowWithLevel with the first newly unlocked surface, or null when none
    /// was unlocked.
    /// </summary>
    [SerializeField] SurfaceDef nextSurface;
    [SerializeField] TextWrapper newDestinationName;

    public override void OnSetup()
    {
        base.OnSetup();
        // Listened to for the popup's whole lifetime; OnTransitionCleaned acts only when the
        // scratch-ticket mode is on.
        appController.coreGame.onTransitionCleaned.AddListener(OnTransitionCleaned);
    }

    private void OnTransitionCleaned()
    {
        if (withScratchingTicket)
        {
            collectBtn.gameObject.SetActive(true);
            // The double button comes back only if this show was given a double callback.
            doubleBtn.gameObject.SetActive(doubleCallback != null);
            animator.SetTrigger("Ticket_Cleared");
        }
    }

	public override void Hide()
    {
        base.Hide();    	
    }

    public void MiddleTransition()
    {
        // forcedSurface is set just around ResetNewLevel so that only this reset uses nextSurface;
        // clearing it right after keeps it from affecting later resets.
        if (withScratchingTicket && nextSurface != null)
        {
            appController.coreGame.forcedSurface = nextSurface;
            appController.ResetNewLevel();
            appController.coreGame.forcedSurface = null;
        }
    }

    public override void ShowWithRewards(int currencyWon, string reasonMessage, Action collectCallback, Action<Action<bool>> doubleCallback)
    {
        base.ShowWithRewards(currencyWon, reasonMessage, collectCallback, doubleCallback);
    }

    public void ShowWithLevel(int currencyWon, string reasonMessage, int levelBefore, int levelAfter, Action collectCallback, Action<Action<bool>> doubleCallback)
    {
        ShowWithRewards(currencyWon, reasonMessage, collectCallback, doubleCallback);

        // Levels are held zero-based and shown one-based: levelBefore 2 and levelAfter 3 display
        // as 3 and 4.
        levelBeforeTxt.text = (levelBefore + 1).ToString();
        levelAfterTxt.text = (levelAfter + 1).ToString();

        // InitSurfaces must run first because it sets nextSurface, which InitStickers and the
        // transition below use.
        InitSurfaces(levelBefore, levelAfter);
        InitStickers(nextSurface);

        if (withScratchingTicket && nextSurface != null)
        {
            collectBtn.gameObject.SetActive(false);
            doubleBtn.gameObject.SetActive(false);
            appController.coreGame.ShowLevelTransition(nextSurface);

            newDestinationName.text = nextSurface.GetName();
        }
    }

    void InitSurfaces(int levelBefore, int levelAfter)
    {
        // Surfaces unlocked between the two levels; the first becomes nextSurface even when this
        // layout has no surface row.
        List<SurfaceDef> newSurfaces = appController.coreGame.def.GetNewSurfaces(levelBefore, levelAfter);
        int newSurfacesCount = newSurfaces.Count;

        if (newSurfaces.Count > 0)
        {
            nextSurface = newSurfaces[0];
        }
        else
        {
            nextSurface = null;
        }

        if (surfacesCont == null)
        {
            //previous pack don't have surface cont
            return;
        }

        // this.newSurfaces is the counter field, shadowed here by the local list.
        SetUnlockedCount(this.newSurfaces, newSurfacesCount);
        surfacesGroup.gameObject.SetActive(newSurfacesCount > 0);

        // Slots left from a previous show are destroyed before the new ones are added.
        ClearCont(surfacesCont);
        foreach (SurfaceDef surface in newSurfaces)
        {
            AddSurfaceSlot(surface);
        }
    }

    private void AddSurfaceSlot(SurfaceDef def)
    {
        UISurfaceSlot slot = PoolsManager.InstantiatePrefab(surfaceSlotPrefab, surfacesCont);
        slot.Setup(def, null);
        slot.gameObject.SetActive(true);
        slot.SetUnlocked();
    }

    void InitStickers(SurfaceDef surface)
    {
        // No unlocked surface means there are no stickers to list; the sticker row is emptied.
        if (stickersCont == null)
        {
            //Previous pack doens't count stickers
            return;
        }

        var newStickers = surface == null ? new List<StickerDefScript>() : surface.stickers;
        int newStickersCount = newStickers.Count;

        SetUnlockedCount(this.newStickers,newStickersCount);

        ClearCont(stickersCont);
        foreach (StickerDefScript sticker in newStickers)
        {
            AddStickerSlot(sticker);
        }
    }
    private void AddStickerSlot(StickerDefScript def)
    {
        UIStickerSlot slot = PoolsManager.InstantiatePrefab(stickerSlotPrefab, stickersCont);
        slot.Setup(def);
        slot.gameObject.SetActive(true);
        slot.SetUnlocked();
    }

    void ClearCont(RectTransform cont)
    {
        foreach (Transform child in cont)
        {
            GameObject.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Shows the counter with the count, or hides it for zero so an empty category shows no number.
    /// </summary>
    void SetUnlockedCount(UIIncrementableCounter counter,int count)
    {
        if (count > 0)
        {
            counter.gameObject.SetActive(true);
            counter.Init(count);
        }
        else
        {
            counter.gameObject.SetActive(false);
        }
    }
}
