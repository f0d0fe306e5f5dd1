/*
 * Calls AddLowestLayerArmour on the hero's armour controller whenever the linked pickup fires
 * onPickedUp.
 */
using UnityEngine;

public class ArmourPickup : MonoBehaviour
{
    public Pickup pickup;

    void OnPickedUp()
    {
        Hero.GetHero().ArmourController.AddLowestLayerArmour();
    }

    void Awake()
    {
        pickup.onPickedUp += OnPickedUp;
    }
    
}
