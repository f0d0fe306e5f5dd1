/*
 * Spawns a fixed number of coins toward the HUD when the linked health reports death. It
 * pre-allocates 20 pooled coins and, when no Health is assigned, falls back to the one on the same
 * GameObject.
 */
using UnityEngine;

public class CoinsOnDeath : MonoBehaviour 
{
    public int quantity = 1;
    public Coin coinPrefab;
    public Transform spawnPoint;
    public Health health;

    void Awake()
    {   
        if (coinPrefab != null)
            ObjectPoolManager.PreAllocatePool(coinPrefab.gameObject, 20);

        if (spawnPoint == null)
            spawnPoint = transform;

        if (health == null)
        {
            Debug.LogWarning(gameObject.name + " GetComponent<Health>.", gameObject);
            health = GetComponent<Health>();
        }

        if (health != null)
            health.onDeath += OnDeath;
    }

    /// <summary>
    /// Unsubscribes so that a Health which outlives this component no longer calls it.
    /// </summary>
    void OnDestroy()
    {
        if (health != null)
            health.onDeath -= OnDeath;
    }

    void OnDeath()
    {
        coinPrefab.SpawnCoins( CoinTweenTarget.HudCoinTweenTarget, spawnPoint.position, quantity, 0.05f, true );
    }
}
