/*
 * Builds discounted weapon offers from the weapon lists set in the inspector and decides when to
 * show one at level end, on store or armoury entry, and when an ad fills. Initialise creates the
 * offer objects once and hooks session, load and save events. The public static entry points then
 * route through the single instance, show any expiring offers first, and otherwise call
 * TryShowRandomOffer. That method applies session caps and timers, tries a free offer every 40
 * hours, and otherwise picks one weighted pool and shows its first valid offer. Timers and
 * counters are static, saved through GlobalDataManager, and shared by every caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DynamicOfferManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Initialise call only; every static entry point returns early while it is
    /// null.
    /// </summary>
    static DynamicOfferManager instance;

    /// <summary>
    /// Time the last free offer was shown; the zero default lets the 40-hour gap pass on first use.
    /// </summary>
    static DateTime lastFreeOfferTime = new DateTime(0);
    [Header("limited time repeat offers")]
    public List<WeaponItem> standard24HourOfferWeapons = new List<WeaponItem>();
    /// <summary>
    /// Each inspector weapon list has a paired private list that CreateOffers fills with one
    /// WeaponOffer per purchasable weapon.
    /// </summary>
    List<SpecialOffer> standard24HourOffers = new List<SpecialOffer>();

    [Header("One time offers, big value, one chance")]
    public List<WeaponItem> big48HourOneTimeOfferWeapons = new List<WeaponItem>();
    List<SpecialOffer> big48HourOneTimeOffers = new List<SpecialOffer>();

    [Header("instant one time offers")]
    public List<WeaponItem> massiveInstantOneTimeOfferWeapons = new List<WeaponItem>();
    List<SpecialOffer> massiveInstantOneTimeOffers = new List<SpecialOffer>();

    [Header("instant repeat offers")]
    public List<WeaponItem> standardInstantOfferWeapons = new List<WeaponItem>();
    List<SpecialOffer> standardInstantOffers = new List<SpecialOffer>();
    public List<WeaponItem> bigInstantOfferWeapons = new List<WeaponItem>();
    List<SpecialOffer> bigInstantOffers = new List<SpecialOffer>();

    [Header("Daily free offers")]
    public List<SpecialOffer> freeInstantOffers = new List<SpecialOffer>();


    public WeaponOffer weaponOfferPrefab;

    static int freeOfferIntervalHours = 40;

    /// <summary>
    /// Fraction taken off the weapon price, so the offer keeps (1 - discount) of it: 0.75 on a
    /// price of 1000 gives 250.
    /// </summary>
    ObscuredFloat standardDiscountPercent = 0.6f;
    ObscuredFloat bigDiscountPercent = 0.5f;
    ObscuredFloat massiveDiscountPercent = 0.75f;

    /// <summary>
    /// Relative weights used by PopuplateOfferLists; only the weights of pools that currently hold
    /// a valid offer are summed, so they need not add up to 1.
    /// </summary>
    static ObscuredFloat standardTimeOfferMix = 0.5f;
    static ObscuredFloat bigTimeOfferMix = 0.2f;
    static ObscuredFloat standardOfferMix = 0.3f;
    static ObscuredFloat bigOfferMix = 0.1f;
    static ObscuredFloat massizeOfferMix = 0.1f;
    static ObscuredFloat freeOfferMix = 0.3f;

    /// <summary>
    /// Three parallel lists rebuilt by PopuplateOfferLists; entry i of each describes the same
    /// pool, so they must stay index-aligned.
    /// </summary>
    List<List<SpecialOffer>> offerLists = new List<List<SpecialOffer>>();
    List<float> offerListWeights = new List<float>();
    List<bool> offerListShuffle = new List<bool>();


    /// <summary>
    /// Counts completed levels toward levelsCompletedPerOffer; it is saved only together with the
    /// last random-offer time.
    /// </summary>
    static int levelsCompletedSinceLastOffer = 0;
    static ObscuredInt levelsCompletedPerOffer = 5;

    /// <summary>
    /// Unless an offer is forced, TryShowRandomOffer allows at most maxOffersPerSession offers per
    /// session and at least offerIntervalMinutes between them.
    /// </summary>
    static ObscuredInt offerIntervalMinutes = 15;
    static ObscuredInt maxOffersPerSession = 3;
    static ObscuredInt offersThisSession = 0;

    static DateTime lastRandomOfferTime = new DateTime();
    /// <summary>
    /// Session start time and the random 2 to 4 minute wait before the first offer; NewSession
    /// resets both.
    /// </summary>
    static DateTime sessionStart;
    static int timeBeforeFirstOffer = 2;

    /// <summary>
    /// Only the first call takes effect; later calls do nothing.
    /// </summary>
    public void Initialise()
    {
        if (instance == null)
        {
            instance = this;
            CreateOffers();
            SessionManager.onSessionStart += NewSession;
            LoadSaveManager.onPostLoad += OnLoad;
            LoadSaveManager.onPreSave += OnSave;

            // If loading has already finished, saved state is read now as well as on later
            // onPostLoad events.
            if (LoadSaveManager.HasLoaded)
            {
                OnLoad();
            }

            NewSession();
        }
    }

    /// <summary>
    /// Restores the offer counter and both times. A stored time later than the current unbiased
    /// clock is pulled back to now, so the elapsed-time checks never start from a negative gap.
    /// </summary>
    static void OnLoad()
    {
        levelsCompletedSinceLastOffer = GlobalDataManager.Get<int>("LEVELS_SINCE_RANDOM_OFFER", 0);
        lastRandomOfferTime = GlobalDataManager.GetDateTime("LAST_RANDOM_OFFER_TIME", new DateTime(0));

        if (lastRandomOfferTime > RJUnbiasedTime.UtcNow())
        {
            lastRandomOfferTime = RJUnbiasedTime.UtcNow();
        }

        lastFreeOfferTime = GlobalDataManager.GetDateTime("LAST_DAILY_OFFER_TIME", new DateTime(0));

        if (lastFreeOfferTime > RJUnbiasedTime.UtcNow())
        {
            lastFreeOfferTime = RJUnbiasedTime.UtcNow();
        }
    }

    /// <summary>
    /// A time still at the zero default has never been set, so nothing is written for it.
    /// </summary>
    static void OnSave()
    {
        if (lastRandomOfferTime > new DateTime(0))
        {
            GlobalDataManager.Set<int>("LEVELS_SINCE_RANDOM_OFFER", levelsCompletedSinceLastOffer);
            GlobalDataManager.SetDateTime("LAST_RANDOM_OFFER_TIME", lastRandomOfferTime);
        }

        if (lastFreeOfferTime > new DateTime(0))
        {
            GlobalDataManager.SetDateTime("LAST_DAILY_OFFER_TIME", lastFreeOfferTime);
        }
    }

    /// <summary>
    /// Creates one pooled WeaponOffer child per purchasable weapon in each inspector list, setting
    /// duration, type, repeat flag, id prefix and discounted virtual-currency price per pool. Only
    /// the 24-hour and 48-hour limited-time offers are registered with SpecialOfferManager here;
    /// the instant offers stay only in this component's lists.
    /// </summary>
    void CreateOffers()
    {
        for (int i = 0; i < standard24HourOfferWeapons.Count; ++i)
        {
            if (standard24HourOfferWeapons[i].canBePurchased == true)
            {
                WeaponOffer offer = ObjectPoolManager.InstantiateChild<WeaponOffer>(weaponOfferPrefab, transform, false);
                offer.offerDurationHours = 24;
                offer.offerType = SpecialOfferType.LimitedTime;
                offer.canRepeat = true;
                offer.allowLockedItem = true;
                offer.OfferId = "offer_standard_24hour_" + standard24HourOfferWeapons[i].ItemId;
                offer.weaponItem = standard24HourOfferWeapons[i];
                offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
                offer.inAppPurchase.virtualCurrencyId = standard24HourOfferWeapons[i].purchaseCurrency;
                // The cast to int truncates the discounted price toward zero.
                offer.inAppPurchase.virtualCurrencyPrice = (int)(standard24HourOfferWeapons[i].price * (1f - (float)standardDiscountPercent));
                standard24HourOffers.Add(offer);
                SpecialOfferManager.AddSpecialOffer(offer);
            }
        }

        for (int i = 0; i < big48HourOneTimeOfferWeapons.Count; ++i)
        {
            if (big48HourOneTimeOfferWeapons[i].canBePurchased == true)
            {
                WeaponOffer offer = ObjectPoolManager.InstantiateChild<WeaponOffer>(weaponOfferPrefab, transform, false);
                offer.offerDurationHours = 48;
                offer.offerType = SpecialOfferType.LimitedTime;
                offer.canRepeat = false;
                offer.allowLockedItem = true;
                offer.OfferId = "offer_big_48hour_onetime_" + big48HourOneTimeOfferWeapons[i].ItemId;
                offer.weaponItem = big48HourOneTimeOfferWeapons[i];
                offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
                offer.inAppPurchase.virtualCurrencyId = big48HourOneTimeOfferWeapons[i].purchaseCurrency;
                // With bigDiscountPercent at 0.5, a price of 1000 becomes 500.
                offer.inAppPurchase.virtualCurrencyPrice = (int)(big48HourOneTimeOfferWeapons[i].price * (1f - (float)bigDiscountPercent));
                big48HourOneTimeOffers.Add(offer);
                SpecialOfferManager.AddSpecialOffer(offer);
            }
        }

        for (int i = 0; i < massiveInstantOneTimeOfferWeapons.Count; ++i)
        {
            if (massiveInstantOneTimeOfferWeapons[i].canBePurchased == true)
            {
                WeaponOffer offer = ObjectPoolManager.InstantiateChild<WeaponOffer>(weaponOfferPrefab, transform, false);
                // Instant offers have no duration and are not passed to AddSpecialOffer.
                offer.offerDurationHours = 0;
                offer.offerType = SpecialOfferType.Instant;
                offer.canRepeat = false;
                offer.allowLockedItem = true;
                offer.OfferId = "offer_massive_onetime_" + massiveInstantOneTimeOfferWeapons[i].ItemId;
                offer.weaponItem = massiveInstantOneTimeOfferWeapons[i];
                offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
                offer.inAppPurchase.virtualCurrencyId = massiveInstantOneTimeOfferWeapons[i].purchaseCurrency;
                offer.inAppPurchase.virtualCurrencyPrice = (int)(massiveInstantOneTimeOfferWeapons[i].price * (1f - (float)massiveDiscountPercent));
                massiveInstantOneTimeOffers.Add(offer);
            }
        }

        for (int i = 0; i < standardInstantOfferWeapons.Count; ++i)
        {
            if (standardInstantOfferWeapons[i].canBePurchased == true)
            {
                WeaponOffer offer = ObjectPoolManager.InstantiateChild<WeaponOffer>(weaponOfferPrefab, transform, false);
                offer.offerDurationHours = 0;
                offer.offerType = SpecialOfferType.Instant;
                offer.canRepeat = true;
                offer.allowLockedItem = true;
                offer.OfferId = "offer_standard_" + standardInstantOfferWeapons[i].ItemId;
                offer.weaponItem = standardInstantOfferWeapons[i];
                offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
                offer.inAppPurchase.virtualCurrencyId = standardInstantOfferWeapons[i].purchaseCurrency;
                offer.inAppPurchase.virtualCurrencyPrice = (int)(standardInstantOfferWeapons[i].price * (1f - (float)standardDiscountPercent));
                standardInstantOffers.Add(offer);
            }
        }

        for (int i = 0; i < bigInstantOfferWeapons.Count; ++i)
        {
            if (bigInstantOfferWeapons[i].canBePurchased == true)
            {
                WeaponOffer offer = ObjectPoolManager.InstantiateChild<WeaponOffer>(weaponOfferPrefab, transform, false);
                offer.offerDurationHours = 0;
                offer.offerType = SpecialOfferType.Instant;
                offer.canRepeat = true;
                offer.allowLockedItem = true;
                offer.OfferId = "offer_big_" + bigInstantOfferWeapons[i].ItemId;
                offer.weaponItem = bigInstantOfferWeapons[i];
                offer.inAppPurchase.currencyType = CurrencyType.VirtualCurrency;
                offer.inAppPurchase.virtualCurrencyId = bigInstantOfferWeapons[i].purchaseCurrency;
                offer.inAppPurchase.virtualCurrencyPrice = (int)(bigInstantOfferWeapons[i].price * (1f - (float)bigDiscountPercent));
                bigInstantOffers.Add(offer);
            }
        }
    }

    /// <summary>
    /// Returns the first offer, in the list's current order, that is valid, has no similar offer
    /// active, has not been shown and is not already active. It returns null if none qualifies,
    /// including for an empty list. Callers shuffle first so the pick varies.
    /// </summary>
    SpecialOffer GetFirstValidOffer(List<SpecialOffer> offers)
    {
        for (int i = 0; i < offers.Count; ++i)
        {
            if (offers[i].IsOfferValid() &&
                offers[i].IsSimilarOfferActive() == false &&
                offers[i].HasBeenShown() == false &&
                SpecialOfferManager.IsOfferActive(offers[i]) == false)
            {
                return offers[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the candidate pools for one selection. When SpecialOfferManager allows a
    /// limited-time offer, only the 24-hour and 48-hour pools are considered; otherwise only the
    /// three instant pools are. A pool is added only if it holds at least one valid offer, so all
    /// three lists can end up empty.
    /// </summary>
    void PopuplateOfferLists()
    {
        offerLists.Clear();
        offerListWeights.Clear();
        offerListShuffle.Clear();

        if (SpecialOfferManager.CanMakeLimitedTimeOffer())
        {
            if (GetFirstValidOffer(standard24HourOffers) != null)
            {
                offerLists.Add(standard24HourOffers);
                offerListWeights.Add(standardTimeOfferMix);
                offerListShuffle.Add(true);
            }

            if (GetFirstValidOffer(big48HourOneTimeOffers) != null)
            {
                offerLists.Add(big48HourOneTimeOffers);
                offerListWeights.Add(bigTimeOfferMix);
                offerListShuffle.Add(true);
            }
        }
        else
        {
            if (GetFirstValidOffer(standardInstantOffers) != null)
            {
                offerLists.Add(standardInstantOffers);
                offerListWeights.Add(standardOfferMix);
                offerListShuffle.Add(true);
            }

            if (GetFirstValidOffer(bigInstantOffers) != null)
            {
                offerLists.Add(bigInstantOffers);
                offerListWeights.Add(bigOfferMix);
                offerListShuffle.Add(true);
            }

            if (GetFirstValidOffer(massiveInstantOneTimeOffers) != null)
            {
                offerLists.Add(massiveInstantOneTimeOffers);
                offerListWeights.Add(massizeOfferMix);
                offerListShuffle.Add(true);
            }
        }
    }

    /// <summary>
    /// Shows a free offer if at least freeOfferIntervalHours (40) have passed since the last one.
    /// It returns true whenever a valid free offer exists, which stops TryShowRandomOffer from also
    /// showing a paid offer.
    /// </summary>
    bool TryShowDailyFreeOffer(string placement)
    {
        DateTime now = RJUnbiasedTime.UtcNow();
        double intervalHours = (now - lastFreeOfferTime).TotalHours;

        if (intervalHours < freeOfferIntervalHours)
        {
            return false;
        }

        if (GetFirstValidOffer(freeInstantOffers) != null)
        {
            // Shuffling reorders the list itself, so the free offer chosen varies between calls.
            freeInstantOffers.Shuffle();
            SpecialOffer offer = GetFirstValidOffer(freeInstantOffers);

            if (offer != null)
            {
                lastFreeOfferTime = now;
                // Backdates the random-offer time: with a 15-minute interval it is set 13 minutes
                // in the past, so the interval gate lets a paid offer through about 2 minutes
                // later.
                lastRandomOfferTime = now.AddMinutes(-((int)offerIntervalMinutes) + 2);
                SpecialOfferManager.ShowOffer(offer, placement);
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// The four gates below are skipped when forceOffer is true, but the free-offer check still
    /// runs and can take precedence.
    /// </summary>
    void TryShowRandomOffer(string placement, bool forceOffer = false)
    {
        if (!forceOffer && offersThisSession >= maxOffersPerSession)
        {
            return;
        }

        if (!forceOffer && (DateTime.UtcNow - sessionStart).TotalMinutes < timeBeforeFirstOffer)
        {
            return;
        }

        if (!forceOffer && (DateTime.UtcNow - lastRandomOfferTime).TotalMinutes < offerIntervalMinutes)
        {
            return;
        }

        // A SessionCount of 1 or less is treated as the first session.
        if (!forceOffer && SessionManager.SessionCount <= 1)
        {
            return;// no offers on first session
        }

        if (TryShowDailyFreeOffer(placement))
        {
            return;
        }

        // Weighted pick: with both limited-time pools valid, the weights 0.5 and 0.2 total 0.7. A
        // random value of 0.8 gives a selection of 0.56; the running sum is 0.5, below it, and
        // then 0.7, which reaches it, so the 48-hour pool is chosen.
        PopuplateOfferLists();

        float totalWeights = 0f;

        for (int i = 0; i < offerListWeights.Count; ++i)
        {
            totalWeights += offerListWeights[i];
        }

        float selection = UnityEngine.Random.value * totalWeights;
        bool shuffle = true;
        float sum = 0f;
        // If no pool was added, the weight loop never runs and this default list is searched
        // instead.
        List<SpecialOffer> validOffers = standard24HourOffers;

        for (int i = 0; i < offerListWeights.Count; ++i)
        {
            sum += offerListWeights[i];

            // Using >= means a selection of exactly 0 picks the first pool.
            if (sum >= selection)
            {
                validOffers = offerLists[i];
                shuffle = offerListShuffle[i];
                break;
            }
        }

        SpecialOffer offer = null;

        if (validOffers != null)
        {
            if (shuffle)
            {
                validOffers.Shuffle();
            }

            offer = GetFirstValidOffer(validOffers);
        }

        if (offer != null)
        {
            // Only an offer that is actually shown counts toward the session cap and restarts the
            // interval.
            ++offersThisSession;
            lastRandomOfferTime = DateTime.UtcNow;
            SpecialOfferManager.ShowOffer(offer, placement);
        }
    }

    /// <summary>
    /// Editor-only shortcuts: O forces a level-end offer through OnLevelEnd, and F shows a free
    /// offer with placement "test", ignoring the 40-hour gap.
    /// </summary>
    private void Update()
    {
        if (Application.isEditor)
        {
            if (Input.GetKeyUp(KeyCode.O))
            {
                OnLevelEnd(true);
            }

            if (Input.GetKeyUp(KeyCode.F))
            {
                freeInstantOffers.Shuffle();
                SpecialOffer offer = GetFirstValidOffer(freeInstantOffers);

                if (offer != null)
                {
                    SpecialOfferManager.ShowOffer(offer, "test");
                }
            }
        }
    }

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so the first-offer wait is 2, 3 or 4
    /// minutes.
    /// </summary>
    public static void NewSession()
    {
        sessionStart = DateTime.UtcNow;
        offersThisSession = 0;
        timeBeforeFirstOffer = UnityEngine.Random.Range(2, 5);
    }

    /// <summary>
    /// Expiring offers take priority and return before the level counter is incremented. Otherwise
    /// every fifth completed level resets the counter and tries an offer. The counter resets even
    /// if the gates then block the offer, so the next attempt waits another five levels.
    /// </summary>
    public static void OnLevelEnd(bool forceOffer = false)
    {
        if (instance == null)
        {
            return;
        }

        if (SpecialOfferManager.HasExpiringOffers())
        {
            instance.StartCoroutine(SpecialOfferManager.ShowExpiringOffers("LevelEnd"));
            return;
        }

        ++levelsCompletedSinceLastOffer;

        if (forceOffer || levelsCompletedSinceLastOffer >= levelsCompletedPerOffer)
        {
            levelsCompletedSinceLastOffer = 0;
            instance.TryShowRandomOffer("LevelEnd", forceOffer);
        }
    }

    /// <summary>
    /// Same flow as OnLevelEnd without the level counter, with "StoreEnter" as the placement.
    /// </summary>
    public static void StoreEnter()
    {
        if (instance == null)
        {
            return;
        }

        if (SpecialOfferManager.HasExpiringOffers())
        {
            instance.StartCoroutine(SpecialOfferManager.ShowExpiringOffers("StoreEnter"));
            return;
        }

        instance.TryShowRandomOffer("StoreEnter");
    }

    public static void StoreExit()
    {
        if (instance == null)
        {
            return;
        }

        if (SpecialOfferManager.HasExpiringOffers())
        {
            instance.StartCoroutine(SpecialOfferManager.ShowExpiringOffers("StoreExit"));
            return;
        }

        instance.TryShowRandomOffer("StoreExit");
    }

    public static void ArmouryScreen()
    {
        if (instance == null)
        {
            return;
        }

        if (SpecialOfferManager.HasExpiringOffers())
        {
            instance.StartCoroutine(SpecialOfferManager.ShowExpiringOffers("ArmouryEnter"));
            return;
        }

        instance.TryShowRandomOffer("ArmouryEnter");
    }

    /// <summary>
    /// Unlike the other entry points, the ad-fill hooks skip the expiring-offer check. They prefix
    /// the ad placement, so an interstitial fill at "Menu" shows its offer under
    /// "Interstitial_Menu".
    /// </summary>
    public static void OnInterstitalAdFill(string placement)
    {
        if (instance == null)
        {
            return;
        }

        instance.TryShowRandomOffer("Interstitial_" + placement);
    }

    public static void OnRewardedAdFill(string placement)
    {
        if (instance == null)
        {
            return;
        }

        instance.TryShowRandomOffer("Rewarded_" + placement);
    }
}
