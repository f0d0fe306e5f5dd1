/*
 * Shows the case's rewards in a crate popup when the free offer succeeds.
 */
using UnityEngine;

public class FreeCaseOffer : FreeOffer
{
    public RewardCase rewardCase;

    public override void OnOfferSuccess(WeaponUIMount uiMount)
    {
        CrateRewardPopup.Show(uiMount.GetIcon(), rewardCase.rewards);
    }
}
