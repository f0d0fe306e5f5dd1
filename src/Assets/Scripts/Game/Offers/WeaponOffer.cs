using System;
using UnityEngine;

//Special offer subclass for weapon offers.
//Allows you to display, track and purchase a weapon offer through the store.
//Usage: Create a prefab of this class, adding a reference to the weapon you wish to be offered.
//You can then give that prefab to a SpecialOfferManager, which will display the offer.
public class WeaponOffer : SpecialOffer,IInAppPurchaseDescripter
{
    public WeaponItem weaponItem;
    public WeaponOfferStoreItem storePlacementPrefab;
    public WeaponOfferPopup offerPopup = null;
    public bool allowLockedItem = false;
		
    //Checks to see if there are any active offers for a given weapon
    public static bool HasActiveOfferForWeapon(WeaponItem weapon)
    {
        if (weapon == null)
        {
            return false;
        }
        var currentOffers = SpecialOfferManager.GetCurrentOffers();
        for (var i = 0; i < currentOffers.Count; i++)
        {
            var weaponOffer = currentOffers[i].GetComponent<WeaponOffer>();
            if (weaponOffer != null && weaponOffer.weaponItem.ItemId == weapon.ItemId)
            {
                return true;
            }
        }
			
        return false;
    }
    public static SpecialOffer GetActiveOfferForWeapon(WeaponItem weapon)
    {
        var currentOffers = SpecialOfferManager.GetCurrentOffers();
        for (var i = 0; i < currentOffers.Count; i++)
        {
            var weaponOffer = currentOffers[i].GetComponent<WeaponOffer>();
            if (weaponOffer != null && weaponOffer.weaponItem.ItemId == weapon.ItemId)
            {
                return weaponOffer;
            }
        }
        return null;
    }

    //Gets the price of the weapon with the correct currency and formatting
    public override string GetLocalizedDefaultPriceString()
    {
        if (!weaponItem.canBePurchased)
        {
            return "";
        }
        return VirtualCurrencyManager.GetCurrencyIconValue(weaponItem.purchaseCurrency, weaponItem.price, "#,##0");
    }

    //Returns true if the weapon can be purchased and it's value is greater then one
    public bool IsDiscountOffer
    {
        get
        {
            if (!weaponItem.canBePurchased)
            {
                return false;
            }
            return OfferValue > 1f;
        }
    }
    //Calculates the offer value by comparing the original price against the discounted price
    public float OfferValue
    {
        get
        {
            //Calculate the weapon's world-real value
            float originalValueInCents = (VirtualCurrencyManager.GetRealWorldValueInCents(weaponItem.purchaseCurrency) * weaponItem.price);
			
            //Calculate the weapon's offer world-real value
            float offerValueInCents = (int)inAppPurchase.USDCents;
            if (inAppPurchase.currencyType == CurrencyType.VirtualCurrency)
            {
                offerValueInCents = VirtualCurrencyManager.GetRealWorldValueInCents(inAppPurchase.virtualCurrencyId) * (int)inAppPurchase.virtualCurrencyPrice;
            }
			
            return ((float)originalValueInCents / (float)offerValueInCents);
        }
    }

    //Calculates the offer discount by comparing the original price against the offer price
    public float OfferDiscount
    {
        get
        {
            //Calculate the weapon's world-real value
            float originalValueInCents = (VirtualCurrencyManager.GetRealWorldValueInCents(weaponItem.purchaseCurrency) * weaponItem.price);
			
            //Calculate the weapon's offer world-real value
            float offerValueInCents = (int)inAppPurchase.USDCents;
            if (inAppPurchase.currencyType == CurrencyType.VirtualCurrency)
            {
                offerValueInCents = VirtualCurrencyManager.GetRealWorldValueInCents(inAppPurchase.virtualCurrencyId) * (int)inAppPurchase.virtualCurrencyPrice;
            }
			
            return (1f-(offerValueInCents / originalValueInCents));
        }
    }

    //Returns the offer value as a preformatted string
    public string GetValueText()
    {
        string valueText = "";
        var offerValue = OfferValue;
        if (offerValue < 2f)
        {
            valueText = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_VALUE", new string[] { offerValue.ToString("F1") });
        }
        else
        {
            valueText = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_VALUE", new string[] { Mathf.RoundToInt(offerValue).ToString("D") });
        }
        return valueText;
    }

    //Returns the offer discount as a preformatted string
    public string GetDiscountPercentText()
    {
        return LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_PERCENT_OFF", new string[] { (OfferDiscount * 100f).ToString("##0") });
    }

    //Gets how much time is left before the offer expires
    public TimeSpan GetOfferTimeLeft()
    {
        return SpecialOfferManager.GetOfferTimeLeft(gameObject.name);
    }
	
    //Returns true if the item's blueprint is unlocked (or locked items are allowed),
    //the player doesn't own the item yet and the item isn't a blueprint
    protected override bool IsOfferValidInternal()
    {
        return (allowLockedItem || weaponItem.IsBlueprintUnlocked()) && !weaponItem.IsOwned() && !weaponItem.IsBlueprint();
    }

    //Returns true if the weapon already has an active offer or is a daily blueprint
    public override bool IsSimilarOfferActive()
    {
        return GetActiveOfferForWeapon(weaponItem) || DailyBlueprintItemsManager.IsDailyBlueprint(weaponItem);
    }
	
    //Called when the offer expires
    public override void EndOffer()
    {
        weaponItem.OnChanged();
    }

    //Displays the offer with a pop-up
    public override void ShowOffer(Action dismissedCallback, string placement)
    {
        base.ShowOffer(null, placement);
        var offer = Instantiate(this);
        offer.gameObject.name = gameObject.name;
        offer.inAppPurchase.AddDescripter(this);
        WeaponOfferPopup.Show(offer, dismissedCallback, placement);
        weaponItem.OnChanged();
    }

    //Returns a scrolling menu element that can be placed in a scrolling menu
    public override ScrollingMenuElement GetStorePlacement()
    {
        var storeItem = Instantiate(storePlacementPrefab);
        var offer = Instantiate(this);
        offer.gameObject.name = gameObject.name;
        storeItem.Initialise(offer);
        return storeItem.scrollingMenuElement;
    }

    public string GetDescription()
    {
        return weaponItem.GetLocalisedName();
    }

    public string GetDescriptionConnector()
    {
        return " ";
    }

    public int GetDescriptionOrder()
    {
        return 0;
    }
}
