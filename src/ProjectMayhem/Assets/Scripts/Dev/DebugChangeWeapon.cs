/*
 * Debug helpers that cycle the hero's equipped weapon, kevlar or helmet through loadout lists
 * taken from LoadoutManager in Start. Each static call does nothing while its list is empty or no
 * hero exists. The indices are static, so the position in each cycle carries across calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugChangeWeapon : MonoBehaviour
{
    static List<KevlarItem> kevlar = new List<KevlarItem>();
    static List<HelmetItem> helmets = new List<HelmetItem>();
    static List<WeaponItem> weapons = new List<WeaponItem>();

    static int weaponIndex = 0;
    static int kevlarIndex = 0;
    static int helmetIndex = 0;

    // Use this for initialization
    void Start()
    {
        // Replaces the static lists, so the static methods only act after some instance has
        // started.
        weapons = LoadoutManager.weaponItems;
        helmets = LoadoutManager.helmetItems;
        kevlar = LoadoutManager.kevlarItems;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public static void NextWeapon()
    {
        if (weapons == null || weapons.Count == 0)
        {
            return;
        }
        if (Hero.GetHero() == null)
        {
            return;
        }
        weaponIndex++;
        // Wraps forward: with three weapons, index 2 steps to 3 and becomes 0.
        weaponIndex %= weapons.Count;
        weapons[weaponIndex].Equip(true, true);
    }

    public static void PreviousWeapon()
    {
        if (weapons == null || weapons.Count == 0)
        {
            return;
        }
        if (Hero.GetHero() == null)
        {
            return;
        }
        weaponIndex--;
        // Wraps backward from 0 to the last entry.
        if (weaponIndex < 0)
        {
            weaponIndex = weapons.Count - 1;
        }
        weapons[weaponIndex].Equip(true, true);
    }

    public static void NextKevlar()
    {
        if (kevlar == null || kevlar.Count == 0)
        {
            return;
        }
        if (Hero.GetHero() == null)
        {
            return;
        }
        kevlarIndex++;
        kevlarIndex %= kevlar.Count;
        kevlar[kevlarIndex].Equip(true, true);
    }

    public static void NextHelmet()
    {
        if (helmets == null || helmets.Count == 0)
        {
            return;
        }
        if (Hero.GetHero() == null)
        {
            return;
        }
        helmetIndex++;
        helmetIndex %= helmets.Count;
        helmets[helmetIndex].Equip(true, true);
    }

}
