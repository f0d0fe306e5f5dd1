/*
 * Gives the hero temporary invincibility with its own music, blips and blinking. It starts when
 * the hero revives and the selected game mode enables it, and never in the tutorial. Each
 * activation first resets any running one, then a coroutine counts down duration (a third of it
 * under the soak test) and pauses while the hero is in the Revive state. Near the end it spawns a
 * pooled expiring blinker on the hero; at expiry it ends the blink, clears invincibility and
 * restores the default music.
 */
using System.Collections;
using UnityEngine;

public class RoboMayhem : MonoBehaviour
{
    public float duration = 10;

    public GameObject activationEffect;

    public Blinker activationBlink;

    public Blinker expiringBlink;

    public AudioClip powerUpMusicClip;

    public AudioClip timerBlipClip;

    public AudioClip activatedClip;

    public AudioClip expiredClip;

    public Hero hero;

    private bool active;

    public void Awake()
    {
        // hero must be assigned in the inspector before Awake, or this subscription throws.
        hero.onRevive += OnRevive;
    }

    private void OnRevive()
    {
        if (GameModeController.GetSelectedGameModeDefinition().reviveRoboMayhem)
        {
           OnActivate();
        }
    }

    private void OnActivate()
    {
        if (!TutorialManager.TutorialLevelActive)
        {
            // Resetting first lets a second revive restart the full duration instead of running
            // two countdowns.
            OnReset();
            StartCoroutine(Activate());
        }
    }

    private void OnReset()
    {
        if (AudioController.GetInstance().musicSource.CurrentTrack == powerUpMusicClip)
        {
            AudioController.GetInstance().musicSource.FadeInDefaultTrackImediate();
        }

        // Clears invincibility only when this component set it, so a reset while inactive leaves
        // other sources alone.
        if (active)
        {
            hero.ArmourController.Invincible = false;
        }

        active = false;

        StopAllCoroutines();
    }

    private IEnumerator Activate()
    {
        AudioController.GetInstance().musicSource.CutToNewTrack(powerUpMusicClip, true);

        SoundEffectManager.PlayUISound(activatedClip);

        float durationLeft = duration;
        if (DebugSoakTest.IsEnabled)
        {
            durationLeft = duration *.33f;
        }
        
        float nextBlipTime = durationLeft - 1f;

        if (activationEffect != null)
        {
            Transform attachPoint = hero.GetAttachPoint(HeroAttachPointId.Chest);
            EffectManager.SpawnEffect(activationEffect, attachPoint.position, Quaternion.identity, null);
        }

        hero.ArmourController.Invincible = true;
        active = true;

        bool startedExpireBlink = false;
        Blinker expiringBlinkInstance = null;
        float expiringBlinkLength = expiringBlink.Length();
        while (durationLeft > 0f)
        {
            if (nextBlipTime >= durationLeft)
            {
                SoundEffectManager.PlayUISound(timerBlipClip);

                // With a 3-second blinker and duration 10, blips come each second from 9 down to
                // about 3; then the blink starts and blips come every 0.2 seconds.
                if (durationLeft > expiringBlinkLength)
                {
                    nextBlipTime = durationLeft - 1f;
                }
                else
                {
                    if (!startedExpireBlink)
                    {
                        startedExpireBlink = true;
                        expiringBlinkInstance = ObjectPoolManager.InstantiatePooled<Blinker>(expiringBlink, Vector3.zero, Quaternion.identity);
                        expiringBlinkInstance.Blink(hero.rendererExtra);
                    }

                    nextBlipTime = durationLeft - 0.2f;
                }
            }

            // Time spent reviving does not count against the duration.
            if (hero.GamePlayState != HeroGamePlayState.Revive)
            {
                durationLeft -= Time.deltaTime;
            }
            yield return null;
        }

        if (expiringBlinkInstance != null)
        {
            expiringBlinkInstance.EndBlink();
        }

        hero.ArmourController.Invincible = false;
        active = false;
        SoundEffectManager.PlayUISound(expiredClip);
        if (AudioController.GetInstance().musicSource.CurrentTrack == powerUpMusicClip)
        {
            AudioController.GetInstance().musicSource.FadeInDefaultTrackImediate();
        }
    }
}
