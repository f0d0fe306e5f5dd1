/*
 * Builds a store list tile for a weapon offer. Initialise fills in the weapon model, name, tier
 * icon, offer and normal prices and the percent-off badge. It shows either a countdown for
 * limited-time offers or a one-time marker for other offers. Update refreshes the countdown and
 * swaps in an expired message once time runs out. Selecting the tile calls ShowOffer, which opens
 * the full offer popup through the offer itself.
 */
using System;
using UnityEngine;
using TMPro;

public class WeaponOfferStoreItem : MonoBehaviour
{
    public WeaponUIMount mount;
    public TextMeshPro price;
    public TextMeshPro oldPrice;
    public TextMeshPro weaponName;
    public Renderer tierIcon;
    public GameObject oneTimeOfferObject;
    public GameObject timerObject;
    public TextMeshPro timerText;
    public GameObject percentOffObject;
    public TextMeshPro percentOffText;
    public ScrollingMenuElement scrollingMenuElement;
    private WeaponOffer currentOffer;

    /// <summary>
    /// Set by Initialise: the last-chance text for offers that cannot repeat, the expiring text
    /// otherwise.
    /// </summary>
    private string expiredString = "";
    private TimeSpan lastTimeLeft = new TimeSpan(0);

    public void Initialise(WeaponOffer offer)
    {
        if (!offer.canRepeat)
        {
            expiredString = LocalisationManager.GetLocalisedString("ID_LAST_CHANCE_OFFER_SUB_TEXT");
        }
        else
        {
            expiredString = LocalisationManager.GetLocalisedString("ID_EXPIRING_OFFER_SUB_TEXT");
        }
        currentOffer = offer;
        var weapon = offer.weaponItem;
        mount.MountInstanceOfWeapon(weapon.ModifiedWeaponPrefab);
        weaponName.text = weapon.GetLocalisedName();
			
        tierIcon.sharedMaterial = weapon.TierIcon;
        price.text = offer.GetLocalizedPriceString();
        price.fontMaterial = offer.GetPriceMaterial(price.fontMaterial);

        oldPrice.text = offer.GetLocalizedDefaultPriceString();
        // The badge shows only when the offer price is below the weapon's normal value, but its
        // text is written either way.
        percentOffObject.SetActive(offer.OfferDiscount > 0);
        percentOffText.text = offer.GetDiscountPercentText();
        // Both optional markers are hidden first, and then exactly one of them is enabled,
        // depending on the offer type.
        if (timerObject != null)
        {
            timerObject.SetActive(false);
        }
        if (oneTimeOfferObject != null)
        {
            oneTimeOfferObject.SetActive(false);
        }

        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.LimitedTime)
        {
            if (timerObject != null)
            {
                timerObject.SetActive(true);
            }
            timerText.text = LocalisationManager.GetTimerString(currentOffer.GetOfferTimeLeft(), 2, 2);
            timerText.ForceMeshUpdate();
        }
        else
        {
            if (oneTimeOfferObject != null)
            {
                oneTimeOfferObject.SetActive(true);
            }
        }
    }

    private void Update()
    {
        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.LimitedTime)
        {
            var time = currentOffer.GetOfferTimeLeft();
            if (time.TotalSeconds > 0)
            {
                // As in the popup, the countdown is rewritten only after the time left has moved
                // more than one second since the last write.
                if (Mathf.Abs((float)(lastTimeLeft-time).TotalSeconds) > 1f)
                {
                    lastTimeLeft = time;
                    timerText.text = LocalisationManager.GetTimerString(time);
                }
            }
            else
            {
                // The expired text is written once, and later frames leave it unchanged.
                if (timerText.text != expiredString)
                {
                    timerText.text = expiredString;
                }	
            }
        }
    }

    public void ShowOffer()
    {
        if (currentOffer != null)
        {
            // Opens the popup under the placement "StoreItem" with no dismiss callback.
            currentOffer.ShowOffer(null, "StoreItem");
        }
    }
}
