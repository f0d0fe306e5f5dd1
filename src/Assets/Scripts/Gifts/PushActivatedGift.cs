/*
 * Works out the time left until the next gift from the last gift time and an unbiased UTC clock.
 * The wait is one day in builds and ten seconds in the editor. CheckGiftClaimed reports true while
 * any of that time remains.
 */
using System;
using UnityEngine;

public class PushActivatedGift
{
    DateTime lastPushGift = new DateTime(2015, 1, 1);

    void Awake()
    {

    }

    bool CheckGiftClaimed()
    {
        return GetTimeTillNextPrize().TotalDays > 0;
    }

    TimeSpan GetTimeTillNextPrize()
    {
        if (Application.isEditor)
        {
            // The editor uses a ten-second interval.
            return new TimeSpan((lastPushGift.AddSeconds(10) - RJUnbiasedTime.UtcNow()).Ticks);
        }
        return new TimeSpan((lastPushGift.AddDays(1) - RJUnbiasedTime.UtcNow()).Ticks);
    }

    bool CheckPushActivated()
    {
        return true;
    }

    void InitiateCriteriaCompletion()
    {
    }
}
