/*
 * Popup offering ways to cover a currency shortfall. Awake creates a fixed pool of optionCountMax
 * option tiles. Each ShowPopup overload fills the first tiles with offers from
 * VirtualCurrencyManager, hides the rest, lays the visible tiles out in a centred row, and fits
 * and centres the background. The shortfall overload can also offer one rewarded-ad tile, and it
 * stores the price, item id and callback so SuccessfulForfillment can report the result, spend the
 * price and save. For gems, both overloads hide every tile, and the currency-only overload also
 * switches to the ad-watch panel one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NotEnoughCurrencyOptionsPopup : MonoBehaviour
{
    /// <summary>
    /// Wait and the gem loops index the pool with this value, so it must not exceed the pool size
    /// built in Awake.
    /// </summary>
    public int optionCountMax = 5;
    public TextMeshPro IAPTitleText;
    public TextMeshPro IAPInfoText;
    public GameObject dismissButton;
    public StretchyBubbleBackground textBubble;

    public StretchyBubbleBackground background;

    public Transform vcpButtonParent;
    public NotEnoughCurrencyOptionButton vcpButtonPrefab;
    public NotEnoughCurrencyOptionButton adButton;

    private List<NotEnoughCurrencyOptionButton> vcpOptions = new List<NotEnoughCurrencyOptionButton>();

    private VirtualCurrencyPurchase minimumPurchase;

    public GameObject adwatchoption_gem;

    public GameObject iapPanel;


    //data needed for purchase callback
    private int purchasePrice;
    private string purchaseItemId = "";
    /// <summary>
    /// When false, SuccessfulForfillment only dismisses: no callback, no spend and no save.
    /// </summary>
    private bool autoPurchaseIfShortfallResolved;
    bool saveOnPurchaseSuccess = true;
    private System.Action<bool, string> successCallback;

    /// <summary>
    /// Reset on each shortfall ShowPopup; AdWatchCallback passes whatever placement was last chosen
    /// there.
    /// </summary>
    string adPlacement = "rewardedVideo";



    public void SetAdWatchEnable()
    {
        StartCoroutine(Wait());


    }

    /// <summary>
    /// Waits one frame, then shows the gem ad-watch panel, hides the IAP panel and hides every
    /// pooled tile.
    /// </summary>
    IEnumerator Wait()
    {
        yield return null;

        adwatchoption_gem.SetActive(true);
        iapPanel.SetActive(false);

        for (int i = 0; i < optionCountMax; i++)
        {

            vcpOptions[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each instance starts in the IAP view. The tile pool is built once and reused, with each tile
    /// moved to the popup's layer.
    /// </summary>
    void Awake()
    {
        adwatchoption_gem.SetActive(false);
        iapPanel.SetActive(true);

        // Create pool of buttons
        for (int i = 0; i < optionCountMax; i++)
        {
            vcpOptions.Add(ObjectPoolManager.InstantiateChild<NotEnoughCurrencyOptionButton>(vcpButtonPrefab, vcpButtonParent));
            vcpOptions[i].gameObject.SetLayerRecursively(gameObject.layer);
        }

    }


    /// <summary>
    /// Closes the popup, then reports a cancellation to any stored callback.
    /// </summary>
    public void DismissPressed()
    {
        Dismiss();
        if (successCallback != null)
            successCallback(false, "Purchase canceled.");
    }

    public void Dismiss()
    {
        UIPopupMananger.Dismiss<NotEnoughCurrencyOptionsPopup>(this);
    }


    public void ShowPopup(VirtualCurrencyPurchase vcp, int shortfall, string itemId, string itemToPurcahseInfo, System.Action<bool, string> callback, int price, bool autoPurchaseIfShortfallResolved, string overrideAdPlacement, bool saveOnPurchase)
    {
        // Billing initialisation is started without waiting for it; the offers are laid out
        // straight away.
        if (!BillingManager.IsReady)
        {
            BillingManager.InitializePurchasing();
        }
        minimumPurchase = vcp;
        successCallback = callback;

        purchasePrice = price;
        purchaseItemId = itemId;
        this.autoPurchaseIfShortfallResolved = autoPurchaseIfShortfallResolved;

        ShopItemManager.GetShopItemsByCategory();

        IAPTitleText.gameObject.SetActive(false);
        IAPInfoText.gameObject.SetActive(true);
        textBubble.gameObject.SetActive(true);

        IAPInfoText.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_NOT_ENOUGH_CURRENCY_INFO"), new string[] { minimumPurchase.GetCurrencyIconStringLong(shortfall), itemToPurcahseInfo });
        IAPInfoText.ForceMeshUpdate();

        List<VirtualCurrencyPurchase> offerOptions = VirtualCurrencyManager.GetVirtualCurrencyInAppPurchases(vcp.currencyId, shortfall, true);

        int iapIndex = 0;

        adButton.gameObject.SetActive(false);



        bool adOffered = false;

        adPlacement = "rewardedVideo";
        saveOnPurchaseSuccess = saveOnPurchase;

        for (int i = 0; i < offerOptions.Count; i++)
        {
            // The ad tile goes to the first ad offer whose placement has a ready video; an
            // override replaces the offer's placement. If one ad offer's video is not ready, a
            // later ad offer can still try, but adPlacement keeps the last placement tried.
            if (!adButton.gameObject.activeSelf && offerOptions[i].isAdReward)
            {
                adPlacement = offerOptions[i].adPlacement;
                if (!string.IsNullOrEmpty(overrideAdPlacement))
                {
                    adPlacement = overrideAdPlacement;
                }

                if (AdManager.HasRewardedVideoReady(adPlacement))
                {
                    adButton.gameObject.SetActive(true);
                    adButton.Initialise(offerOptions[i], AdWatchCallback, shortfall);

                    adOffered = true;
                }
            }

            // Non-ad offers fill the pool in order, and any offers beyond the pool size are not
            // shown.
            if (iapIndex < vcpOptions.Count && !offerOptions[i].isAdReward)
            {
                vcpOptions[iapIndex].gameObject.SetActive(true);
                vcpOptions[iapIndex].Initialise(offerOptions[i], PurchaseCallback, shortfall);
                iapIndex++;
            }
        }

        if (adOffered)
        {
            AdManager.LogRewardedVideoOffered(adPlacement);
        }

        // The first tile's width is used for all tiles. The row is centred on zero, e.g. width 2
        // with 3 tiles gives a total of 6 and positions -2, 0 and 2.
        vcpOptions[0].scrollingMenuElement.CalculateDimensions();
        Vector3 dimensions = vcpOptions[0].scrollingMenuElement.GetDimensions();

        float totalWidth = dimensions.x * iapIndex;

        Vector3 nextPosition = new Vector3((-totalWidth * 0.5f) + (dimensions.x * 0.5f), 0, 0);

        for (int i = 0; i < vcpOptions.Count; i++)
        {
            if (i < iapIndex)
            {
                vcpOptions[i].transform.localPosition = nextPosition;
                nextPosition.x += dimensions.x;
            }
            else
            {
                vcpOptions[i].gameObject.SetActive(false);
            }
        }

        textBubble.MakeBubbleFitContent();
        background.MakeBubbleFitContent();
        GenericPopup.CenterPopup(gameObject, background, dismissButton);


        // For gems, every pooled tile is hidden after layout; only the ad tile can remain.
        if (vcp.currencyId == StatID.CurrencyGems)
        {
            for (int i = 0; i < optionCountMax; i++)
            {

                vcpOptions[i].gameObject.SetActive(false);
            }



        }
    }

    /// <summary>
    /// Menu variant: no shortfall or callback. It shows a title instead of the info bubble and
    /// lists every offer for the currency.
    /// </summary>
    public void ShowPopup(StatID currencyId)
    {
        Debug.Log("currencyID:" + currencyId);
        ShopItemManager.GetShopItemsByCategory();
        adButton.gameObject.SetActive(false);


        IAPTitleText.gameObject.SetActive(true);
        IAPTitleText.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString("ID_GET_CURRENCY_TITLE"), new string[] { VirtualCurrencyManager.GetCurrencyIconPlural(currencyId, 0, false) });
        IAPTitleText.ForceMeshUpdate();

        IAPInfoText.gameObject.SetActive(false);
        textBubble.gameObject.SetActive(false);

        List<VirtualCurrencyPurchase> offerOptions = VirtualCurrencyManager.GetVirtualCurrencyInAppPurchases(currencyId);

        // When there are more offers than tiles, the earliest ones are dropped and the last ones
        // kept, e.g. 7 offers and 5 tiles removes the first 2. A negative result skips the loop.
        int optionsToRemove = offerOptions.Count - vcpOptions.Count;

        for (int i = 0; i < optionsToRemove; i++)
        {
            offerOptions.RemoveAt(0);
        }


        int optionsDisplayed = 0;

        for (int i = 0; i < vcpOptions.Count; i++)
        {
            if (i < offerOptions.Count)
            {
                optionsDisplayed++;
                vcpOptions[i].gameObject.SetActive(true);
                vcpOptions[i].Initialise(offerOptions[i], PurchaseCallback);
            }
            else
            {
                vcpOptions[i].gameObject.SetActive(false);
            }
        }

        // The width comes from the first tile's bounds, with the same centring as the shortfall
        // overload.
        Bounds childSize = vcpOptions[0].gameObject.CalculateBounds();

        float totalWidth = childSize.size.x * optionsDisplayed;

        Vector3 nextPosition = new Vector3((-totalWidth * 0.5f) + (childSize.size.x * 0.5f), 0, 0);

        for (int i = 0; i < optionsDisplayed; i++)
        {
            {
                vcpOptions[i].transform.localPosition = nextPosition;
                nextPosition.x += childSize.size.x;
            }
        }

        background.MakeBubbleFitContent();

        GenericPopup.CenterPopup(gameObject, background, dismissButton, 1, IAPTitleText.gameObject);

        if (currencyId == StatID.CurrencyGems)
        {
            for (int i = 0; i < optionCountMax; i++)
            {
                vcpOptions[i].gameObject.SetActive(false);
            }

            SetAdWatchEnable();
        }
    }

    /// <summary>
    /// Always dismisses. With auto-purchase, the callback gets the result, a success spends
    /// purchasePrice under purchaseItemId, and a save follows either outcome when
    /// saveOnPurchaseSuccess is set.
    /// </summary>
    public void SuccessfulForfillment(bool success, string error)
    {
        Dismiss();
        if (autoPurchaseIfShortfallResolved)
        {
            if (successCallback != null)
                successCallback(success, error);

            if (success)
            {
                VirtualCurrencyManager.SinkCurrency(minimumPurchase.currencyId, purchasePrice, purchaseItemId);
            }
            if (saveOnPurchaseSuccess)
                LoadSaveManager.Save();
        }
    }

    public void PurchaseCallback(VirtualCurrencyPurchase vcp)
    {
        vcp.InitiatePurchase(SuccessfulForfillment);
    }

    public void AdWatchCallback(VirtualCurrencyPurchase vcp)
    {
        // The ad tile uses the same fulfilment path, with 0 and the placement chosen in ShowPopup.
        vcp.InitiatePurchase(SuccessfulForfillment, 0, adPlacement);
    }

    /// <summary>
    /// Pushes the popup and fills it; the defaults mean no callback, a price of 0 and no
    /// auto-purchase.
    /// </summary>
    public static NotEnoughCurrencyOptionsPopup Show(VirtualCurrencyPurchase vcp, int shortfall, string itemId, string itemToPurcahseInfo, System.Action<bool, string> callback = null, int price = 0, bool autoPurchaseIfShortfallResolved = false, string overrideAdPlacement = "",bool saveOnPurchase=true)
    {
        NotEnoughCurrencyOptionsPopup popup = UIPopupMananger.ShowPopup<NotEnoughCurrencyOptionsPopup>("NotEnoughCurrencyOptionsPopup", UIMenuManager.StackOptions.Push);
        popup.ShowPopup(vcp, shortfall, itemId, itemToPurcahseInfo, callback, price, autoPurchaseIfShortfallResolved, overrideAdPlacement, saveOnPurchase);
        return popup;
    }

    public static void Show(StatID currencyType)
    {
        {
            UIMenuManager.StackOptions stackOption = UIMenuManager.StackOptions.Push;

            // When this popup is already the current menu, it is opened with Pop instead of Push.
            if (UIPopupMananger.GetInstance().GetCurrentMenu() != null && UIPopupMananger.GetInstance().GetCurrentMenu().name == "NotEnoughCurrencyOptionsPopup")
            {
                stackOption = UIMenuManager.StackOptions.Pop;
            }

            UIPopupMananger.ShowPopup<NotEnoughCurrencyOptionsPopup>("NotEnoughCurrencyOptionsPopup", stackOption).ShowPopup(currencyType);
        }
    }


    void OnDrawGizmos()
    {
        // In the editor outside play mode, keeps the popup centred around its background while
        // editing.
        if (!Application.isPlaying)
        {
            GenericPopup.CenterPopup(gameObject, background, dismissButton);
        }
    }
}
