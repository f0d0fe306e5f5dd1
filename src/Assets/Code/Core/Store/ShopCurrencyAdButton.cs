/*
 * Shows at most one of three store ad buttons, chosen in priority order. It refreshes on enable,
 * when rewarded-video availability changes and after any currency ad reward.
 */
using UnityEngine;

public class ShopCurrencyAdButton : MonoBehaviour
{
    public GameObject energyAdButton;

    public GameObject gemsAdButton;

    public GameObject coinsAdButton;

    void OnEnable()
    {
        UpdateButton();
        AdManager.onRewardedVideoAdChanged   += UpdateButton;
        ShopCurrencyAdItem.onAdAwarded       += UpdateButton;
    }

    void OnDisable()
    {
        AdManager.onRewardedVideoAdChanged   -= UpdateButton;
        ShopCurrencyAdItem.onAdAwarded       -= UpdateButton;
    }

    void UpdateButton()
    {
        // Energy comes first only when the player has 2 or less, its ad is off cooldown and
        // standard energy mode is on. With energy 1 and every ad available the energy button wins;
        // with energy 10 the gems button does.
        if (VirtualCurrencyManager.GetTotal(StatID.CurrencyEnergy) <= 2 && 
            ShopCurrencyAdItem.GetAdAvailable(StatID.CurrencyEnergy) && 
            EnergyManager.EnergyMode == EnergyMode.StandardEnergy)
        {
            //体力不足2点时，优先展示体力兑换广告；
            energyAdButton.SetActive(true);
            gemsAdButton.SetActive(false);
            coinsAdButton.SetActive(false);
        }
        else if (ShopCurrencyAdItem.GetAdAvailable(StatID.CurrencyGems))
        {
            //钻石兑换
            gemsAdButton.SetActive(true);
            energyAdButton.SetActive(false);
            coinsAdButton.SetActive(false);
        }
        else if (ShopCurrencyAdItem.GetAdAvailable(StatID.CurrencyCoins))
        {
            //金币兑换
            gemsAdButton.SetActive(false);
            energyAdButton.SetActive(false);
            coinsAdButton.SetActive(true);
        }
        else if (ShopCurrencyAdItem.GetAdAvailable(StatID.CurrencyEnergy) && 
                 EnergyManager.EnergyMode == EnergyMode.StandardEnergy)
        {
            // Reached when the low-energy case did not apply and neither the gems nor the coins ad
            // is available.
            gemsAdButton.SetActive(false);
            energyAdButton.SetActive(true);
            coinsAdButton.SetActive(false);
        }
        else
        {
            //没有广告
            gemsAdButton.SetActive(false);
            energyAdButton.SetActive(false);
            coinsAdButton.SetActive(false);
        }
    }
}
