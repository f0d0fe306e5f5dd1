/*
 * Popup that offers the reward doubler as the "RewardDoubler" in-app purchase or, for one use,
 * through a rewarded video. Show pushes the popup and calls ShowPopup, which fetches the purchase,
 * so ShowPopup must run before InitiatePurcahse. Both actions dismiss the popup before going on.
 */
using UnityEngine;

public class RewardDoublerUpsellPopup : MonoBehaviour 
{

    public GameObject dismissButton;
    public StretchyBubbleBackground background;
    public GameObject defaultIAPIcon;
    public Transform iapIconParent;
    private GameObject iconInstance;
    private InAppPurchase purchase;

    public void Dismiss()
    {
        UIPopupMananger.Dismiss(this, UIMenuManager.TransitionType.Forward);
    }

    public void ShowPopup()
    {
        purchase = BillingManager.GetInAppPurchase("RewardDoubler");
        // The icon is built once per popup instance and kept for later shows; the purchase's
        // ShopItem icon wins over defaultIAPIcon when set.
        if (iconInstance == null)
        {
            GameObject iconPrefab = defaultIAPIcon;
            ShopItem itemToDisplay = purchase.GetComponent<ShopItem>();
            if (itemToDisplay != null && itemToDisplay.iconPrefab != null)
            {
                iconPrefab = itemToDisplay.iconPrefab;
            }
            iconInstance = ObjectPoolManager.InstantiatePooledChild(iconPrefab, iapIconParent, true);
        }
        background.MakeBubbleFitContent();

        GenericPopup.CenterPopup(gameObject, background, dismissButton, 1, null);
    }

    public void InitiatePurcahse()
    {
        Dismiss();
        purchase.InitiatePurcahse(false);
    }

    public void InitiateAdWatch()
    {
        Dismiss();
        if (AdManager.HasRewardedVideoReady(TallyScreen.RewardDoublerPlacementId))
        {
            // A finished video calls RewardDoublerAdReward, which turns on the one-time doubler
            // rather than the permanent unlock.
            AdManager.ShowRewardedVideo(TallyScreen.RewardDoublerPlacementId, RewardDoublerAdReward);
        }
        else
        {
            GenericPopup.GetInstance(UIMenuManager.StackOptions.Pop).ShowPopupAndTranslate("ID_NO_REWARD_ADS_AVAILABLE", "", null,
                "ID_ACCEPT", delegate { });
        }
    }

    public static void RewardDoublerAdReward()
    {
        RewardDoublerManager.ActivateOneTimeRewardDoubler();
    }

    public static void Show()
    {
        RewardDoublerUpsellPopup popup = UIPopupMananger.ShowPopup<RewardDoublerUpsellPopup>("RewardDoublerUpsellPopup", UIMenuManager.StackOptions.Push);
        popup.ShowPopup();
    }
}
