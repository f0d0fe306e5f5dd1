/*
 * Single-offer popup for a shortfall. ShowPopup stores the offer and callback, shows an ad-watch
 * section when the missing currency is coins and the shortfall is at most 100, swaps in the
 * offer's icon, fills the title and body from the offer, and fits and centres the background. Both
 * buttons dismiss first, then either start the offer's purchase with the stored callback or play a
 * rewarded video that grants 100 coins.
 */
using TMPro;
using UnityEngine;

public class NotEnoughCurrencyPopup : MonoBehaviour
{
    public TextMeshPro IAPTitleText;

    public TextMeshPro purchaseInfoText;

    public GameObject dismissButton;

    public StretchyBubbleBackground background;

    private VirtualCurrencyPurchase purchase;

    [Header("IAP Icons Optional")]
    public GameObject defaultIAPIcon;
    public Transform iapIconParent;
    private GameObject iconInstance;

    [Header("Ad Watch Section Optional")]
    public TextMeshPro watchAdInfoText;
    public TextMeshPro adWatchCurrencyIcon;
    public GameObject adWatchSubSection;

    /// <summary>
    /// With a fixed 100-coin reward, the ad is offered only if one video covers the gap, e.g. a
    /// shortfall of 80 shows it and 120 hides it.
    /// </summary>
    private const StatID adWatchCurrencyId = StatID.CurrencyCoins;
    private const int adWatchCurrencyQuantity = 100;

    private System.Action<bool, string> successCallback;

    public void Dismiss()
    {
        UIPopupMananger.Dismiss<NotEnoughCurrencyPopup>(this);
    }

    public void ShowPopup(VirtualCurrencyPurchase vcp, int shortfall, System.Action<bool, string> callback)
    {
        purchase = vcp;
        successCallback = callback;

        if (adWatchSubSection != null)
        {
            if (vcp.currencyId == adWatchCurrencyId && shortfall <= adWatchCurrencyQuantity)
            {
                adWatchSubSection.SetActive(true);
                string rewardCurrencyType = VirtualCurrencyManager.GetCurrencyPluralId(purchase.currencyId);

                rewardCurrencyType = LocalisationManager.GetPluralString(adWatchCurrencyQuantity, rewardCurrencyType, true, "", " ");

                watchAdInfoText.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_POPUP_WATCH_AD"), new string[] { rewardCurrencyType });

                if (adWatchCurrencyIcon != null)
                {
                    // The value slot is filled with an empty string, so only the icon text
                    // remains, with no number.
                    adWatchCurrencyIcon.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString(VirtualCurrencyManager.GetCurrencyIconValueId(purchase.currencyId)), new string[] { "" });
                }
            }
            else
            {
                adWatchSubSection.SetActive(false);
            }
        }


        // The popup can be reused, so any previous icon is destroyed first.
        if (iconInstance != null)
        {
            Destroy(iconInstance);
            iconInstance = null;
        }

        // The default icon is used unless the offer's ShopItem has an icon prefab; nothing is
        // created without a parent.
        GameObject icon = defaultIAPIcon;

        ShopItem source = vcp.GetComponent<ShopItem>();

        if (source != null && source.iconPrefab != null)
        {
            icon = source.iconPrefab;
        }

        if (iapIconParent != null && icon != null)
        {
            iconInstance = ObjectPoolManager.InstantiatePooledChild(icon, iapIconParent);
        }

        IAPTitleText.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_NOT_ENOUGH_CURRENCY_TITLE"), new string[] { purchase.GetCurrencyHeadingString() });
        // The body combines the offer's quantity with its real-money price label.
        purchaseInfoText.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_NOT_ENOUGH_CURRENCY_BODY"), new string[] { purchase.GetCurrencyString((int)purchase.quantity, true), purchase.InAppPurchase.LocalizedPriceString });

        IAPTitleText.ForceMeshUpdate();
        purchaseInfoText.ForceMeshUpdate();

        background.MakeBubbleFitContent();
        GenericPopup.CenterPopup(gameObject, background, dismissButton, 1, IAPTitleText.gameObject);
    }


    /// <summary>
    /// The popup closes before the purchase starts, and the stored callback gets the purchase
    /// result.
    /// </summary>
    public void InitiatePurcahse()
    {
        Dismiss();
        purchase.InitiatePurchase(successCallback);
    }

    public void InitiateAdWatch()
    {
        Dismiss();
        // The placement name is built from the currency id. The reward comes only through
        // GiveAdReward, and the stored callback is not called on this path.
        AdManager.ShowRewardedVideo("purchasePrompt" + adWatchCurrencyId.ToString(), GiveAdReward);
    }

    private void GiveAdReward()
    {
        VirtualCurrencyManager.SourceCurrency(adWatchCurrencyId, adWatchCurrencyQuantity, VirtualCurrencyManager.VirutalCurrencySourceType.RewardedVideo);
    }

    public static void Show(VirtualCurrencyPurchase vcp, int shortfall, System.Action<bool, string> callback = null)
    {
        NotEnoughCurrencyPopup popup = UIPopupMananger.ShowPopup<NotEnoughCurrencyPopup>("NotEnoughCurrencyPopup", UIMenuManager.StackOptions.Push);
        popup.ShowPopup(vcp, shortfall, callback);
    }


    void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            GenericPopup.CenterPopup(gameObject, background, dismissButton);
        }
    }

}
