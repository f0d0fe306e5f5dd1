/*
 * Base behaviour for a time-limited offer tied to an InAppPurchase. The offer's id is the
 * GameObject's name, its "shown" flag is an unlock id in UnlockablesManager, and its timing and
 * ending go through SpecialOfferManager. Subclasses override the virtual hooks to add their own
 * validity rules, presentation, store placement and reward on success.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class SpecialOffer : MonoBehaviour {
    
    public SpecialOfferType offerType;
    public bool offerIfAffordable = true;
    public bool canRepeat = false;
    public int offerDurationHours = 24;     // 优惠持续时间
    public InAppPurchase inAppPurchase;     // 设置价格有关信息      
    
    // 判断是否还有时间再回来点击购买按钮拿礼包奖励
    public TimeSpan Duration
    {
        get { return TimeSpan.FromHours(offerDurationHours); }
    }

    public TimeSpan GetTimeRemainging()
    {
        // The remaining time comes from SpecialOfferManager.
        return SpecialOfferManager.GetOfferTimeLeft(this);
    }

    public string OfferId
    {
        get
        {
            return gameObject.name;
        }
        // Renames the GameObject and gives the purchase the same id, keeping the two matched.
        // ShownId changes with it, so earlier shown-state is not carried over.
        set
        {
            gameObject.name = value;
            if (inAppPurchase != null)
            {
                inAppPurchase.id = value;
            }
        }
    }

    public string ShownId
    {
        get { return "OFFER_SHOWN_" + OfferId; }
    }
    public string GetLocalizedPriceString()
    {
        string price = inAppPurchase.LocalizedPriceString;

        return price;
    }
    public Material GetPriceOnTopMaterial(Material defaultMaterial)
    {
        // Real-money prices use the caller's material; virtual-currency prices use that currency's
        // text material.
        return inAppPurchase.currencyType == CurrencyType.RealMoney
            ? defaultMaterial
            : VirtualCurrencyManager.GetCurrencyTextOnTopMaterial(inAppPurchase.virtualCurrencyId);
    }

    public Material GetPriceMaterial(Material defaultMaterial)
    {
        return inAppPurchase.currencyType == CurrencyType.RealMoney
            ? defaultMaterial
            : VirtualCurrencyManager.GetCurrencyTextMaterial(inAppPurchase.virtualCurrencyId);
    }

    /// <summary>
    /// Virtual so a subclass can show a different reference price; the base returns the same string
    /// as GetLocalizedPriceString.
    /// </summary>
    public virtual string GetLocalizedDefaultPriceString()
    {
        string price = inAppPurchase.LocalizedPriceString;

        return price;
    }

    public void MarkAsShown()
    {
        // 一次性优惠
        if (!canRepeat)
        {
            UnlockablesManager.Unlock(ShownId); 
        }
    }

    public bool HasBeenShown()
    {
        return UnlockablesManager.IsUnlocked(ShownId);
    }

    // 判断优惠是否有效
    public bool IsOfferValid()
    {
        // Only applies when offerIfAffordable is false and the price is in virtual currency. For
        // example, a price of 100 with a balance of 150 makes the offer invalid, while a balance
        // of 80 falls through to IsOfferValidInternal. Real-money offers always skip this check.
        if (!offerIfAffordable && inAppPurchase.currencyType == CurrencyType.VirtualCurrency &&
            (int)inAppPurchase.virtualCurrencyPrice <= VirtualCurrencyManager.GetTotal(inAppPurchase.virtualCurrencyId))
        {
            return false;
        }

        return IsOfferValidInternal();
    }

    protected virtual bool IsOfferValidInternal()
    {
        return true;
    }

    public virtual bool IsSimilarOfferActive()
    {
        return false;
    }

    public virtual void EndOffer()
    {
    }

    public virtual void ShowOffer(Action dismissed, string placement)
    {
        // The base shows nothing: it records the offer as shown and calls dismissed straight away.
        MarkAsShown();

        if (dismissed != null)
        {
            dismissed();
        }
    }

    public virtual ScrollingMenuElement GetStorePlacement()
    {
        return null;
    }

    public void OfferSuccessful(string placement, WeaponUIMount uiMount = null)
    {
        // The offer is ended in the manager before the subclass reward hook runs.
        SpecialOfferManager.EndOffer(this);
        OnOfferSuccess(uiMount);
    }

    public virtual void OnOfferSuccess(WeaponUIMount uiMount)
    {
    }

    public void OnDismiss()
    {
        // Closing an offer ends it only after its time has run out; otherwise it stays live.
        if (SpecialOfferManager.HasOfferExpired(this))
        {
            SpecialOfferManager.EndOffer(this);
        }
    }
}
