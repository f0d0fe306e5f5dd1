/*
 * Spawns coins toward the HUD in proportion to health lost, storing the last whole health value so
 * that each damage event pays only for new loss.
 */
using UnityEngine;

public class CoinsOnDamaged : MonoBehaviour 
{
    public int coinsPerHealthPoint = 1;
    public Coin coinPrefab;
    public Transform spawnPoint;
    public Health health;

    public bool spawnAfterDeath = false;

    int lastHealth;

    void Awake()
    {
        if (spawnPoint == null)
            spawnPoint = transform;

        health.onDamaged += OnDamage;
        health.onReset += OnReset;
        lastHealth = (int)health.MaxHealth;
    }

    void OnReset()
    {
        lastHealth = (int)health.MaxHealth;
    }

    void OnDamage()
    {
        if( !health.IsAlive && !spawnAfterDeath )
            return;

        // Example: lastHealth 10 and current 7 with coinsPerHealthPoint 2 spawn 6 coins; a zero or
        // negative difference spawns none.
        if(  lastHealth - health.CurrentHealthInt >= 1 )
        {
            int damageAmount = lastHealth - health.CurrentHealthInt;
            
            coinPrefab.SpawnCoins( CoinTweenTarget.HudCoinTweenTarget, spawnPoint.position, (int)( coinsPerHealthPoint * damageAmount ), 0.05f, true );
            lastHealth = health.CurrentHealthInt;
        }
    }
}
