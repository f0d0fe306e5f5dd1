/*
 * Refills the energy currency over time. A coroutine adds one charge per recharge interval,
 * measured from a stored timestamp, until the free maximum is reached. The timestamp and stat
 * counter are static and set up by the instance's Awake. They are persisted through the save
 * manager's load and save hooks and reconciled when two saves merge. Displays read the static
 * queries for the countdown and for the pending charges.
 */
using System;
using System.Collections;
using UnityEngine;

public class EnergyManager : MonoBehaviour
{
    public static string UNLOCK_OFFLINE_ENERGY = "UNLOCK_OFFLINE_ENERGY";

    const int minutesToSeconds = 60;

    public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt energyRechargeMinutes = 12;// minutes per energy charge
    /// <summary>
    /// Computed once when the type initialises, from the 12-minute default, giving 720 seconds.
    /// Assigning energyRechargeMinutes later does not change it.
    /// </summary>
    static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt energyRechargeTime = (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)(((int)energyRechargeMinutes) * minutesToSeconds);// time per energy charge
	public static CodeStage.AntiCheat.ObscuredTypes.ObscuredInt MaxFreeEnergy = 10;

    static EnergyMode energyMode = EnergyMode.StandardEnergy;

    public static EnergyMode EnergyMode
    {
        get
        {
            return energyMode;
        }
        set
        {
            if (energyMode != value)
            {
                energyMode = value;
                if (onEnergyModeChanged != null)
                {
                    onEnergyModeChanged();
                }
            }
        }
    }

    public static Action onEnergyManagerUpdated;

    static DateTime lastEnergy;// last time a user had an energy token update

    static StatCounter energy;

    public static Action onEnergyModeChanged;

    void Awake()
    {
        // energy is assigned only here, so IsEnergyFull and EnergyPendingCollection depend on an
        // instance having woken first.
        energy = StatCounter.GetStatCounter(StatID.CurrencyEnergy);
        lastEnergy = RJUnbiasedTime.UtcNow();

        // load preexisting save data
        LoadSaveManager.onPostLoad += Load;
        LoadSaveManager.onPreSave += Save;
        LoadSaveManager.onCustomMerge += OnCustomMerge;

        if (LoadSaveManager.HasLoaded)
        {
            Load();
        }

        StartCoroutine(UpdateEnergy());
    }

    public static int EnergyPendingCollection
    {
        get
        {
            if (EnergyMode == EnergyMode.NoEnergy)
            {
                return 0;
            }
            // Returns the charges owed so far, capped by the room left below the maximum. Example:
            // with 720 s per charge and 2000 s since lastEnergy, the time until the next charge is
            // -1280 s. -1280 / 720 truncates to -1, and 1 + 1 = 2. With 7 of 10 energy the result
            // is min(3, 2) = 2.
            return Mathf.Min(MaxFreeEnergy - energy.IntValue, 1 + Mathf.Abs((int)GetTimeUntilNextEnergy().TotalSeconds / (int)energyRechargeTime));
        }
    }

    IEnumerator UpdateEnergy()
    {
        while (true)
        {
            if (!IsEnergyFull())
            {
                if (lastEnergy > RJUnbiasedTime.UtcNow())
                {
                    lastEnergy = RJUnbiasedTime.UtcNow();
                }

                if (GetTimeUntilNextEnergy().TotalSeconds <= 0)
                {
                    VirtualCurrencyManager.SourceCurrency(StatID.CurrencyEnergy, 1, VirtualCurrencyManager.VirutalCurrencySourceType.TimerCharged);
                    // Advancing by one interval instead of jumping to now keeps leftover time, so
                    // a long absence pays out one charge per loop pass until it catches up.
                    lastEnergy = lastEnergy.AddSeconds(energyRechargeTime);
                }
            }
            else
            {
                // While full, the timestamp tracks now, so the first charge after spending comes a
                // full interval later.
                lastEnergy = RJUnbiasedTime.UtcNow();
            }

            float delay = 1f;
            if (!IsEnergyFull() && GetTimeUntilNextEnergy().TotalSeconds <= 0)
            {
                // A shorter wait when another charge is already due pays the backlog quickly, and
                // unscaled time keeps charging during pauses.
                delay = 0.1f;
            }

            while (delay > 0f)
            {
                delay -= Time.unscaledDeltaTime;
                yield return null;
            }
        }
    }

    public static void OnCustomMerge(LoadSaveManager.PrivateSaveData primaryData, LoadSaveManager.PrivateSaveData mergeData)
    {
        if (primaryData.globalData.keys.Contains("LAST_ENERGY_TIME")
            && mergeData.globalData.keys.Contains("LAST_ENERGY_TIME"))
        {
            int primaryIndex = primaryData.globalData.keys.IndexOf("LAST_ENERGY_TIME");
            DateTime primaryDateTime = GlobalDataManager.GetDateTimeFromValue(primaryData.globalData.values[primaryIndex], RJUnbiasedTime.UtcNow());

            int mergeIndex = mergeData.globalData.keys.IndexOf("LAST_ENERGY_TIME");
            DateTime mergeDateTime = GlobalDataManager.GetDateTimeFromValue(mergeData.globalData.values[mergeIndex], RJUnbiasedTime.UtcNow());

            // Acts only when both saves have the key. mergeData then ends up holding the earlier
            // timestamp, which counts more elapsed recharge time.
            if (primaryDateTime < mergeDateTime)
            {
                mergeData.globalData.values[mergeIndex] = GlobalDataManager.ToJson((JsonDateTime)primaryDateTime);
            }
        }
    }

    static void Save()
    {
        GlobalDataManager.SetDateTime("LAST_ENERGY_TIME", lastEnergy);
    }

    static void Load()
    {
        lastEnergy = GlobalDataManager.GetDateTime("LAST_ENERGY_TIME", RJUnbiasedTime.UtcNow());
    }

    static void OnTimeVerified()
    {
        if (lastEnergy > RJUnbiasedTime.UtcNow())
        {
            lastEnergy = RJUnbiasedTime.UtcNow();
        }
    }

    public static bool IsEnergyFull()
    {
        if (EnergyMode == EnergyMode.NoEnergy)
        {
            return true;
        }
        return energy.IntValue >= MaxFreeEnergy;
    }

    public static TimeSpan GetTimeUntilNextEnergy()
    {
        return new TimeSpan(0, 0, energyRechargeTime) - (RJUnbiasedTime.UtcNow() - lastEnergy);
    }

    public static TimeSpan GetTimeUntilNextEnergyWrapped()
    {
        //returns the time until the next energy (wrapped to the recharge interval)
        TimeSpan timer_diff = RJUnbiasedTime.UtcNow() - lastEnergy;
        // Gives the time left in the current interval. With 2000 s elapsed, 2000 % 720 = 560, so
        // 160 s remain. An exact multiple shows a full 720 s rather than zero.
        return new TimeSpan(0, 0, energyRechargeTime - ((int)timer_diff.TotalSeconds % energyRechargeTime));
    }
}
