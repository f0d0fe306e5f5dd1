/*
 * Shows a full-screen popup for a weapon offer and handles buying it. The static Show opens the
 * popup prefab, then ShowOffer fills in the weapon model, tier graphics, prices, title and timer
 * texts, and subscribes to the offer's purchase event. Update keeps the countdown current. A
 * completed purchase runs OnPurchased, which gives the weapon to the player and calls Dismiss.
 * Dismiss runs the caller's callback, tells the offer, destroys the offer component and clears the
 * weapon mount.
 */
using System;
using UnityEngine;
using TMPro;

public class WeaponOfferPopup : MonoBehaviour
{
    public WeaponUIMount mount;
    public TextMeshPro price;
    public TextMeshPro oldPrice;
    public GameObject strike;
    public TextMeshPro weaponName;
    public TextMeshPro weaponDescription;
    public TextMeshPro weaponTier;
    public Renderer tierIcon;
    public Renderer weaponTierBackground;
    public TextMeshPro offerTitle;
    public StretchyBubbleBackground offerTitleBackground;
    public TextMeshPro offerSubText;
    public TextMeshPro timerText;
    public SoundEffectDefinition lightningSound;
    public GameObject offerValueObject;
    public TextMeshPro offerValueText;
    private WeaponOffer currentOffer;
    /// <summary>
    /// Indexed by the weapon's tier cast to int, so it needs an entry for every tier value in use.
    /// </summary>
    public RarityGraphicDefinition[] tierDefinition;

    private MaterialPropertyBlock weaponTierBackgroundBlock;

    private void ShowOffer(WeaponOffer offer, Action dismissed, string placement)
    {
        currentPlacement = placement;
        dismissedAction = dismissed;
        SoundEffectManager.Play(lightningSound, gameObject);
        currentOffer = offer;

        var weapon = offer.weaponItem;
        mount.MountInstanceOfWeapon(weapon.ModifiedWeaponPrefab);

        weaponName.text = weapon.GetLocalisedName();
        weaponDescription.text = weapon.GetLocalisedItemDescription();

        tierIcon.sharedMaterial = tierDefinition[(int)weapon.tier].iconMaterial;
        weaponTier.color = tierDefinition[(int)weapon.tier].textGradient.topLeft;
        weaponTier.text = tierDefinition[(int)weapon.tier].GetLocalisedName();

        if (weaponTierBackgroundBlock == null)
        {
            weaponTierBackgroundBlock = new MaterialPropertyBlock();
        }
        weaponTierBackgroundBlock.SetColor(Constants.ShaderProperties.GradientTopId, tierDefinition[(int)weapon.tier].textGradient.topLeft);
        weaponTierBackgroundBlock.SetColor(Constants.ShaderProperties.GradientBottomId, tierDefinition[(int)weapon.tier].textGradient.bottomLeft);
        weaponTierBackground.SetPropertyBlock(weaponTierBackgroundBlock);
			
        // Random.Range(0,3) yields 0 to 2, so the key ends in 01, 02 or 03. Offers that cannot
        // repeat replace this with the matching one-time key.
        callToAction = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_CALL_TO_ACTION_" + (UnityEngine.Random.Range(0,3) + 1).ToString("D2"));
        if (!offer.canRepeat)
        {
            callToAction = LocalisationManager.GetLocalisedString("ID_ONE_TIME_OFFER_SUB_TEXT_CALL_TO_ACTION_" + (UnityEngine.Random.Range(0, 3) + 1).ToString("D2"));
        }
        price.text = offer.GetLocalizedPriceString();
        price.fontSharedMaterial = offer.GetPriceMaterial( price.fontSharedMaterial );

        // For a discount, the struck-through normal price is shown. Otherwise the old-price line
        // carries the call to action instead.
        if (offer.IsDiscountOffer)
        {
            if ( strike != null )
            {
                strike.SetActive(true);
            }
            oldPrice.text = offer.GetLocalizedDefaultPriceString();
        }
        else
        {
            if (strike != null)
            {
                strike.SetActive(false);
            }
            oldPrice.text = callToAction;
        }

        if (offerTitle != null)
        {
            offerTitle.text = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_01");
        }
        // Uses OfferValue, which is the normal price divided by the offer price. For example, a
        // weapon worth 1000 cents offered for 400 gives 2.5: the value badge shows, the title
        // switches to ID_SPECIAL_OFFER_02 because the value is at least 2, and the badge reads 60%
        // off.
        if (offerValueObject != null)
        {
            offerValueObject.SetActive(offer.OfferValue > 1);
            if (offer.IsDiscountOffer)
            {
                offerValueText.text = offer.GetDiscountPercentText();
            }
            if (offerTitle != null && offer.OfferValue >= 2f)
            {
                offerTitle.text = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_02");
            }
        }
			
        if (offerTitle != null && offerTitleBackground != null)
        {
            // The title mesh is rebuilt first so the bubble measures the new text rather than the
            // old.
            offerTitle.ForceMeshUpdate();
            offerTitleBackground.MakeBubbleFitContent();
        }
			
        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.LimitedTime)
        {
            if (currentOffer.canRepeat)
            {
                expiringString = LocalisationManager.GetLocalisedString("ID_EXPIRING_OFFER_SUB_TEXT");
            }
            else
            {
                expiringString = LocalisationManager.GetLocalisedString("ID_LAST_CHANCE_OFFER_SUB_TEXT");
            }
				
            // If a limited offer has already run out, the text goes straight to the expiring state
            // that Update would otherwise switch to.
            if (currentOffer.GetOfferTimeLeft().TotalSeconds > 0)
            {
                timerText.text = LocalisationManager.GetTimerString(currentOffer.GetOfferTimeLeft());
                timerText.ForceMeshUpdate();
                offerSubText.text = LocalisationManager.GetLocalisedString("ID_LIMITED_TIME_OFFER_SUB_TEXT");
            }
            else
            {
                if (currentOffer.IsDiscountOffer)
                {
                    timerText.text = callToAction;
                }
                else
                {
                    timerText.text = "";
                }
                timerText.ForceMeshUpdate();
                offerSubText.text = expiringString;
            }
        }
        else if (timerText != null)
        {
            if (currentOffer.IsDiscountOffer)
            {
                timerText.text = callToAction;
            }
            else
            {
                timerText.text = "";
            }
            timerText.ForceMeshUpdate();
            offerSubText.text = LocalisationManager.GetLocalisedString("ID_ONE_INSTANT_OFFER_SUB_TEXT");
        }
        // The popup learns of a finished purchase only through this subscription, which starts the
        // OnPurchased handler.
        currentOffer.inAppPurchase.onPurchased += OnPurchased;
    }

    private void OnPurchased()
    {
        // OfferSuccessful gets the mount before Dismiss clears it, and Dismiss also runs the
        // dismissed callback after a purchase.
        currentOffer.weaponItem.Own();
        currentOffer.weaponItem.Equip(true, true);
        currentOffer.OfferSuccessful(currentPlacement, mount);
        Dismiss();
    }

    private void Update()
    {
        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.LimitedTime)
        {
            var time = currentOffer.GetOfferTimeLeft();
            if (time.TotalSeconds > 0)
            {
                // The timer text is rewritten only when the time left has moved more than one
                // second from the last value written. lastTimeLeft starts at zero, so the first
                // Update with time remaining always writes.
                if (Mathf.Abs((float)(lastTimeLeft-time).TotalSeconds) > 1f)
                {
                    lastTimeLeft = time;
                    timerText.text = LocalisationManager.GetTimerString(time);
                }
            }
            else
            {
                // Comparing against expiringString makes the expired switch happen once instead of
                // every frame.
                if (offerSubText.text != expiringString)
                {
                    offerSubText.text = expiringString;
                    if (currentOffer.IsDiscountOffer)
                    {
                        timerText.text = callToAction;
                    }
                    else
                    {
                        timerText.text = "";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filled only for limited-time offers; for other offers it stays empty.
    /// </summary>
    private string expiringString = "";
    private string callToAction = "";
    private string currentPlacement = "";
    private TimeSpan lastTimeLeft = new TimeSpan(0);
    public static WeaponOfferPopup Show(WeaponOffer offer, Action dismissed, string placement)
    {
        WeaponOfferPopup popup = null;
        if (offer.offerPopup != null)
        {
            // The configured popup prefab is looked up by its GameObject name; without one, the
            // default WeaponOfferPopup is pushed.
            popup = UIPopupMananger.ShowPopup<WeaponOfferPopup>(offer.offerPopup.gameObject.name, UIMenuManager.StackOptions.Push);
        }
        else
        {
            popup = UIPopupMananger.ShowPopup<WeaponOfferPopup>("WeaponOfferPopup", UIMenuManager.StackOptions.Push);
        }
        popup.ShowOffer(offer, dismissed, placement);
        return popup;
    }

    public void TryPurchase()
    {
        // Only starts the purchase; success comes back through the onPurchased event wired up in
        // ShowOffer.
        currentOffer.inAppPurchase.InitiatePurcahse(false);
    }

    public bool Dismissed { get; set; }

    private Action dismissedAction;

    /// <summary>
    /// Order: the caller's callback runs first, then the offer is notified and destroyed, the mount
    /// is cleared, and the popup leaves the stack.
    /// </summary>
    public void Dismiss()
    {
        if (dismissedAction!=null)
        {
            dismissedAction();
        }
        if (currentOffer != null)
        {
            currentOffer.OnDismiss();
            Destroy(currentOffer);
        }
        mount.ClearWeaponMount();
        Dismissed = true;
        UIPopupMananger.Dismiss<WeaponOfferPopup>(this, UIMenuManager.TransitionType.Forward);
    }
}
