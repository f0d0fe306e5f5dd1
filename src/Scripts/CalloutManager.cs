/*
 * Holds the scene's callout prefabs, grouped by the kind of kill or hit, and exposes them through
 * static properties so other code can reach them without a reference. Awake stores this component
 * in a shared static field that every property reads, so the properties only work after Awake has
 * run, and if several copies exist the last to wake wins. Awake also warms the object pool with
 * each entry in preAllocate.
 */
using UnityEngine;
using System;

public class CalloutManager : MonoBehaviour
{
    public Callout[] preAllocate;
    public Callout[] multiKill;
    public Callout[] headshotStreak;
    public Callout[] powerShot;
    public Callout[] chainKill;
    public Callout[] rapidKill;
    public Callout quickDraw;
    public Callout juggle;
    public Callout pinned;

    public Callout[] chickenMultiKillCallouts;
    public Callout[] chickenChainKillCallouts;
    public Callout chickenBarrelKillCallout;
    public Callout chickenFlameCallout;

    public Callout criticalHit;

    /// <summary>
    /// Stays null until Awake runs, so reading any static property earlier throws a
    /// NullReferenceException.
    /// </summary>
    static CalloutManager instance;

    public static Callout QuickDrawCallout
    {
        get { return instance.quickDraw; }
    }
    public static Callout JuggleCallout
    {
        get { return instance.juggle; }
    }
    public static Callout PinnedCallout
    {
        get { return instance.pinned; }
    }

    /// <summary>
    /// The array properties hand out the serialized arrays themselves, so changing an element
    /// changes it for every caller.
    /// </summary>
    public static Callout[] MultiKillCallouts
    {
        get { return instance.multiKill; }
    }

    public static Callout[] PowerShotCallouts
    {
        get { return instance.powerShot; }
    }

    public static Callout[] ChainKillCallouts
    {
        get { return instance.chainKill; }
    }

    public static Callout[] HeadshotStreakCallouts
    {
        get { return instance.headshotStreak; }
    }

    public static Callout[] RapidKillCallouts
    {
        get { return instance.rapidKill; }
    }

    public static Callout[] ChickenMultiKillCallouts
    {
        get { return instance.chickenMultiKillCallouts; }
    }

    public static Callout[] ChickenChainKillCallouts
    {
        get { return instance.chickenChainKillCallouts; }
    }

    public static Callout ChickenBarrelKillCallout
    {
        get { return instance.chickenBarrelKillCallout; }
    }

    public static Callout ChickenFlameCallout
    {
        get { return instance.chickenFlameCallout; }
    }

    public void Awake()
    {
        instance = this;
        // preallocate some callouts
        for (int i = 0; i < preAllocate.Length; i++)
        {
            // Asks the pool for three copies of each listed prefab ahead of use; preAllocate must
            // have no null entries or this throws.
            ObjectPoolManager.PreAllocatePool(preAllocate[i].gameObject, 3, false);
        }
    }
}
