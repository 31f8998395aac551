// Stand-in for the ads/IAP/analytics SDK's VoodooSauce. The store always answers unpaid, rewarded
// videos are always available and complete, interstitials are paced by the display conditions,
// and ads, banners and analytics events are printed instead of shown or sent.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public static class VoodooSauce
{
    const string PremiumKey = "VoodooSauce.Premium";
    const string CohortKey = "VoodooSauce_Cohort";

    static dynamic purchaseDelegate;
    static float firstDelay;
    static float delayBetween;
    static int maxInterstitials = int.MaxValue;
    static float lastInterstitial = -1f;
    static int interstitials;

    static VoodooSauce()
    {
        PlayerLoop.Resetting += () =>
        {
            purchaseDelegate = null;
            firstDelay = delayBetween = 0f;
            maxInterstitials = int.MaxValue;
            lastInterstitial = -1f;
            interstitials = 0;
        };
    }

    /// <summary>Keeps the game's purchase delegate (OnInitializeSuccess, OnPurchaseFailure...) and reports the store ready.</summary>
    public static void RegisterPurchaseDelegate(object purchaseDelegate)
    {
        VoodooSauce.purchaseDelegate = purchaseDelegate;
        VoodooSauce.purchaseDelegate.OnInitializeSuccess();
    }

    public static void Purchase(string productId)
    {
        Debug.Log("Store: " + productId + " declined");
        purchaseDelegate?.OnPurchaseFailure(productId, PurchaseFailureReason.PaymentDeclined);
    }

    public static void RestorePurchases()
    {
        Debug.Log("Store: nothing to restore");
    }

    public static bool IsPremium()
    {
        return PlayerPrefs.GetInt(PremiumKey, 0) == 1;
    }

    public static void EnablePremium()
    {
        PlayerPrefs.SetInt(PremiumKey, 1);
    }

    public static string GetPlayerCohort()
    {
        return PlayerPrefs.HasKey(CohortKey) ? PlayerPrefs.GetString(CohortKey) : null;
    }

    public static bool IsRewardedVideoAvailable()
    {
        return true;
    }

    public static void ShowRewardedVideo(Action<bool> onComplete)
    {
        Debug.Log("Ad: rewarded video");
        onComplete(true);
    }

    public static void SetInterstitialAdsDisplayConditions(float delayBeforeFirst, float delayBetween, int maxPerSession)
    {
        firstDelay = delayBeforeFirst;
        VoodooSauce.delayBetween = delayBetween;
        maxInterstitials = maxPerSession;
    }

    /// <summary>Shows an interstitial, unless premium, once the first delay and the delay since the last one have passed.</summary>
    public static void ShowInterstitial(Action onClosed)
    {
        if (!IsPremium() && Time.time >= firstDelay && (lastInterstitial < 0f || Time.time - lastInterstitial >= delayBetween) && interstitials < maxInterstitials)
        {
            lastInterstitial = Time.time;
            interstitials++;
            Debug.Log("Ad: interstitial");
        }
        onClosed();
    }

    public static void ShowBanner()
    {
        if (!IsPremium())
            Debug.Log("Ad: banner shown");
    }

    public static void HideBanner()
    {
        Debug.Log("Ad: banner hidden");
    }

    public static void ShowCrossPromo(Action<object> onShown, Action onFailed)
    {
        onFailed();
    }

    public static void HideCrossPromo()
    {
    }

    public static void OnGameStarted()
    {
        Debug.Log("Analytics: game started");
    }

    public static void OnGameFinished(float score)
    {
        Debug.Log("Analytics: game finished");
    }
}
