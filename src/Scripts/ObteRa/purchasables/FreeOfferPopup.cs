/*
 * Popup for a free offer. Show pushes the popup, then fills its mount, name, description and
 * heading colour from the offer. Collect marks the purchase, reports success and dismisses.
 * Dismiss runs the caller's callback, notifies and destroys the offer, clears the mount and pops
 * the popup.
 */
using System;
using TMPro;
using UnityEngine;

public class FreeOfferPopup : MonoBehaviour
{
    public WeaponUIMount mount;

    public TextMeshPro itemName;
    
    public TextMeshPro description;

    public SoundEffectDefinition lightningSound;

    private FreeOffer currentOffer;
    public RarityGraphicDefinition[] tierDefinition;

    private Action dismissedAction;
    private string currentPlacement = "";
    
    private void ShowOffer(FreeOffer offer, Action dismissed, string placement)
    {
        currentPlacement = placement;
        dismissedAction = dismissed;

        SoundEffectManager.Play(lightningSound, gameObject);

        currentOffer = offer;
        mount.MountInstanceOfPrefab(offer.icon);
        itemName.text = offer.LocalisedName;
        description.text = offer.GetDescription();
       
        // Without a preset, clearing it lets the plain white gradient apply, so a previous offer's
        // colours don't carry over.
        if ( offer.headingColour != null )
        {
            itemName.colorGradientPreset = offer.headingColour;
        }
        else
        {
            itemName.colorGradientPreset = null;
            itemName.colorGradient = new VertexGradient(Color.white);
        }
    }

    public static FreeOfferPopup Show(FreeOffer offer, Action dismissed, string placement)
    {
        FreeOfferPopup popup = null;

        // A custom popup prefab is looked up by its object name; otherwise the default
        // "FreeOfferPopup" is used.
        if ( offer.offerPopup != null )
        {
            popup = UIPopupMananger.ShowPopup<FreeOfferPopup>(offer.offerPopup.gameObject.name, UIMenuManager.StackOptions.Push);
        }
        else
        {
            popup = UIPopupMananger.ShowPopup<FreeOfferPopup>("FreeOfferPopup", UIMenuManager.StackOptions.Push);
        }
        popup.ShowOffer(offer, dismissed, placement);
        return popup;
    }
    
    public void OnCollect()
    {
    	// The purchase is completed before success is reported, and only then is the popup
    	// dismissed.
    	currentOffer.inAppPurchase.OnPurhased();
    	currentOffer.OfferSuccessful(currentPlacement, mount);
    	
        Dismiss();        
    }
    
    public bool Dismissed
    {
        get;
        set;
    }

    public void Dismiss()
    {

        // The callback runs before the offer is torn down, so it can still read the current offer.
        if ( dismissedAction != null )
        {
            dismissedAction();
        }

    	if ( currentOffer != null )
    	{
    		currentOffer.OnDismiss();
    		Destroy(currentOffer);
    	}
    	
    	// The mount is cleared so the next offer starts empty.
    	mount.ClearWeaponMount();
    	Dismissed = true;
        UIPopupMananger.Dismiss<FreeOfferPopup>(this, UIMenuManager.TransitionType.Forward);
    }
}
