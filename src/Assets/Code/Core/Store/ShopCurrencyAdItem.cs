/*
 * Store entry that grants a fixed amount of one currency for a rewarded video. It keeps a
 * per-currency cooldown under a GlobalDataManager key and, for gems and coins, a daily use count
 * in PlayerPrefs. OnEnable clamps the cooldown and draws the ad or countdown state, and Update
 * keeps the countdown current. OnPressed spends a daily use and plays the video, and OnReward
 * starts the next cooldown, pays out, animates and notifies listeners. The static GetAdAvailable
 * lets other code check availability without an instance.
 */
using System;

using TMPro;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShopCurrencyAdItem : MonoBehaviour
{
    public StatID currencyId = StatID.CurrencyGems;
    public LeftTimeType leftType;

    public Coin rewardEffect;
    public GameObject icon;
    public SoundEffectDefinition successSound;

    public GameObject adsAvailable;
    public GameObject noAdsAvailable;
    public TextMeshPro rewardText;
    public TextMeshPro timerText;
    public TextMeshPro noAdsText;
    public TextMeshPro leftTimers_txt;
    /// <summary>
    /// While this is later than now, the countdown shows. It starts as default(DateTime), far in
    /// the past, so a missing saved value counts as ready.
    /// </summary>
    private DateTime nextAdAvailable;
    /// <summary>
    /// Shared by every instance: while true, readiness checks skip asking AdManager for a loaded
    /// video.
    /// </summary>
    private static bool justRewarded = true;

    public static System.Action onAdAwarded;

    string gems_key = "leftTimers_value_gems";

    int leftTimers_value_gems = 5;
    string coin_key = "leftTimers_value_coin";

    int leftTimers_value_coin = 10;

    #region 展示次数控制

    /// <summary>
    /// Reading returns today's remaining gem uses from PlayerPrefs. Writing saves the stored count
    /// minus one whatever value is assigned, so LeftTimers_Value_Gems-- with 5 stored saves 4.
    /// </summary>
    public int LeftTimers_Value_Gems
    {
        get { return GetLeftGemsTimers(); }
        set
        {
            leftTimers_value_gems = value;
            PlayerPrefs.SetInt(gems_key,GetLeftGemsTimers() - 1);
        }
    }

    /// <summary>
    /// Same scheme for coins.
    /// </summary>
    public int LeftTimers_Value_Coin
    {
        get { return GetLeftCoinTimers(); }
        set
        {
            leftTimers_value_coin = value;
            PlayerPrefs.SetInt(coin_key, GetLeftCoinTimers() - 1);
        }
    }


    #endregion


    /// <summary>
    /// Maps a currency to its ad placement; any other currency uses the generic one. The name also
    /// forms the cooldown key in GetDataKey.
    /// </summary>
    public static string GetPlacement(StatID currencyId)
    {
        if (currencyId == StatID.CurrencyGems)
        {
            return "storeGemsAdPromo";
        }
        else if (currencyId == StatID.CurrencyCoins)
        {
            return "StoreCoinsAd";
        }
        else if (currencyId == StatID.CurrencyEnergy)
        {
            return "StoreEnergyAd";
        }
        return "RewardedVideo";
    }

    public static bool GetAdAvailable(StatID currencyId)
    {
        if (!justRewarded && !AdManager.HasRewardedVideoReady(GetPlacement(currencyId)))
        {
            return false;
        }

        string dataKey = GetDataKey(currencyId);

        DateTime nextAd = new DateTime(0);
        if (GlobalDataManager.ContainsKey(dataKey))
        {
            nextAd = GlobalDataManager.GetDateTime(dataKey, nextAd);
            // Available once the saved time is now or past. With a saved time of 12:05 and now
            // 12:03 the difference is about +0.03 hours, so it is not yet available. A currency
            // never watched has no key and is available.
            if ((float)(nextAd - RJUnbiasedTime.UtcNow()).TotalHours <= 0)

                return true;
            else
                return false;
        }
        else
        {

            return true;
        }
    }

    /// <summary>
    /// Cooldowns are 5 minutes for energy, 3 for gems, 30 seconds for coins and a day for anything
    /// else.
    /// </summary>
    private static float GetIntervalHours(StatID currencyId)
    {
        if (currencyId == StatID.CurrencyEnergy)
        {
            return 5f/60f;
        }
        else if (currencyId == StatID.CurrencyGems)
        {
            return 3f/60f;
        }
        else if (currencyId == StatID.CurrencyCoins)
        {
            return 0.5f/60f;//30s cd
        }
        return 24f;
    }

    private static int GetRewardValue(StatID currencyId)
    {
        if (currencyId == StatID.CurrencyGems)
        {
            return 20;
        }
        else if (currencyId == StatID.CurrencyCoins)
        {
            return 500;
        }
        else if (currencyId == StatID.CurrencyEnergy)
        {
            return 5;
        }

        return 0;
    }

    private static string GetDataKey(StatID currencyId)
    {
        return "KEY_ADTS_" + GetPlacement(currencyId);
    }

    /// <summary>
    /// On a new day the first call resets the stored count to 5; otherwise it returns the stored
    /// count, or 0 if none is stored.
    /// </summary>
    private int GetLeftGemsTimers()
    {
        int value = 0;

        if (IsNewDay("gems_first"))
        {
            value = 5;
            PlayerPrefs.SetInt(gems_key, value);
        }
        else if (PlayerPrefs.HasKey(gems_key))
        {
            value = PlayerPrefs.GetInt(gems_key);
        }

        return value;
    }

    private int GetLeftCoinTimers()
    {
        int value = 0;


        if (IsNewDay("coins_first"))
        {
            value = 10;
            PlayerPrefs.SetInt(coin_key, value);

        }
        else  if(PlayerPrefs.HasKey(coin_key))
        {
            value = PlayerPrefs.GetInt(coin_key);
        }

        return value;
    }


    /// <summary>
    /// 检测是否为新的一天
    /// </summary>
    public bool IsNewDay(string key)
    {
        // Compares today's UTC day of year with the one saved under key and saves the new day, so
        // only the first call per key on a new day returns true. A key never seen counts as new.
        // Each key is tracked separately, so gems and coins reset on their own.
        bool isNew = false;

        string dayKey = key;
        int lastDay = 0;
        int currentDay = 0;
        //如果从没有记录过
        if (!PlayerPrefs.HasKey(dayKey))
        {
            isNew = true;
            lastDay = DateTime.UtcNow.DayOfYear;
            PlayerPrefs.SetInt(dayKey, lastDay);
        }
        else
        {
            currentDay = DateTime.UtcNow.DayOfYear;
            lastDay = PlayerPrefs.GetInt(dayKey);
            if (currentDay != lastDay)
            {
                //过了一天
                isNew = true;
                PlayerPrefs.SetInt(dayKey, currentDay);
            }
            else
            {
                isNew = false;
            }
        }

        return isNew;



    }

    void OnEnable()
    {
        // Clearing the shared flag makes every readiness check require a loaded video again.
        justRewarded = false;

        string dataKey = GetDataKey(currencyId);
        float intervalHours = GetIntervalHours(currencyId);

        nextAdAvailable = GlobalDataManager.GetDateTime(dataKey, nextAdAvailable);
        // A saved time further off than one interval is pulled back to now plus the interval. With
        // the 3-minute gems cooldown, a saved time 10 minutes ahead becomes 3 minutes from now.
        if ((float)(nextAdAvailable - RJUnbiasedTime.UtcNow()).TotalHours > intervalHours)
        {
            nextAdAvailable = RJUnbiasedTime.UtcNow().AddHours(intervalHours);
            GlobalDataManager.SetDateTime(dataKey, nextAdAvailable);
        }

        SetAdOptionActive();
        AdManager.onRewardedVideoAdChanged += SetAdOptionActive;


        UpdateState_LeftTime_CoinOrGems();
    }

    void UpdateState_LeftTime_CoinOrGems()
    {
        if (leftTimers_txt != null)
        {
            switch (leftType)
            {
                case LeftTimeType.Gems:
                    {
                            // Reading the property here also runs the daily reset; a count of zero
                            // or below shows the used-up message.
                            leftTimers_txt.text = LeftTimers_Value_Gems > 0 ? "<color=white>今日</color>剩余" + Mathf.Max(0, LeftTimers_Value_Gems) + "次" : "今日次数已用尽";
                    }
                    break;
                case LeftTimeType.Coins:
                    {
 
                        leftTimers_txt.text = LeftTimers_Value_Coin > 0 ? "<color=white>今日</color>剩余" + Math.Max(0, LeftTimers_Value_Coin) + "次" : "今日次数已用尽";
                    }
                    break;
            }

        }
    }

    private bool HasTimerLeft()
    {
        return TimerLeft().TotalHours >= 0;
    }

    private TimeSpan TimerLeft()
    {
        return nextAdAvailable - RJUnbiasedTime.UtcNow();
    }

    void OnDisable()
    {
        AdManager.onRewardedVideoAdChanged -= SetAdOptionActive;
    }

    void SetAdOptionActive()
    {
        // The offer shows when a video is loaded (or a reward was just granted) and the cooldown
        // is over. Otherwise the timer shows while cooling down, and the no-ads text shows once
        // the cooldown has passed without a video.
        bool availableAd = (justRewarded || AdManager.HasRewardedVideoReady()) && !HasTimerLeft();
        Debug.Log("justRewarded:" + justRewarded + " ad " + AdManager.HasRewardedVideoReady() + "  !timeleft: " + (!HasTimerLeft()));
        if (availableAd)
        {
            rewardText.SetText(LocalisationManager.GetLocalisedString("ID_NOT_ENOUGH_CURRENCY_AD_OPTION",
                VirtualCurrencyManager.GetCurrencyIconPlural(currencyId, GetRewardValue(currencyId))));
            adsAvailable.SetActive(true);
            noAdsAvailable.SetActive(false);
            timerText.gameObject.SetActive(false);
            noAdsText.gameObject.SetActive(false);
        }
        else
        {
            adsAvailable.SetActive(false);
            noAdsAvailable.SetActive(true);
            timerText.gameObject.SetActive(HasTimerLeft());
            noAdsText.gameObject.SetActive(!HasTimerLeft());
            SetTimerText();
        }
    }

    void SetTimerText()
    {
        timerText.SetText(LocalisationManager.GetLocalisedString("ID_STORE_AD_TIMER_TEXT",
            VirtualCurrencyManager.GetCurrencyIconPlural(currencyId, GetRewardValue(currencyId)), LocalisationManager.GetTimerString(TimerLeft())));
    }

    public void OnPressed()
    {
        // A daily use is spent before anything else, and a count pushed below zero stops the press
        // without a video. With 1 stored, 0 is saved and the video plays; with 0 stored, -1 is
        // saved and the press ends. Other leftType values skip the count.
        switch (leftType)
        {
            case LeftTimeType.Gems:
                {
                    LeftTimers_Value_Gems--;
                    if (LeftTimers_Value_Gems < 0)
                    {
                        Debug.Log("没有剩余次数");
                        return;
                    }
                }
                break;
            case LeftTimeType.Coins:
                {
                    LeftTimers_Value_Coin--;

                    Debug.Log("LeftTimers_Value_Coin:" + LeftTimers_Value_Coin);

                    if (LeftTimers_Value_Coin < 0)
                    {
                        Debug.Log("没有剩余次数");
                        return;
                    }
                }
                break;
        }


        //商店内广告统计
        switch (currencyId)
        {
            case StatID.CurrencyCoins:
                Syvovio.GDT.GDTYodo1SDK.Instance.AnalyzeForAD("商店内金币广告");
                break;
            case StatID.CurrencyEnergy:
                Syvovio.GDT.GDTYodo1SDK.Instance.AnalyzeForAD("商店内体力广告");
                break;
            case StatID.CurrencyGems:
                Syvovio.GDT.GDTYodo1SDK.Instance.AnalyzeForAD("商店内钻石广告");
                break;
        }
            AdManager.ShowRewardedVideo("", OnReward);
    }

    void OnReward()
    {
        string dataKey = GetDataKey(currencyId);
        float intervalHours = GetIntervalHours(currencyId);
        if (intervalHours > 0)
        {
            nextAdAvailable = RJUnbiasedTime.UtcNow().AddHours(intervalHours);
            GlobalDataManager.SetDateTime(dataKey, nextAdAvailable);
        }

        VirtualCurrencyManager.SourceCurrency(currencyId, GetRewardValue(currencyId), VirtualCurrencyManager.VirutalCurrencySourceType.RewardedVideo);

        // Caps the tween icons at 20: gems spawn 20, coins 20 of their 500, energy 5.
        int numCoins = Mathf.Min(GetRewardValue(currencyId), 20);

        Vector3 startPos = icon.transform.position;
        if (currencyId == StatID.CurrencyCoins)
        {
            rewardEffect.SpawnCoins(CoinTweenTarget.ArmouryCoinTweenTarget, startPos, numCoins, 0.05f, false, UIMenuManager.UICamera, false);
        }
        else if (currencyId == StatID.CurrencyGems)
        {
            rewardEffect.SpawnCoins(CoinTweenTarget.ArmouryGemTweenTarget, startPos, numCoins, 0.05f, false, UIMenuManager.UICamera, false);
        }
        else
        {
            rewardEffect.SpawnCoins(CoinTweenTarget.ArmouryEnergyTweenTarget, startPos, numCoins, 0.05f, false, UIMenuManager.UICamera, false);
        }
        SoundEffectManager.PlayUISound(successSound);

        // Runs while justRewarded is still false, so this item shows its new cooldown. The flag is
        // then set before onAdAwarded, so listeners' GetAdAvailable calls skip the loaded-video
        // test.
        SetAdOptionActive();

        justRewarded = true;

        if (onAdAwarded != null)
        {
            onAdAwarded();
        }

        if (leftTimers_txt != null)
        {
            switch (leftType)
            {
                case LeftTimeType.Gems:
                    {
                        leftTimers_txt.text = LeftTimers_Value_Gems > 0 ? "<color=white>今日</color>剩余" + Mathf.Max(0, LeftTimers_Value_Gems) + "次" : "今日次数已用尽";
                    }
                    break;
                case LeftTimeType.Coins:
                    {

                        leftTimers_txt.text = LeftTimers_Value_Coin > 0 ? "<color=white>今日</color>剩余" + Mathf.Max(0, LeftTimers_Value_Coin) + "次" : "今日次数已用尽";
                    }
                    break;
            }

        }
    }

    void Update()
    {
        // Each frame while the timer is shown: refresh the countdown, and once it runs out choose
        // the panel again.
        if (timerText.isActiveAndEnabled && HasTimerLeft())
        {
            SetTimerText();
        }
        else if (timerText.isActiveAndEnabled && !HasTimerLeft())
        {
            SetAdOptionActive();
        }

    }
}
