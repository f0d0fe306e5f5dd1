/*
 * Fills one store card for a reward-case offer and keeps its countdown current. Initialise must be
 * called first: it picks the expiry text, mounts the case model, applies tier colouring and
 * prices, and shows either the timer or the one-time badge. Update then refreshes the timer for
 * respawn-based offers, and ShowOffer reopens the offer from the store.
 */
using System;
using UnityEngine;
using TMPro;

public class RewardCaseOfferStoreItem : MonoBehaviour
{
    public WeaponUIMount mount;
    public TextMeshPro price;
    public TextMeshPro oldPrice;
    
    public TextMeshPro caseName;
    public Renderer tierIcon;

    public GameObject oneTimeOfferObject;
    public GameObject timerObject;
    public TextMeshPro timerText;
    
    public GameObject percentOffObject;
    public TextMeshPro percentOffText;
    
    public ScrollingMenuElement scrollingMenuElement;
    
    private RewardCaseOffer currentOffer;
    public RaritySettings tierDefinition;

    /// <summary>
    /// Text shown once time runs out; Initialise chooses it by whether the offer can repeat.
    /// </summary>
    private string expiredString = "";
    /// <summary>
    /// Starts at zero, so the first Update that has time left always writes the timer.
    /// </summary>
    private TimeSpan lastTimeLeft = new TimeSpan(0);
    
    // 正在露出的不同offer的卡片
    public void Initialise(RewardCaseOffer offer)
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

        RewardCase rewardCase = offer.rewardCase;

        mount.MountInstanceOfPrefab(rewardCase.gameObject, false);
        caseName.text = rewardCase.GetLocalisedName();
        // The case's guaranteed tier, cast from its enum to int, indexes graphicDefinitions for
        // both the name gradient and the icon.
        int num = (int) rewardCase.rewards.atLeastOneOfTeir;
        caseName.colorGradient = tierDefinition.graphicDefinitions[num].textGradient;
        tierIcon.sharedMaterial = tierDefinition.graphicDefinitions[num].iconMaterial;

        price.text = offer.GetLocalizedPriceString();
        price.fontMaterial = offer.GetPriceMaterial(price.fontMaterial);
        
        oldPrice.text = offer.GetLocalizedDefaultPriceString();
        // The percent badge shows only when the discount is above zero, but its text is set either
        // way.
        percentOffObject.SetActive(offer.OfferDiscount > 0.0f);
        percentOffText.text = offer.GetDiscountPercentText();
        
        // Both indicators are hidden first, so a reused card never shows both.
        if (timerObject != null)
        {
            timerObject.SetActive(false);
        }
        
        if (oneTimeOfferObject != null)
        {
            oneTimeOfferObject.SetActive(false);
        }

        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.RespawnBased)
        {
            if (timerObject != null)
            {
                timerObject.SetActive(true);
            }
            
            timerText.text = LocalisationManager.GetTimerString(currentOffer.GetOfferTimeLeft(), 2, 2);
            timerText.ForceMeshUpdate();
        }
        else // 一次性优惠
        {
            if (oneTimeOfferObject != null)
            {
                oneTimeOfferObject.SetActive(true);
            }
        }
    }
    
    private void Update()
    {
        if (currentOffer != null)
        {
            if (currentOffer.offerType == SpecialOfferType.RespawnBased)
            {
                TimeSpan time = currentOffer.GetOfferTimeLeft();
                
                if (time.TotalSeconds > 0)
                {
                    // Limits text rebuilds: with 59:30 last shown, a reading of 59:29.5 differs by
                    // 0.5 s and is skipped, while 59:28.9 differs by 1.1 s and redraws.
                    if (Mathf.Abs((float) (lastTimeLeft - time).TotalSeconds) > 1.0f)
                    {
                        lastTimeLeft = time;
                        timerText.text = LocalisationManager.GetTimerString(time);
                    }
                }
                else if (timerText.text != expiredString)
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
            // No dismiss callback; the placement tag marks the store as the source.
            currentOffer.ShowOffer(null, "StoreItem");
        }
    }
}
