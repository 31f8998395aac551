/*
 * Shows the progress of an in-app purchase: each Show resets the popup to a waiting state with no
 * close button. The controller's success or failure event then swaps in the matching message and
 * reveals the close button. The listeners are attached on the first Show because appController is
 * only set after Setup has run.
 */
using UnityEngine;
using UnityEngine.Purchasing;


public class UIIAPPopup : UIMenu
{
    [SerializeField] GameObject waitingText;
    [SerializeField] GameObject closeButton;
	[SerializeField] GameObject successText;
	[SerializeField] GameObject failedText;
	/// <summary>
	/// Set after the first Show so the two controller listeners are added only once; without it
	/// every reopening would add another pair and each result would be handled several times.
	/// </summary>
	bool registered;

	void onIapSuccess()
    {
        waitingText.gameObject.SetActive(false);
        successText.gameObject.SetActive(true);
        failedText.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(true);
    }

    public override void Show()
    {
        base.Show();

        if (!registered)
        {
            appController.onIapFailed.AddListener(onIapFailed);
            appController.onIapSuccess.AddListener(onIapSuccess);
            registered = true;
        }

        // Back to the waiting state on every Show, so a previous purchase's result is never
        // visible while a new one is pending.
        waitingText.gameObject.SetActive(true);
        successText.gameObject.SetActive(false);
        failedText.gameObject.SetActive(false);
        closeButton.gameObject.SetActive(false);
    }

    void onIapFailed(PurchaseFailureReason reason)
    {
        switch (reason)
        {
            case PurchaseFailureReason.DuplicateTransaction:
                break;
            case PurchaseFailureReason.ExistingPurchasePending:
                break;
            case PurchaseFailureReason.PaymentDeclined:
                break;
            case PurchaseFailureReason.ProductUnavailable:
                break;
            case PurchaseFailureReason.PurchasingUnavailable:
                break;
            case PurchaseFailureReason.SignatureInvalid:
                break;
            case PurchaseFailureReason.Unknown:
                break;
            case PurchaseFailureReason.UserCancelled:
                break;
        }

        // Whatever the reason, the popup ends in the same failed state with the close button
        // available.
        waitingText.gameObject.SetActive(false);
        successText.gameObject.SetActive(false);
        failedText.gameObject.SetActive(true);
        closeButton.gameObject.SetActive(true);
    }
}
