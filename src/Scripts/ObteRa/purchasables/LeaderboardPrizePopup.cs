/*
 * Popup that presents a leaderboard prize. Show pushes the prefab the offer names, or the default,
 * and fills it from the offer. Collect completes the purchase, reports success and dismisses.
 * Dismiss calls the caller's callback, notifies and destroys the offer, clears the mount and pops
 * the popup.
 */
using System;
using TMPro;
using UnityEngine;

public class LeaderboardPrizePopup : MonoBehaviour
{
    public WeaponUIMount mount;

    public TextMeshPro prizeText;
    public TextMeshPro modeRound;
    public TextMeshPro positionText;

    public SoundEffectDefinition popOnSound;

    private LeaderboardPrizeOffer currentOffer;
    private Action dismissedAction;
    private string currentPlacement = "";

    private void ShowOffer(LeaderboardPrizeOffer offer, Action dismissed, string placement)
    {
        currentPlacement = placement;
        dismissedAction = dismissed;

        SoundEffectManager.Play(popOnSound, gameObject);

        currentOffer = offer;
        mount.MountInstanceOfPrefab(offer.icon);       
        prizeText.colorGradient = offer.prizeColour;
        prizeText.text = offer.prizeName;

        // The position and mode texts are optional, so a popup prefab can leave either out.
        if ( positionText != null )
        {
            // The position is zero-based, so position 0 is passed as place 1.
            positionText.text = LocalisationManager.GetLocalisedString("ID_LEADERBOARD_PRIZE_POPUP_POSITION", LocalisationManager.GetPlaceString(offer.position + 1));
        }
        
        if ( modeRound != null )
        {
            modeRound.text = LocalisationManager.GetLocalisedString("ID_LEADERBOARD_PRIZE_POPUP_MODE_ROUND", offer.round.ToString("#,##0"));
        }
    }
    public static LeaderboardPrizePopup Show(LeaderboardPrizeOffer offer, Action dismissed, string placement)
    {
        LeaderboardPrizePopup popup = null;

        // A custom prefab is looked up by its object name; otherwise the default
        // "LeaderboardPrizePopup" is used.
        if (offer.offerPopup != null)
        {
            popup = UIPopupMananger.ShowPopup<LeaderboardPrizePopup>(offer.offerPopup.gameObject.name, UIMenuManager.StackOptions.Push);
        }
        else
        {
            popup = UIPopupMananger.ShowPopup<LeaderboardPrizePopup>("LeaderboardPrizePopup", UIMenuManager.StackOptions.Push);
        }
        popup.ShowOffer(offer, dismissed, placement);
        return popup;
    }
    
    
    
    public void OnCollect()
    {
        // The purchase must be marked before OfferSuccessful, which ends in OnOfferSuccess opening
        // the crate popup.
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
        

        // The callback runs first, while the offer is still alive.
        if (dismissedAction != null)
        {
            dismissedAction();
        }

        if ( currentOffer != null )
        {
            currentOffer.OnDismiss();
            // Destroy on a component removes that component only, not its GameObject.
            Destroy(currentOffer);
        }

        mount.ClearWeaponMount();

        // The flag is set before the popup manager pops this popup.
        Dismissed = true;
        UIPopupMananger.Dismiss<LeaderboardPrizePopup>(this, UIMenuManager.TransitionType.Forward);
    }
}
