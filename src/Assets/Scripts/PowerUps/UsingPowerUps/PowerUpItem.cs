/*
 * A component that holds a power-up prefab reference, an inventory item and an instance field,
 * with empty Awake and equip hooks.
 */
using UnityEngine;

public class PowerUpItem : MonoBehaviour
{
    public PowerUp powerUpPrefab;
    private InventoryItem inventoryItem;
    PowerUp instance;

    private void Awake()
    {
    }
    
    private void OnEquppied()
    {
        
    }


}
