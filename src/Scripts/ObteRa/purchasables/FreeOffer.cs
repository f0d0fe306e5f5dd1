/*
 * Offers a free item described by localisation ids and shows it in a FreeOfferPopup. The
 * descripter methods supply the text the purchase uses to describe itself.
 */
using System;
using TMPro;
using UnityEngine;

public class FreeOffer : SpecialOffer, IInAppPurchaseDescripter
{
    public GameObject icon;

    public string nameId;
    public string descriptionId;
    
    public TMP_ColorGradient headingColour;

    public FreeOfferPopup offerPopup;

    public string LocalisedName
    {
        get
        {
            return LocalisationManager.GetLocalisedString(nameId);
        }
    }

    public string GetDescription()
    {
        return LocalisationManager.GetLocalisedString(descriptionId);
    }

    public string GetDescriptionConnector()
    {
        return " ";
    }

    public int GetDescriptionOrder()
    {
        return 0;
    }

    /// <summary>
    /// The popup receives a renamed clone, keeping the name that name-keyed offer lookups use; the
    /// dismissed callback goes to the popup, not the base.
    /// </summary>
    public override void ShowOffer(Action dismissedCallback, string placement)
    {
        base.ShowOffer(null, placement);

        FreeOffer instance = Instantiate(this);
        instance.gameObject.name = gameObject.name;
        instance.inAppPurchase.AddDescripter(this);
        FreeOfferPopup.Show(instance, dismissedCallback, placement);
    }
}
