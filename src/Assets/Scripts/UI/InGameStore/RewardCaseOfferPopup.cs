/*
 * Shows a popup for one reward-case offer. The static Show opens the popup through the popup
 * manager, then fills it from the offer: case model, tier styling, reward ranges, price or
 * discount, title and timer text. While the popup is open, Update keeps the countdown current for
 * respawn-based offers and swaps in expiry text once the time runs out. A purchase, started by
 * TryPurchase or by the ad path, raises the purchase event, which shows the reward popup, reports
 * success and dismisses. Dismiss runs the caller's callback, ends and destroys the offer, and
 * removes the popup.
 */
using System;
using UnityEngine;
using TMPro;

public class RewardCaseOfferPopup : MonoBehaviour
{
    public WeaponUIMount mount;
    public TextMeshPro price;
    public TextMeshPro oldPrice;
    public GameObject strike;
    public TextMeshPro coinsCount;
    public TextMeshPro blueprintsCount;
    public TextMeshPro teirText;
    public TextMeshPro caseName;
    public Renderer[] tierIcons;
    public TextMeshPro offerTitle;
    public StretchyBubbleBackground offerTitleBackground;
    public TextMeshPro offerSubText;
    public TextMeshPro timerText;
    public SoundEffectDefinition lightningSound;
    public GameObject offerValueObject;
    public TextMeshPro offerValueText;

    /// <summary>
    /// Set by ShowOffer and read by Update, OnPurchased, TryPurchase and Dismiss, so those calls
    /// need ShowOffer to have run first.
    /// </summary>
    private RewardCaseOffer currentOffer;
    /// <summary>
    /// Chosen in ShowOffer by whether the offer can repeat, and written by Update once the
    /// countdown reaches zero.
    /// </summary>
    private string expiringString = "";
    /// <summary>
    /// One of three localised lines picked at random in ShowOffer, reused as the old-price text and
    /// as the timer text for discount offers.
    /// </summary>
    private string callToAction = "";

    // 展示时的位置
    private string currentPlacement = "";
    
    /// <summary>
    /// Indexed by the integer value of the case's tier, so it needs an entry for every tier value a
    /// case can carry.
    /// </summary>
    public RarityGraphicDefinition[] tierDefinition;

    /// <summary>
    /// Set to true in Dismiss.
    /// </summary>
    public bool Dismissed { get; set; }

    private MaterialPropertyBlock weaponTierBackgroundBlock;

    /// <summary>
    /// Caller's callback from Show, invoked first in Dismiss.
    /// </summary>
    private System.Action dismissedAction;

    /// <summary>
    /// Starts at zero, so the first Update with more than one second left always writes the timer
    /// text.
    /// </summary>
    private TimeSpan lastTimeLeft = new TimeSpan(0);

    public TextMeshPro totalLeftTimers;
    public TextMeshPro oldText;
    public TextMeshPro adText;
    public GameObject oldButton;
    public GameObject AdButton;
    public GameObject BuyButton_TotalTimers;
    /// <summary>
    /// Sets the text and buttons from the ad-watch counter. With watches left, the ad text, the
    /// remaining count and the buy button are shown. With none left, the old text is shown plus
    /// either the old button or the ad button. The saved flag reads as 0 when the key is missing,
    /// so until ADFullGetBox sets it, the ad button appears.
    /// </summary>
    private void SetTextState()
    {
        AdButton.SetActive(false);
        BuyButton_TotalTimers.SetActive(false);
        if (AdManager.GetInstance().WatchADTimers > 0)
        {
            oldText.enabled = false;
            adText.enabled = true;           
            totalLeftTimers.transform.parent.gameObject.SetActive(true);
            // The count in this text is a fixed 10 and does not come from AdManager.
            adText.text = string.Format("好机会！在游戏任意位置累计观看广告{0}次，即可免费开启宝箱！", 10);
            totalLeftTimers.text = string.Format("剩余次数{0}", AdManager.GetInstance().WatchADTimers);
            oldButton.SetActive(false);
        }
        else
        {
            oldText.enabled = true;
            adText.enabled = false;
            
            totalLeftTimers.transform.parent.gameObject.SetActive(false);
            oldButton.SetActive(false);
        }

        if (AdManager.GetInstance().WatchADTimers > 0)
        {
            AdButton.SetActive(false);
            BuyButton_TotalTimers.SetActive(true);
        }
        else
        {
            if (PlayerPrefs.GetInt("ADFullToday") == 1)
            {
                AdButton.SetActive(false);
                oldButton.SetActive(true);
            }
            else
            {
                AdButton.SetActive(true);
                oldButton.SetActive(false);
            }
            BuyButton_TotalTimers.SetActive(false);
        }
    }
    #region 广告相关
    /// <summary>
    /// Saves the daily flag before the refresh so that SetTextState swaps the ad button for the old
    /// button, then starts the purchase with a true argument, unlike TryPurchase.
    /// </summary>
    public void ADFullGetBox() {
        PlayerPrefs.SetInt("ADFullToday", 1);
        SetTextState();

        currentOffer.inAppPurchase.InitiatePurcahse(true);
    }
    public void WatchAd()
    {
        ADFullGetBox();
    }
    #endregion
    
    /// <summary>
    /// Fills every part of the popup from the offer and subscribes OnPurchased to the offer's
    /// purchase event. Show calls it right after the popup opens.
    /// </summary>
    private void ShowOffer(RewardCaseOffer offer, System.Action dismissed, string placement)
    {
        currentPlacement = placement;
        dismissedAction = dismissed;
        SoundEffectManager.Play(lightningSound, gameObject);
        currentOffer = offer;

        RewardCase rewardCase = offer.rewardCase;

        mount.MountInstanceOfPrefab(rewardCase.gameObject, false);
        caseName.text = rewardCase.GetLocalisedName();
        // The tier enum value is used directly as the index into tierDefinition for the name
        // colour, the icon materials and the tier text.
        int tierIndex = (int)rewardCase.rewards.atLeastOneOfTeir;
        caseName.color = tierDefinition[tierIndex].textGradient.topLeft;

        if (weaponTierBackgroundBlock == null)
        {
            weaponTierBackgroundBlock = new MaterialPropertyBlock();
        }

        for (int i = 0; i < tierIcons.Length; i++)
        {
            tierIcons[i].sharedMaterial = tierDefinition[tierIndex].iconMaterial;
        }

        teirText.color = tierDefinition[tierIndex].textColor;
        teirText.text = LocalisationManager.GetLocalisedString("ID_CASE_POPUP_TEIR_TEXT", new string[] { tierDefinition[tierIndex].GetLocalisedPlural(rewardCase.rewards.TotalOfTeir, true)});
        coinsCount.text = LocalisationManager.GetLocalisedString("ID_CASE_COINS_COUNT", new string[] { rewardCase.rewards.coins.Min.ToString(), rewardCase.rewards.coins.Max.ToString() });

        // Caps the shown count at the blueprints still available. For example, a case with 5
        // reward items and 3 available blueprints shows 3.
        int blueprintsInCase = Mathf.Min(rewardCase.rewards.numRewardItems, LoadoutManager.GetBlueprintsAvailable(ItemRarity.All));
        blueprintsCount.text = LocalisationManager.GetLocalisedString("ID_CASE_BLUEPRINTS_COUNT", new string[] { blueprintsInCase.ToStringLookup() });

        // Range with integer bounds excludes the upper one, so this gives 0 to 2. Adding one and
        // formatting with D2 picks key suffix 01, 02 or 03.
        callToAction = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_CALL_TO_ACTION_" + (UnityEngine.Random.Range(0, 3) + 1).ToString("D2"));

        // Offers that cannot repeat use the one-time set of call-to-action keys in place of the
        // first pick.
        if (!offer.canRepeat)
        {
            callToAction = LocalisationManager.GetLocalisedString("ID_ONE_TIME_OFFER_SUB_TEXT_CALL_TO_ACTION_" + (UnityEngine.Random.Range(0, 3) + 1).ToString("D2"));
        }

        price.text = offer.GetLocalizedPriceString();
        price.fontSharedMaterial = offer.GetPriceMaterial(price.fontSharedMaterial);

        if (offer.IsDiscountOffer)
        {
            if (strike != null)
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

        if (offerValueObject != null)
        {
            // A value of 1.5 shows the value object and keeps the first title. A value of 2.0 also
            // switches the title to the second key.
            offerValueObject.SetActive(offer.OfferValue > 1.0f);
            if (offer.IsDiscountOffer)
            {
                offerValueText.text = offer.GetDiscountPercentText();
            }

            if (offerTitle != null && offer.OfferValue >= 2.0f)
            {
                offerTitle.text = LocalisationManager.GetLocalisedString("ID_SPECIAL_OFFER_02");
            }
        }

        if (offerTitle != null && offerTitleBackground != null)
        {
            // The mesh is rebuilt first so that the bubble is sized to the new title text rather
            // than the old one.
            offerTitle.ForceMeshUpdate();
            offerTitleBackground.MakeBubbleFitContent();
        }

        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.RespawnBased)
        {
            if (currentOffer.canRepeat)
            {
                expiringString = LocalisationManager.GetLocalisedString("ID_EXPIRING_OFFER_SUB_TEXT");
            }
            else
            {
                expiringString = LocalisationManager.GetLocalisedString("ID_LAST_CHANCE_OFFER_SUB_TEXT");
            }

            // Sets the initial text here so that the popup is correct before the first Update.
            if (currentOffer.GetOfferTimeLeft().TotalSeconds > 0)
            {
                if (timerText != null)
                {
                    timerText.text = LocalisationManager.GetTimerString(currentOffer.GetOfferTimeLeft());
                    timerText.ForceMeshUpdate();
                }

                if (offerSubText != null)
                {
                    offerSubText.text = LocalisationManager.GetLocalisedString("ID_LIMITED_TIME_OFFER_SUB_TEXT");
                }
            }
            else
            {
                if (timerText != null)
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
                }

                if (offerSubText != null)
                {
                    offerSubText.text = expiringString;
                }
            }

            
        }
        else
        {
            if (timerText != null)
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

                if (offerSubText != null)
                {
                    offerSubText.text = LocalisationManager.GetLocalisedString("ID_ONE_INSTANT_OFFER_SUB_TEXT");
                }
            }
        }
        // This subscription is what routes a finished purchase, from either purchase path, to
        // OnPurchased.
        currentOffer.inAppPurchase.onPurchased += OnPurchased;
        // Compares the localised case name against a fixed literal, so the ad-counter layout
        // depends on the current language's name for that case.
        if (caseName.text == "超级魔改宝箱")
        {
            SetTextState();
        }
    }

    private void OnPurchased()
    {
        // Runs before Dismiss, because Dismiss clears the mount and destroys currentOffer, and
        // both the icon and OfferSuccessful still need them.
        CrateRewardPopup.Show(mount.GetIcon(), currentOffer.rewardCase.rewards);
        currentOffer.OfferSuccessful(currentPlacement, mount);
        Dismiss();
    }

    /// <summary>
    /// Only respawn-based offers tick. The text is rewritten when the remaining time drifts more
    /// than a second from the last value written. For example, after writing at 90 s, the next
    /// write happens once the remaining time is below 89 s.
    /// </summary>
    private void Update()
    {
        if (currentOffer != null && currentOffer.offerType == SpecialOfferType.RespawnBased)
        {
            TimeSpan time = currentOffer.GetOfferTimeLeft();
            
            if (time.TotalSeconds > 0)
            {
                if (Mathf.Abs((float) (lastTimeLeft - time).TotalSeconds) > 1.0f)
                {
                    lastTimeLeft = time;
                    if (timerText != null)
                    {
                        timerText.text = LocalisationManager.GetTimerString(time);
                    }
                }
            }
            else if (offerSubText == null || offerSubText.text != expiringString)
            {
                if (offerSubText != null)
                {
                    offerSubText.text = expiringString;
                }

                if (timerText != null)
                {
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
    /// Opens the prefab named after the offer's own popup object when one is set, otherwise the
    /// default name, then fills it with ShowOffer.
    /// </summary>
    public static RewardCaseOfferPopup Show(RewardCaseOffer offer, System.Action dismissed, string placement)
    {
        RewardCaseOfferPopup offerPopup = null;
        
        if (offer.offerPopup != null)
        {
            // 兼容之前旧的offerPopup名
            offerPopup = UIPopupMananger.ShowPopup<RewardCaseOfferPopup>(offer.offerPopup.gameObject.name, UIMenuManager.StackOptions.Push);
        }
        else
        {
            offerPopup = UIPopupMananger.ShowPopup<RewardCaseOfferPopup>("RewardCaseOfferPopup", UIMenuManager.StackOptions.Push);
        }

        offerPopup.ShowOffer(offer, dismissed, placement);

        return offerPopup;
    }

    public void TryPurchase()
    {
        currentOffer.inAppPurchase.InitiatePurcahse();
    }

    /// <summary>
    /// The callback runs before the offer is ended and destroyed. The mount is then cleared and the
    /// popup handed back to the manager.
    /// </summary>
    public void Dismiss()
    {
        if (dismissedAction != null)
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
        UIPopupMananger.Dismiss(this);
    }
}
