/*
 * Runs a static bomb countdown on a coroutine of the registered instance. StartTimer first tallies
 * and stops any running countdown, then restarts it; if the instance is inactive, pendingStart
 * defers the start until OnEnable. The countdown pauses while the hero is dead and beeps as it
 * crosses 10, 3, 2 and 1 seconds. At zero it plays the explode clip, waits the clip's length,
 * damages the hero's armour and starts over from duration. TallyTimerScore ends a run and turns
 * the remaining time into bonus score.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class TimeBombTimer : MonoBehaviour
{
    public UIElement uiElement;

    public AudioSource AudioSource;

    public AudioClip timeBombBeepClip;
    public AudioClip timeBombExplodeClip;
    public AudioClip timerTally;

    public TextMeshPro text;

    private static TimeBombTimer instance;

    private static bool timerRunning;

    private static float timerLeft;

    /// <summary>
    /// Seconds each countdown starts from, read at every start and after each explosion.
    /// </summary>
    public static float duration = 40;

    static bool pendingStart;

    public static bool IsActive { get { return TimeBombTimer.timerRunning; } }

    public static void StartTimer()
    {
        // Does nothing until an instance has been enabled.
        if (instance == null)
            return;

        if (timerRunning)
        {
            TallyTimerScore();
        }

        if (instance.isActiveAndEnabled)
        {
            instance.StartCoroutine(instance.TimeBombUpdate());
        }
        else
        {
            pendingStart = true;
        }
    }

    /// <summary>
    /// Has a lasting effect only during a countdown, because each start resets timerLeft to
    /// duration.
    /// </summary>
    public static void AddTime(float time)
    {
        timerLeft += time;
    }

    IEnumerator TimeBombUpdate()
    {
        var hero = Hero.GetHero();
        uiElement.Enable();
        SoundEffectManager.PlayUISound(timeBombBeepClip);
        timerRunning = true;
        timerLeft = TimeBombTimer.duration;
        pendingStart = false;

        while (true)
        {
            while (timerLeft > 0)
            {
                // Time doesn't drain while the hero is dead.
                if (!hero.IsAlive)
                {
                    yield return null;
                    continue;
                }

                var previousTimerLeft = timerLeft;
                if (hero.IsAlive)
                    timerLeft -= Time.deltaTime;

                // Each beep fires once, on the frame timerLeft crosses its threshold.
                if (previousTimerLeft > 10 && timerLeft <= 10)
                    SoundEffectManager.PlayUISound(timeBombBeepClip);
                if (previousTimerLeft > 3 && timerLeft <= 3)
                    SoundEffectManager.PlayUISound(timeBombBeepClip);
                if (previousTimerLeft > 2 && timerLeft <= 2)
                    SoundEffectManager.PlayUISound(timeBombBeepClip);
                if (previousTimerLeft > 1 && timerLeft <= 1)
                    SoundEffectManager.PlayUISound(timeBombBeepClip);

                var secondsInt = Mathf.Floor(timerLeft);
                // Shows whole seconds and hundredths: 7.456 seconds left gives "07:45".
                var milliSecondsInt = Mathf.Floor((Mathf.Repeat(timerLeft, 1)) * 100);
                text.text = secondsInt.ToString("00") + ":" + milliSecondsInt.ToString("00");

                yield return null;
            }

            text.text = "00:00";
            // timerLeft is reused as the explosion clip's remaining time, which also pauses while
            // the hero is dead.
            timerLeft = timeBombExplodeClip.length;
            SoundEffectManager.PlayUISound(timeBombExplodeClip);

            while (timerLeft > 0)
            {
                if (hero.IsAlive)
                    timerLeft -= Time.deltaTime;
                yield return null;
            }

            hero.ArmourController.Damage();
            // Loops back into a fresh countdown; only TallyTimerScore, StopAllCoroutines or
            // disabling ends it.
            timerLeft = TimeBombTimer.duration;
        }
    }

    public void OnEnable()
    {
        instance = this;
        if (pendingStart)
        {
            StartTimer();
        }
    }

    public void OnDisable()
    {
        ResetTimeBomb();
    }

    public static void TallyTimerScore()
    {
        if (instance == null || !timerRunning)
            return;

        // The bonus is remaining seconds times 100, so 12.5 s gives 1250.
        ScoreCounter.AddBonusScore(timerLeft * 100, 0.7f);
        SoundEffectManager.PlayUISound(instance.timerTally);
        instance.uiElement.Disable();
        instance.StopAllCoroutines();
        pendingStart = false;

        timerRunning = false;
    }

    private void ResetTimeBomb()
    {
        uiElement.Disable(true);
        // Disabling cancels the countdown without a tally and clears any deferred start.
        instance.StopAllCoroutines();
        timerRunning = false;
        pendingStart = false;
    }
}
