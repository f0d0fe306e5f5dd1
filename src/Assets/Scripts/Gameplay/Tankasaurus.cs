/*
 * Runs a boss enemy that records turret enemies spawned by its sequenced spawners and shows or
 * hides them along with itself. Shot preparation goes only to living turrets, and on death it can
 * force-kill turrets still alive. Bite damages the hero's armour and spawns an effect, and
 * Explosion spawns an effect near a random node.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tankasaurus : MonoBehaviour
{
    public SequencedEnemy[] turrets;
    public bool destroyTurretsOnDeath;

    public Health health;
    public GameObject biteEffect;
    public Transform biteTransform;
    /// <summary>
    /// Filled only by AddTurret, so loops over it check for null in case a turret has been
    /// destroyed.
    /// </summary>
    List<Enemy> turretEnemyInstances = new List<Enemy>();
    public List<Transform> explosionNodes = new List<Transform>();

    /// <summary>
    /// Scatter radius for explosions; zero places each one exactly on its node.
    /// </summary>
    public float randomOffset;
    public GameObject explosionPrefab;

    void Awake()
    {
        for (int i = 0; i < turrets.Length; i++)
        {
            turrets[i].onEnemySpawned += AddTurret;
        }

        if (health != null)
        {
            health.onDeath += OnDeath;
        }
    }

    void OnEnable()
    {
        for (int i = 0; i < turretEnemyInstances.Count; i++)
        {
            if (turretEnemyInstances[i] != null)
            {
                turretEnemyInstances[i].gameObject.SetActive(true);
            }
        }
    }

    void OnDisable()
    {
        // Hiding this object also hides its turrets, and OnEnable shows them again.
        for (int i = 0; i < turretEnemyInstances.Count; i++)
        {
            if (turretEnemyInstances[i] != null)
            {
                turretEnemyInstances[i].gameObject.SetActive(false);
            }
        }
    }

    void OnDeath()
    {
        if (destroyTurretsOnDeath)
        {
            for (int i = 0; i < turrets.Length; i++)
            {
                // Checks each spawner's current enemyInstance rather than the recorded list.
                if (turrets[i] != null && turrets[i].enemyInstance != null && turrets[i].enemyInstance.IsAlive)
                {
                    turrets[i].ForceKill();
                }
            }
        }
    }

    void AddTurret(Enemy enemy)
    {
        turretEnemyInstances.Add(enemy);
    }

    public void PrepareShot(int index)
    {
        for (int i = 0; i < turretEnemyInstances.Count; i++)
        {
            if (turretEnemyInstances[i] != null && turretEnemyInstances[i].IsAlive)
            {
                turretEnemyInstances[i].PrepareShot(index);
            }
        }
    }

    public void Bite()
    {
        Hero hero = Hero.GetHero();
        // A hero in cover takes no damage, but the effect spawns either way.
        if (hero != null && !hero.InCover)
        {
            hero.ArmourController.Damage();
        }
        EffectManager.SpawnEffect(biteEffect, biteTransform.position, biteTransform.rotation, null);
    }

    public void Explosion()
    {
        Transform node = explosionNodes.GetRandomElement<Transform>();
        if (node != null)
        {
            // With randomOffset 2, an explosion lands up to 2 units from the node.
            EffectManager.SpawnEffect(explosionPrefab, node.position + UnityEngine.Random.insideUnitSphere * randomOffset, Quaternion.identity, null);
        }
    }
}
