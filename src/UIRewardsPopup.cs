/*
 * A reward popup: ShowWithRewards stores the callbacks, fills the normal and doubled amounts and
 * opens the popup. Collecting spawns a coin effect and hides the popup. Doubling first runs the
 * caller's double flow and collects only when that flow reports success. HideDone then fires the
 * collect callback once and clears the coins and the cross-promo.
 */
using OHM.UnityToolkit;
using OHM.UnityToolkit.Localization;
using OHM.UnityToolkit.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRewardsPopup : UIMenu
{
    [SerializeField] UIIncrementableCounter currency;
    [SerializeField] UIIncrementableCounter currencyBtn;
    [SerializeField] UIIncrementableCounter doubleCurrencyBtn;
    [SerializeField] protected GameObject collectBtn;
    [SerializeField] protected GameObject doubleBtn;
    [SerializeField] TextWrapper reasonTxt;
    [SerializeField] RectTransform coinPrefab;
    [SerializeField] RectTransform coinsSpawnPos;
    [SerializeField] GameObject crossPromoSpace;

    protected System.Action collectCallback;
    protected Action<System.Action<bool>> doubleCallback;
    
    /// <summary>
    /// Stops a second collect in the same show; ShowWithRewards resets it.
    /// </summary>
    bool collected;
    GameObject lastCoins;

    public virtual void ShowWithRewards(int currencyWon, string reasonMessage, System.Action collectCallback, Action<Action<bool>> doubleCallback)
    {
        this.collectCallback = collectCallback;
        this.doubleCallback = doubleCallback;

        if (currency != null)
        {
            currency.SetTargetValue(currencyWon);
        }

        if (currencyBtn != null)
        {
            currencyBtn.SetTargetValue(currencyWon);
        }

        if (doubleCurrencyBtn != null)
        {
            // The double button shows twice the win: 50 won displays 100.
            doubleCurrencyBtn.SetTargetValue(currencyWon * 2);
        }

        if (reasonTxt != null)
        {
            reasonTxt.text = LocalizationManager.Instance.Localize(reasonMessage);
        }

        // Without a double callback there is no double option at all.
        doubleBtn.SetActive(doubleCallback != null);

        collected = false;

        if (crossPromoSpace != null)
        {
            crossPromoSpace.SetActive(false);
        }

        Show();
    }

    public void ShowCrossPromo()
    {
        // Cross-promo is requested only on iPhone; the space is shown when it loads and hidden
        // when it does not.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            VoodooSauce.ShowCrossPromo((cpa) =>
            {
                // OK
                if (crossPromoSpace != null)
                {
                    crossPromoSpace.SetActive(true);
                }
            },
            () =>
            {
                // KO
                if (crossPromoSpace != null)
                {
                    crossPromoSpace.SetActive(false);
                }
            });
        }
    }

    public void CollectAndQuit()
    {
        if (collected)
            return;
        
        collected = true;

        SpawnCoins();

        VoodooSauce.HideCrossPromo();

        Hide();
    }

    public void DoubleAndQuit()
    {
        if (collected)
            return;

        if (doubleCallback != null)
        {
            // The callback receives a completion; on false the popup stays open with both buttons,
            // because collected is still false.
            doubleCallback((success) =>
            {
                if (success)
                {
                    CollectAndQuit();
                }
            });
        }
    }


	public virtual void HideDone()
	{
		base.DisableNow();

		// The callback is cleared before it is invoked, so a repeated HideDone, or a new show
		// started from inside the callback, cannot fire the old one again.
		Action callback = collectCallback;
		collectCallback = null;
		if (callback != null)
		{
			callback();
		}

        if (lastCoins != null)
        {
            Destroy(lastCoins);
        }

        VoodooSauce.HideCrossPromo();
    }

    void SpawnCoins()
    {
        // Placed under the popup at the spawn marker's anchored position and kept in lastCoins so
        // HideDone can destroy it.
        var coins = OHM.UnityToolkit.Pooling.PoolsManager.InstantiatePrefab(coinPrefab, transform);
        coins.anchoredPosition = coinsSpawnPos.anchoredPosition;
        coins.gameObject.SetActive(true);
        lastCoins = coins.gameObject;
    }
}
