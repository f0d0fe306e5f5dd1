/*
 * Describes one store entry: its categories, sort priority, text ids, optional icon and menu
 * prefab, and materials. Awake records the inspector priority and registers the item with
 * ShopItemManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItem : MonoBehaviour
{

    public enum ShopItemCategory
    {
        Unlocks,
        Revives,
        Coins,
        Eagles,
        None
    }

    public enum Priority
    {
        Low,
        Medium,
        High
    }

    public List<ShopItemCategory> categories;

    public int priority;

    public string titleId;

    public string descriptionId;

    public string priceTextId;

    public string buttonTextId;

    public string moreInfoId;

    public ShopMenuItem overridePrefab;

    public GameObject iconPrefab;

    public Material contentText;
    public Material priceText;
    public Material backgroundMaterial;

    private int defaultPriority;

    private int PriorityShift = 1000;

    /// <summary>
    /// Shifts by 1000 from the value captured in Awake, so repeated calls don't add up. From 50,
    /// Low gives 1050, Medium 50 and High -950.
    /// </summary>
    public void SetPriority(Priority setting)
    {
        if (setting == Priority.Low)
        {
            priority = defaultPriority + PriorityShift;
        }

        if (setting == Priority.Medium)
        {
            priority = defaultPriority;
        }

        if (setting == Priority.High)
        {
            priority = defaultPriority - PriorityShift;
        }
    }

    void Awake()
    {
        defaultPriority = priority;

        ShopItemManager.AddShopItem(this);
    }
}
