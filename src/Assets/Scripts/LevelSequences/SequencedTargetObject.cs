/*
 * A sequence step that finishes when its target dies. The target is a `Health`, `Enemy` or
 * `SequencedEnemy`, checked in that order, so only the first non-null one is watched. On start it
 * can reset the target's health, subscribes to its death event, and ends at once if the target is
 * already dead. When `primaryTarget` is set, the parent sequence is ended instead of this step.
 */
using UnityEngine;

public class SequencedTargetObject : LevelSequence
{
    [Header("Only connect one of these fields")]
    public Health targetObject;
    public Enemy targetEnemy;
    public SequencedEnemy targetSequencedEnemy;
    public bool resetTaretHealth;
    bool targetDestroyed;
    public bool primaryTarget = true;


    /// <summary>
    /// Subscribing in the constructor attaches both handlers as soon as the instance is created,
    /// before any sequence starts.
    /// </summary>
    SequencedTargetObject()
    {
        onSequenceStart += StartSequence;
        onSequenceEnd += OnEndSequence;
    }

    public void StartSequence(LevelSequence sequence)
    {
        if (resetTaretHealth)
        {
            if (targetObject != null) targetObject.ResetHealth();
            if (targetEnemy != null && targetEnemy.IsAlive) targetEnemy.health.ResetHealth();
            if (targetSequencedEnemy != null && targetSequencedEnemy.enemyInstance != null && targetSequencedEnemy.enemyInstance.IsAlive) targetSequencedEnemy.enemyInstance.health.ResetHealth();
        }
        if(targetObject != null)
        {
            // Clears invincibility so the watched target can actually be destroyed.
            if (targetObject.Invincible) targetObject.Invincible = false;
            targetDestroyed = !targetObject.IsAlive;
            targetObject.onDeath += OnTargetDestroyed;
        }
        else if (targetEnemy != null)
        {
            targetDestroyed = !targetEnemy.IsAlive;
            targetEnemy.onKilled += OnTargetDestroyed;
        }
        else if(targetSequencedEnemy != null)
        {
            // For a sequenced enemy, an ended sequence counts as the target already being
            // destroyed.
            targetDestroyed = targetSequencedEnemy.Ended;
            targetSequencedEnemy.onEnemyKilled += OnSequencedTargetDestroyed;
            targetSequencedEnemy.onEnemyForceKilled += OnSequencedTargetDestroyed;
        }

        if (targetDestroyed)
        {
            if (primaryTarget) ParentSequence.EndSequence();
            else EndSequence();
        }
    }

    void OnSequencedTargetDestroyed(Enemy enemy)
    {
        OnTargetDestroyed();
    }

    void OnTargetDestroyed()
    {
        if (targetObject != null) targetObject.onDeath -= OnTargetDestroyed;
        if (targetEnemy != null) targetEnemy.onKilled -= OnTargetDestroyed;

        // `targetDestroyed` makes the ending happen at most once, even if several death events
        // fire.
        if (!targetDestroyed)
        {
            if (primaryTarget) ParentSequence.EndSequence();
            else EndSequence();
            targetDestroyed = true;
        }
    }

    void OnEndSequence(LevelSequence sequence)
    {
        // Marking the target destroyed when the step ends keeps a later death from ending the
        // sequence a second time.
        targetDestroyed = true;
    }


    void OnDrawGizmos()
    {
        // Edit-mode only: renames the GameObject so the hierarchy shows which target the step
        // watches.
        if (Application.isPlaying) return;
        string seqName = gameObject.name;
        string targetName = "Target Null";
        if (targetObject != null)
            targetName = targetObject.gameObject.name;
        else if (targetEnemy != null)
            targetName = targetEnemy.gameObject.name;
        else if (targetSequencedEnemy != null)
            targetName = targetSequencedEnemy.gameObject.name;

        seqName = "SequencedTargetObject - " + targetName;
        if (gameObject.name != seqName)
            gameObject.name = seqName;
    }
}
