/*
 * Only holds inspector references to an armour pickup and a list of bonus pickups.
 */
using UnityEngine;
using System.Collections.Generic;

public class HostagePickups : MonoBehaviour {

    public GameObject armourPickup;
    public List<GameObject> bonusPickups;

}
