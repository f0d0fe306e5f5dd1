/*
 * Base for store menu entries; Initialise does nothing here, and a ScrollingMenuElement is
 * required.
 */
using UnityEngine;

[RequireComponent(typeof(ScrollingMenuElement))]
public class ShopMenuItem : MonoBehaviour
{
    public virtual void Initialise(ShopItem newItem)
    {
    }
}
