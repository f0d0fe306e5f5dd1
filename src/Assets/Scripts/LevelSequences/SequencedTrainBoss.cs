/*
 * A level sequence step that runs one of four train boss routines, picked by
 * trainBossSequenceType, as a coroutine started on the boss, and ends the step when that routine
 * returns. Missiles, Reactor and FinalReactor each wait on one boss coroutine. RepeatMissiles
 * keeps cycling while the parent sequence has more than 1 progress left. Outside play mode the
 * GameObject is renamed after the chosen type.
 */
using System.Collections;
using UnityEngine;

public class SequencedTrainBoss : LevelSequence
{
	public TrainBoss boss;
    public enum SequenceType
    {
        Missiles,
        Reactor,
        FinalReactor,
        RepeatMissiles
    }
    public SequenceType trainBossSequenceType;
    public TargetPositionBlender trainPositionBlender;

    SequencedTrainBoss()
    {
        onSequenceStart += StartSequence;
    }

    public void StartSequence(LevelSequence sequence)
    {
        // The coroutine belongs to the boss, so Unity stops it if the boss is disabled or
        // destroyed, not when this object is.
        boss.StartCoroutine(BossSequence());
    }

    IEnumerator BossSequence()
    {
        switch (trainBossSequenceType)
        {
            case SequenceType.Missiles:
                yield return boss.StartCoroutine(boss.ShootMissiles("ShootMissiles"));
                break;
            case SequenceType.RepeatMissiles:
            {
                // Each cycle shifts the train's X target by 20 over 2 seconds with the relative
                // flag set, waits 1 second, fires a single volley, then shifts X by -20 and waits
                // 5 seconds. Both waits stop early once ProgressLeft falls to 1 or below.
                while (ParentSequence.ProgressLeft > 1)
                {
                    float delay = 1f;
                    trainPositionBlender.SetTargetX(20f, 2f, true);
                    while (delay > 0 && ParentSequence.ProgressLeft > 1)
                    {
                        delay -= Time.deltaTime;
                        yield return null;
                    }
                    // The volley itself is not cut short; progress is next checked in the wait
                    // that follows it.
                    yield return boss.StartCoroutine(boss.ShootMissiles("ShootMissilesSingle"));

                    trainPositionBlender.SetTargetX(-20f, 2f, true);
                    delay = 5f;
                    while (delay > 0 && ParentSequence.ProgressLeft > 1)
                    {
                        delay -= Time.deltaTime;
                        yield return null;
                    }
                }
                break;
            }
            case SequenceType.Reactor:
                yield return boss.StartCoroutine(boss.OpenReactor());
                break;
            case SequenceType.FinalReactor:
                yield return boss.StartCoroutine(boss.FinalReactor());
                break;

        }
        // Runs after whichever case finished, so the step ends as soon as the boss routine
        // returns.
        EndSequence();
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying) return;
        string seqName = "SequencedTrainBoss - " + trainBossSequenceType.ToString();
        if (gameObject.name != seqName)
            gameObject.name = seqName;
    }
}
