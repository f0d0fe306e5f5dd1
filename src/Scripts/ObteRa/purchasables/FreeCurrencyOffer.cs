/*
 * Plays a coin or gem fly-in animation from the mount's icon when a free currency offer succeeds.
 */
using UnityEngine;

public class FreeCurrencyOffer : FreeOffer
{
    public StatID currency;
    public Coin uiIconPrefab;

    public override void OnOfferSuccess( WeaponUIMount uiMount )
    {
        // The animation is capped at 20 icons whatever the purchase quantity; for example, 500
        // coins still spawns 20.
        int amount = Mathf.Min((int)GetComponent<VirtualCurrencyPurchase>().quantity, 20);
        Vector3 sourcePosition = uiMount.GetIcon().transform.position;
        // Any currency other than coins flies to the gem target.
        if ( currency == StatID.CurrencyCoins )
        {
            uiIconPrefab.SpawnCoins(CoinTweenTarget.ArmouryCoinTweenTarget, sourcePosition, amount, 0.05f, true, UIMenuManager.UICamera);
        }
        else
        {
            uiIconPrefab.SpawnCoins(CoinTweenTarget.ArmouryGemTweenTarget, sourcePosition, amount, 0.05f, true, UIMenuManager.UICamera);
        }
    }
}
