/*
 * Offers a reward case as a priced special offer that is measured against a standard offer. The
 * static helpers scan SpecialOfferManager's current offers for one tied to a given case.
 * OfferValue and OfferDiscount compare the real-world cent value of the two prices and feed the
 * localised value and percent labels. ShowOffer and GetStorePlacement each work on a clone of this
 * object, renamed to the source name so name-keyed lookups such as the time left still match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardCaseOffer : SpecialOffer, IInAppPurchaseDescripter
{
    public RewardCase rewardCase;
    
    /// <summary>
    /// The reference offer the value and discount are measured against.
    /// </summary>
    public RewardCaseOffer standardOffer;
    
	public RewardCaseOfferStoreItem storePlacementPrefab;
	public RewardCaseOfferPopup offerPopup;
    
    /// <summary>
    /// A null case returns false; otherwise it returns true on the first current offer whose
    /// RewardCaseOffer has the same case.
    /// </summary>
    public static bool HasActiveOfferForRewardCase(RewardCase rewardCase)
    {
        if (rewardCase == null)
        {
            return false;
        }

        List<SpecialOffer> offers = SpecialOfferManager.GetCurrentOffers();
        for (int i = 0; i < offers.Count; ++i)
        {
            if (offers[i].GetComponent<RewardCaseOffer>().rewardCase == rewardCase)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the first match in offer-list order, or null when none matches.
    /// </summary>
    public static SpecialOffer GetActiveOfferForRewardCase(RewardCase rewardCase)
    {
        List<SpecialOffer> offers = SpecialOfferManager.GetCurrentOffers();
        for (int i = 0; i < offers.Count; ++i)
        {
            RewardCaseOffer offer = offers[i].GetComponent<RewardCaseOffer>();
            if (offer.rewardCase == rewardCase)
            {
                return offer;
            }
        }
        return null;
    }

    
    public override string GetLocalizedDefaultPriceString()
    {
        return inAppPurchase.LocalizedPriceString;
    }
    
    public bool IsDiscountOffer
    {
        get
        {
            return OfferValue > 1f;
        }
    }

    /// <summary>
    /// Ratio of standard to current value; for example, standard 1000 cents against current 500
    /// cents gives 2.0. Each price is truncated to an int before it is multiplied.
    /// </summary>
    public float OfferValue
    {
        get
        {
            float standardOfferValue = VirtualCurrencyManager.GetRealWorldValueInCents(standardOffer.inAppPurchase.virtualCurrencyId) * (int)standardOffer.inAppPurchase.virtualCurrencyPrice;
            float currentOfferValue = VirtualCurrencyManager.GetRealWorldValueInCents(inAppPurchase.virtualCurrencyId) * (int)inAppPurchase.virtualCurrencyPrice;
            return standardOfferValue / currentOfferValue;
        }
    }

    /// <summary>
    /// The same inputs as OfferValue, given as the fraction saved; 500 against 1000 gives 0.5.
    /// </summary>
    public float OfferDiscount
    {
        get
        {
            float standardOfferValue = VirtualCurrencyManager.GetRealWorldValueInCents(standardOffer.inAppPurchase.virtualCurrencyId) * (int)standardOffer.inAppPurchase.virtualCurrencyPrice;
            float currentOfferValue = VirtualCurrencyManager.GetRealWorldValueInCents(inAppPurchase.virtualCurrencyId) * (int)inAppPurchase.virtualCurrencyPrice;
            
            return 1f - (currentOfferValue/standardOfferValue);
        }
    }

    public string GetValueText()
    {
        string val = "";
        float value = OfferValue;
        // Values under 2 keep one decimal, such as 1.5; larger ones are rounded to whole numbers,
        // so 2.6 shows as 3.
        if(value < 2)
        {
            val = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_VALUE", value.ToString("F1"));
        }
        else
        {
            val = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_VALUE", Mathf.RoundToInt(value).ToString("D"));
        }
        return val;
    }

    public string GetDiscountPercentText()
    {
        // A discount of 0.5 becomes 50 and is formatted with no decimals as "50".
        return LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_PERCENT_OFF", (OfferDiscount * 100).ToString("##0"));
    }

    public TimeSpan GetOfferTimeLeft()
    {
        return SpecialOfferManager.GetOfferTimeLeft(gameObject.name);    
    }

    /// <summary>
    /// The offer holds only while the blueprints available at the case's guaranteed tier exceed the
    /// case's total of that tier.
    /// </summary>
    protected override bool IsOfferValidInternal()
    {
        return LoadoutManager.GetBlueprintsAvailable(rewardCase.rewards.atLeastOneOfTeir) > rewardCase.rewards.totalOfTeir;
    }

    public override bool IsSimilarOfferActive()
    {
        // The returned offer converts to bool through UnityEngine.Object, which is true when an
        // offer is found.
        return GetActiveOfferForRewardCase(rewardCase);
    }

    public override void EndOffer()
    {
    }

    public override void ShowOffer(Action dismissedCallback, string placement)
    {
		// The base call gets no callback, because the dismissed callback goes to the popup, which
		// calls it when it closes.
		base.ShowOffer(null, placement);
        RewardCaseOffer instance = Instantiate(this);
        instance.gameObject.name = gameObject.name;
        // Registers this source object, not the clone, as the purchase's descripter.
        instance.inAppPurchase.AddDescripter(this);
		RewardCaseOfferPopup.Show(instance, dismissedCallback, placement);
    }
    
    public override ScrollingMenuElement GetStorePlacement()
    {
        // The store item and a renamed clone of the offer are paired, and the item's scrolling
        // element is handed to the menu.
        RewardCaseOfferStoreItem storeOffer = Instantiate(storePlacementPrefab);
        RewardCaseOffer instance = Instantiate(this);
        instance.gameObject.name = gameObject.name;
        storeOffer.Initialise(instance);
        return storeOffer.scrollingMenuElement;
    }

    #region IInAppPurchaseDescripter
    public string GetDescription()
    {
        return rewardCase.GetLocalisedName();
    }

    public string GetDescriptionConnector()
    {
        return " ";
    }

    public int GetDescriptionOrder()
    {
        return 0;
    }
    #endregion
}
