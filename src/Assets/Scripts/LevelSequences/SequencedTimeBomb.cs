/*
 * A level sequence step that starts the shared TimeBombTimer for timeBombDuration seconds when it
 * begins. When it ends, it tallies the timer score and also ends the parent sequence.
 */
using UnityEngine;

public class SequencedTimeBomb : LevelSequence
{
    public float timeBombDuration = 60f;

    SequencedTimeBomb()
    {
        onSequenceStart += StartSound;
        onSequenceEnd += OnEndSequence;
    }

    public void StartSound(LevelSequence sequence)
    {
        TimeBombTimer.duration = timeBombDuration;
        TimeBombTimer.StartTimer();
    }

    void OnEndSequence(LevelSequence sequence)
    {
        TimeBombTimer.TallyTimerScore();
        ParentSequence.EndSequence();
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying) return;
        string seqName = gameObject.name;
        // With the default duration the name becomes "TimeBomb - 60".
        seqName = "TimeBomb - " + timeBombDuration.ToString();
        if (gameObject.name != seqName)
            gameObject.name = seqName;
    }
}
