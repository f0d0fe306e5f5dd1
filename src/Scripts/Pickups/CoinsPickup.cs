/*
 * Sends quantity coins toward the HUD counter from this object's position, 0.025 apart, when the
 * linked pickup is collected.
 */
using UnityEngine;

public class CoinsPickup : MonoBehaviour
{
    public int quantity = 10;
    public Coin coinPrefab;
    public Pickup pickup;

    void Awake()
    {
        pickup.onPickedUp += OnPickedUp;
    }

    void OnPickedUp()
    {
        coinPrefab.SpawnCoins( CoinTweenTarget.HudCoinTweenTarget, transform.position, quantity, 0.025f, true );
    }
}
