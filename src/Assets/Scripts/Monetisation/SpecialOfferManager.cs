/*
 * Tracks which special offers are live and when each went live, and stores both through the save
 * system. Offers register in specialOffers. ShowOffer starts the clock for respawn-based offers by
 * adding the id to currentOffers and the current time to timeStamps at the same index. Time left
 * is that start plus the offer's Duration minus now. Most queries first call RemoveInvalidOffers,
 * which drops ids that are unregistered or no longer valid, and onLiveOffersChanged fires whenever
 * the live set changes. Awake must run first, because id lookups return null until instance is
 * set.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public enum SpecialOfferType
{
    RespawnBased,
    /// <summary>
    /// LimitedTime has the same value as RespawnBased, so every check against RespawnBased also
    /// matches LimitedTime.
    /// </summary>
    LimitedTime = RespawnBased,
    TimePlayedBased,
    Unknown,
    Instant
}

public class SpecialOfferManager : MonoBehaviour {
    
    private const string SO_CURRENT_OFFERS = "SO_CURRENT_OFFERS";
    private const string SO_TIME_STAMPS = "SO_TIME_STAMPS";
    
    private static SpecialOfferManager instance;
    
    /// <summary>
    /// Cap on live offers at the same time, read only by CanMakeLimitedTimeOffer; ShowOffer itself
    /// does not enforce it.
    /// </summary>
    private static int MaxLiveOffers = 2;
    
    // 当前offer
    private static List<string> currentOffers = new List<string>();
    
    // 时间戳
    private static List<DateTime> timeStamps = new List<DateTime>();
    
    /// <summary>
    /// Raised after an add, a removal, a prune or a load of the live list; it carries no arguments,
    /// so listeners query the manager again.
    /// </summary>
    public static System.Action onLiveOffersChanged;
    
    public static List<SpecialOffer> specialOffers = new List<SpecialOffer>();

    public static bool IsItemOnOffer(InventoryItem item)
    {
        // The `as` cast turns any non-weapon item into null, and that null is what WeaponOffer
        // receives.
        WeaponItem weapon = item as WeaponItem;

        return WeaponOffer.HasActiveOfferForWeapon(weapon);
    }

    /// <summary>
    /// Registers an offer so GetOfferById can find it; null and already-registered offers are
    /// ignored.
    /// </summary>
    public static void AddSpecialOffer(SpecialOffer newOffer)
    {
        if (newOffer == null)
        {
            return;
        }

        if (specialOffers.Contains(newOffer))
        {
            return;
        }

        specialOffers.Add(newOffer);
    }

    // 判断是否有过期的offer
    public static bool HasExpiringOffers()
    {
        SpecialOfferManager.RemoveInvalidOffers();

        for (int i = currentOffers.Count - 1; i >= 0; i--)
        {
            if (HasOfferExpired(currentOffers[i]))
            {
                return true;
            }
        }

        return false;
    }
    
    // 展示过期的offer
    public static IEnumerator ShowExpiringOffers(string placement)
    {
        SpecialOfferManager.RemoveInvalidOffers();
        
        bool saveNeeded = false;

        // Walks backwards so that EndOffer removing index i leaves the lower indices in place.
        for (int i = currentOffers.Count - 1; i >= 0; i--)
        {
            // The coroutine yields while an offer is on screen, and other code can shrink the live
            // list in that time, so i is pulled back into range and the loop stops if the list is
            // empty.
            if (i >= currentOffers.Count)
            {
                i = currentOffers.Count - 1;

                if (i < 0)
                {
                    break;
                }
            }
            
            if (HasOfferExpired(currentOffers[i]))
            {
                SpecialOffer offer = GetOfferById(currentOffers[i]);
                
                if (offer != null)
                {
                    bool dismissed = false;
                    // Each expired offer is shown and the loop waits, one frame per yield, until
                    // its dismiss callback fires, so offers appear one after another.
                    offer.ShowOffer(() => { dismissed = true;}, placement);
                    
                    while (!dismissed)
                    {
                        yield return null;
                    }
                    // Ending removes the id and its timestamp; the save waits until the loop ends,
                    // so several ended offers cost one LoadSaveManager.Save.
                    EndOffer(offer);
                    saveNeeded = true;
                }
            }
        }

        if (saveNeeded)
        {
            LoadSaveManager.Save();
        }
    }

    /// <summary>
    /// Linear search of registered offers by OfferId; it returns null until Awake sets instance,
    /// which makes RemoveInvalidOffers treat every live id as unknown.
    /// </summary>
    private static SpecialOffer GetOfferById(string offerId)
    {
        if (instance == null)
        {
            return null;
        }

        for (int i = 0; i < specialOffers.Count; i++)
        {
            if (specialOffers[i] != null && specialOffers[i].OfferId == offerId)
            {
                return specialOffers[i];
            }
        }

        return null;
    }

    /// <summary>
    /// False before Awake; otherwise true while fewer than MaxLiveOffers (2) ids are live, counting
    /// ids not yet pruned.
    /// </summary>
    public static bool CanMakeLimitedTimeOffer()
    {
        if (instance == null)
        {
            return false;
        }

        return currentOffers.Count < MaxLiveOffers;
    }

    // 展示优惠信息
    public static void ShowOffer(SpecialOffer specialOffer, string placement)
    {      
        if (!specialOffer.IsOfferValid())
        {
            return;
        }

        // Only respawn-based (and so LimitedTime) offers get a timer; other types are shown
        // without entering the live list.
        if (specialOffer.offerType == SpecialOfferType.RespawnBased)
        {
            // An unregistered offer is still added so that GetOfferById can resolve its id later.
            if (!specialOffers.Contains(specialOffer))
            {
                Debug.LogError("Special offer has not been registered with the opffer manager. The offer may not save.");
                specialOffers.Add(specialOffer);
            }
            
            // An id that is already live keeps its first timestamp, so showing an offer again
            // never restarts its countdown.
            if (!currentOffers.Contains(specialOffer.OfferId))
            {
                currentOffers.Add(specialOffer.OfferId);
                timeStamps.Add(RJUnbiasedTime.UtcNow());

                if (onLiveOffersChanged != null)
                {
                    onLiveOffersChanged();
                }
            }
        }
        
        specialOffer.ShowOffer(null, placement);
        LoadSaveManager.Save();
    }
    
    // 关闭优惠信息
    public static void EndOffer(SpecialOffer specialOffer)
    {
        // The id and its timestamp are removed at the same index, which keeps the two lists
        // parallel.
        if (currentOffers.Contains(specialOffer.OfferId))
        {
            int index = currentOffers.IndexOf(specialOffer.OfferId);
            currentOffers.RemoveAt(index);
            timeStamps.RemoveAt(index);

            if (onLiveOffersChanged != null)
            {
                onLiveOffersChanged();
            }
        }

        if (specialOffer != null)
        {
            specialOffer.EndOffer();
        }
    }

    /// <summary>
    /// Returns the registered offers for the live ids, in live-list order.
    /// </summary>
    public static List<SpecialOffer> GetCurrentOffers()
    {
        SpecialOfferManager.RemoveInvalidOffers();

        List<SpecialOffer> res = new List<SpecialOffer>();
        
        for (int i = 0; i < currentOffers.Count; i++)
        {
            SpecialOffer newOffer = GetOfferById(currentOffers[i]);

            if (newOffer != null)
            {
                res.Add(newOffer);
            }
        }

        return res;
    }
    
    public static bool HasActiveOffer()
    {
        // Each IsOfferActive call prunes first, so only ids that are still registered and valid
        // count as active.
        for (int i = 0; i < currentOffers.Count; i++)
        {
            if (IsOfferActive(currentOffers[i]))
            {
                return true;
            }
        }

        return false;
    }
    
    
    void Awake()
    {
        instance = this;
        // Expects a DynamicOfferManager on the same GameObject.
        GetComponent<DynamicOfferManager>().Initialise();

        LoadSaveManager.onPreSave += Save;
        LoadSaveManager.onPostLoad += Load;

        // Covers the case where loading finished before this component subscribed to onPostLoad.
        if (LoadSaveManager.HasLoaded)
        {
            Load();
        }
    }

    // 更新Offer信息
    private static void RemoveInvalidOffers()
    {
        bool saveNeeded = false;

        // Iterates backwards so RemoveAt does not skip the element that shifts into slot i; both
        // lists lose the same index.
        for (int i = currentOffers.Count - 1; i >= 0; i--)
        {
            SpecialOffer newOffer = GetOfferById(currentOffers[i]);
            if (newOffer == null)
            {
                currentOffers.RemoveAt(i);
                timeStamps.RemoveAt(i);

                saveNeeded = true;
            }
            else if (!newOffer.IsOfferValid())
            {
                currentOffers.RemoveAt(i);
                timeStamps.RemoveAt(i);

                saveNeeded = true;
            }
        }

        // saveNeeded only decides whether listeners are notified; this method does not save.
        if (saveNeeded && onLiveOffersChanged != null)
        {
            onLiveOffersChanged();
        }
    }
    
    public static bool IsOfferActive(SpecialOffer offer)
    {
        if (offer == null)
        {
            return false;
        }

        return IsOfferActive(offer.OfferId);
    }

    public static bool IsOfferActive(string offerId)
    {
        RemoveInvalidOffers();

        return currentOffers.Contains(offerId);
    }

    public static bool HasOfferExpired(SpecialOffer offer)
    {
        return HasOfferExpired(offer.OfferId);
    }
    
    /// <summary>
    /// Ids that are not live or not registered report zero time left, so they count as expired.
    /// </summary>
    private static bool HasOfferExpired(string offerId)
    {
        RemoveInvalidOffers();

        return GetOfferTimeLeft(offerId).TotalSeconds <= 0;
    }
    
    public static TimeSpan GetOfferTimeLeft(SpecialOffer offer)
    {
        return GetOfferTimeLeft(offer.OfferId);
    }

    public static TimeSpan GetOfferTimeLeft(string offerId)
    {
        SpecialOffer offer = GetOfferById(offerId);

        if (offer == null)
        {
            return TimeSpan.FromSeconds(0);
        }

        if (!currentOffers.Contains(offerId))
        {
            return TimeSpan.FromSeconds(0);
        }

        int index = currentOffers.IndexOf(offerId);

        // Guards against a timestamp list shorter than the id list.
        if (index < 0 || index >= timeStamps.Count)
        {
            return TimeSpan.FromSeconds(0);
        }

        // Start plus Duration minus now: an offer started at 10:00 with a 2 h Duration and checked
        // at 11:30 gives 30 minutes; after the end the result is negative.
        return timeStamps[index].Add(offer.Duration) - RJUnbiasedTime.UtcNow();
    }
    
    // 从保存文件中读取数据
    private void Load()
    {
        currentOffers.Clear();
        timeStamps.Clear();

        // Both keys must be present; otherwise the live list stays empty.
        if (GlobalDataManager.ContainsKey(SO_CURRENT_OFFERS) && GlobalDataManager.ContainsKey(SO_TIME_STAMPS))
        {
            currentOffers = GlobalDataManager.GetList<string>(SO_CURRENT_OFFERS);
            timeStamps = GlobalDataManager.GetDateTimeList(SO_TIME_STAMPS);

            // Lists of different lengths would break the index pairing, so every offer is dropped.
            if (currentOffers.Count != timeStamps.Count)
            {
                currentOffers.Clear();
                timeStamps.Clear();
                Debug.LogError("Did not load offers correctly! expire offers.");
            }
        }

        // Listeners are notified before pruning; RemoveInvalidOffers notifies again only if it
        // removes something.
        if (onLiveOffersChanged != null)
        {
            onLiveOffersChanged();
        }

        RemoveInvalidOffers();
    }
    
    private void Save()
    {
        // Runs on onPreSave and prunes first, so stale ids are not written.
        RemoveInvalidOffers();
        GlobalDataManager.SetList(SO_CURRENT_OFFERS, currentOffers);
        GlobalDataManager.SetDateTimeList(SO_TIME_STAMPS, timeStamps);
    }
}
