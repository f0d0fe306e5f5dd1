/*
 * Shows the current run score as a counter that counts up toward the real score. The counter plays
 * a tick sound as it goes and pulses in scale. The score, the displayed value and the pending
 * delayed additions are static, so the static add methods work without an instance. Awake binds
 * the score stat and the instance. AddScore jumps the display, AddScoreAnimated lets it count up,
 * and the delayed form queues an addition for Update. FinalScoreTally settles everything that is
 * still pending.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ScoreCounter : MonoBehaviour
{
    static ScoreCounter instance;
    public AnimationCurve scorePulse;
    public AnimationCurve bonusPulse;
    public TextMeshPro scoreCounter;
    static float animatedScore = 0;
    public float minCountSpeed = 100;
    static float lastCountClipTime = 0f;
    static float lastBonusTime = 0f;
    int audioSourceIndex = 0;

    public AudioSource[] AudioSources;
    public AudioClip scoreCountClip;

    static StatCounter score;

    static List<float> delayedScoreTimers = new List<float>(10);
    static List<float> delayedScoreAdditions = new List<float>(10);


    /// <summary>
    /// Adds every queued delayed addition straight into the score, rounds up, and snaps the display
    /// to match, so nothing is still pending when the run ends.
    /// </summary>
    public static void FinalScoreTally()
    {
        float animValue = score.IntValue;
        for (int i = 0; i < delayedScoreAdditions.Count; i++)
        {
            animValue += delayedScoreAdditions[i];
        }

        score.IntValue = Mathf.CeilToInt(animValue);
        animatedScore = score.IntValue;

        delayedScoreAdditions.Clear();
        delayedScoreTimers.Clear();
    }

    public static int DisplayedScore => Mathf.CeilToInt(animatedScore);

    void Awake()
    {
        score = StatCounter.GetStatCounter(StatID.ModeRunScore);

        // ResetScoreCounter updates the display through this instance, so it must be set before
        // that call.
        instance = this;

        ResetScoreCounter();
    }

    void PlaySound(AudioClip clip, float startTime = 0)
    {
        AudioSources[audioSourceIndex].clip = clip;
        AudioSources[audioSourceIndex].Play();

        // Rotates through the audio sources so that quick ticks don't cut each other off.
        audioSourceIndex = audioSourceIndex + 1;
        audioSourceIndex = audioSourceIndex % AudioSources.Length;
    }

    public static void ResetScoreCounter()
    {
        score.FloatValue = 0;
        animatedScore = 0;

        delayedScoreTimers.Clear();
        delayedScoreAdditions.Clear();

        instance.SetScoreDisplay();
    }

    void SetScoreDisplay()
    {
        scoreCounter.SetText("<mspace=3.3>{0}</mspace>", Mathf.CeilToInt(animatedScore));
    }

    // Update is called once per frame
    void Update()
    {
        float diff = (score.FloatValue - animatedScore);

        // The display moves at whichever is larger, three times the gap per second or
        // minCountSpeed. Example: a gap of 1000 gives 3000 per second, while a gap of 10 uses the
        // minimum of 100.
        float temp = Mathf.MoveTowards(animatedScore, score.FloatValue, Mathf.Max(Mathf.Abs(diff * 3), minCountSpeed) * Time.deltaTime);

        if (Mathf.CeilToInt(temp) > Mathf.CeilToInt(animatedScore))
        {
            // A tick plays only when the shown integer goes up, and at most once every 0.05
            // seconds.
            float diffSeconds = (Time.time - lastCountClipTime) - 0.05f;

            if (diffSeconds > 0)
            {
                PlaySound(scoreCountClip, diffSeconds);
                lastCountClipTime = Time.time;
            }
        }
        animatedScore = temp;

        SetScoreDisplay();

        float scale = 1;
        // Each curve is read at the time since its last event, so ticks and bonuses each give a
        // short scale pulse.
        scale *= 1 + scorePulse.Evaluate(Time.time - lastCountClipTime);
        scale *= 1 + bonusPulse.Evaluate(Time.time - lastBonusTime);

        scoreCounter.transform.localScale = scale * Vector3.one;

        // The loop runs backwards, so RemoveAt does not skip the entry after a removed one.
        for (int i = delayedScoreTimers.Count - 1; i >= 0; i--)
        {
            delayedScoreTimers[i] -= Time.deltaTime;

            if (delayedScoreTimers[i] <= 0)
            {
                AddScoreAnimated(delayedScoreAdditions[i]);
                delayedScoreTimers.RemoveAt(i);
                delayedScoreAdditions.RemoveAt(i);
            }
        }
    }

    public static void AddScoreAnimated(float addition, float delay)
    {
        delayedScoreTimers.Add(delay);
        delayedScoreAdditions.Add(addition);
    }

    /// <summary>
    /// Only the target rises, so the display counts up to it.
    /// </summary>
    public static void AddScoreAnimated(float addition)
    {
        score.FloatValue += addition;
    }

    public static void AddBonusScore(float addition, float instantPercent = 0.7f)
    {
        lastBonusTime = Time.time;


        // Part of the bonus shows at once and the rest counts up; for example, 100 at 0.7 gives 70
        // at once and 30 counted.
        float inst = addition * instantPercent;
        AddScore(inst);
        AddScoreAnimated(addition - inst);
    }

    /// <summary>
    /// Raises both the target and the display, so the shown value jumps without counting.
    /// </summary>
    public static void AddScore(float addition)
    {
        score.FloatValue += addition;
        animatedScore += addition;
    }
}
