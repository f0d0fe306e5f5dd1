/*
 * Listens to an enemy's spawn and kill events and reports objective events: a kill, a kill with
 * zero shots, a kill while tilted far from upright, and the distance the body travels after death.
 * The distance is accumulated each frame and sent once when the component is disabled.
 */
using UnityEngine;

public class EnemyObjectives : MonoBehaviour
{
    public Enemy enemy;

    private float distance = 0f;
    private Vector3 lastPosition = Vector3.zero;
    bool killed = false;

    private void Awake()
    {
        if (enemy == null)
        {
            enemy = GetComponent<Enemy>();
        }

        // Requires an Enemy here or assigned; with neither, these subscriptions throw.
        enemy.onSpawn += OnSpawn;
        enemy.onKilled += OnKilled;
    }

    private void OnSpawn()
    {
        // Respawn clears the post-death state so a reused enemy starts fresh.
        distance = 0f;
        killed = false;
    }

    private void OnKilled()
    {
        Objective.TriggerObjectiveEvent("Kill", 1f);

        if (enemy.ShotCount == 0)
        {
            Objective.TriggerObjectiveEvent("KillRapid", 1f);
        }

        killed = true;
        lastPosition = enemy.Rigidbody.position;

        // A dot product below 0.3 means the body's up axis is tilted more than about 72.5 degrees
        // from world up.
        if (Vector3.Dot(enemy.Rigidbody.transform.up, Vector3.up) < 0.3f)
        {
            Objective.TriggerObjectiveEvent("KillUpsidedown", 1f);
        }
    }

    void OnDisable()
    {
        if (killed)
        {
            // Only enemies killed since their last spawn report a distance.
            Objective.TriggerObjectiveEvent("EnemyFlyDistance", distance);
        }
    }

    void Update()
    {
        if (killed)
        {
            // Summing per-frame steps measures the path length, not straight-line displacement.
            distance += Vector3.Distance(enemy.Rigidbody.position, lastPosition);
            lastPosition = enemy.Rigidbody.position;
        }
    }
}
