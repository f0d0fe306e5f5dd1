/*
 * Builds name and Animator hash tables for every EnemyAnimationState on first use and exposes them
 * as extension methods, along with an int cast for layers.
 */
using System;
using UnityEngine;

public static class EnemyAnimationHelper
{
    /// <summary>
    /// The tables are indexed by (int)state, so the enum values must run from 0 to count minus one
    /// with no gaps.
    /// </summary>
    static readonly int EnemyAnimationStateCount = Enum.GetValues(typeof(EnemyAnimationState)).Length;
    static string[] names;
    static int[] hashes;

    public static void PreHash()
    {
        // Built once; every later call returns at once.
        if (hashes != null)
            return;

        names = new string[EnemyAnimationStateCount];
        hashes = new int[EnemyAnimationStateCount];
        for (int i = 0; i < EnemyAnimationStateCount; i++)
        {
            names[i] = ((EnemyAnimationState)i).ToString();
            hashes[i] = Animator.StringToHash(names[i]);
        }
    }

    public static int Hash(this EnemyAnimationState state)
    {
        PreHash();
        return hashes[(int)state];
    }

    public static string Name(this EnemyAnimationState state)
    {
        PreHash();
        return names[(int)state];
    }

    public static int Int(this EnemyAnimationLayer layer)
    {
        return (int)layer;
    }
}
