/*
 * Runs a timed slow-motion effect for the hero when the PowerUp on the same GameObject activates.
 * Awake subscribes to that PowerUp's activate and reset events. Activation starts a coroutine that
 * switches the music, sets the hero's Herotime flag, blends the time scale to 0.5 and counts down
 * with timer blips, then restores everything. A reset, which disabling this component also
 * triggers, undoes the hero state and the music and stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class HeroTime : MonoBehaviour
{
    public float duration = 10;

    public GameObject activationEffect;

    public AudioClip powerUpMusicClip;

    public AudioClip timerBlipClip;

    public AudioClip activatedClip;

    public AudioClip expiredClip;

    private PowerUp powerUp;

    private Hero hero;

    public void Awake()
    {
        powerUp = GetComponent<PowerUp>();
        powerUp.onActivate += OnActivate;
        powerUp.onReset += OnReset;
    }

    private void OnDisable()
    {
        if (powerUp != null)
        {
            powerUp.Reset();
        }
    }

    private void OnActivate()
    {
        StartCoroutine(Activate());
    }

    private void OnReset()
    {
        if (hero != null)
        {
            hero.ArmourController.Invincible = false;
            hero.Herotime = false;
            TimeController.BlendToTimeScale(1f, 0.3f);
        }

        if (AudioController.GetInstance().musicSource.CurrentTrack == powerUpMusicClip)
        {
            AudioController.GetInstance().musicSource.FadeInDefaultTrackImediate();
        }
        hero = null;
        // Stops a countdown still in progress so it cannot run its end-of-effect steps after the
        // reset.
        StopAllCoroutines();
    }

    private IEnumerator Activate()
    {
        hero = Hero.GetHero();
        if(hero == null)
        {
            yield break;
        }

        AudioController.GetInstance().musicSource.CutToNewTrack(powerUpMusicClip, true);

        SoundEffectManager.Play(activatedClip, gameObject);

        float durationLeft = duration;

        // E.g. duration 10 gives the first blip when durationLeft reaches 9, then one each second,
        // and one every 0.2 seconds once 2.5 or less remain.
        float nextBlipTime = durationLeft - 1f;

        if (activationEffect != null)
        {
            Transform attachPoint = hero.GetAttachPoint(HeroAttachPointId.Chest);
            EffectManager.SpawnEffect(activationEffect, attachPoint.position, Quaternion.identity, null);
        }

        hero.Herotime = true;
        TimeController.BlendToTimeScale(0.5f, 0.3f);
        while (durationLeft > 0f)
        {
            if (nextBlipTime >= durationLeft)
            {
                SoundEffectManager.PlayUISound(timerBlipClip);

                if (durationLeft > 2.5f)
                {
                    nextBlipTime = durationLeft - 1f;
                }
                else
                {
                    nextBlipTime = durationLeft - 0.2f;
                }
            }

            // Counts down with TimeController.deltaRealtime, not the scaled Time.deltaTime,
            // because the time scale is lowered to 0.5 during the effect.
            durationLeft -= TimeController.deltaRealtime;
            yield return null;
        }
        hero.Herotime = false;
        TimeController.BlendToTimeScale(1f, 0.3f);
        SoundEffectManager.PlayUISound(expiredClip);
        if (AudioController.GetInstance().musicSource.CurrentTrack == powerUpMusicClip)
        {
            AudioController.GetInstance().musicSource.FadeInDefaultTrackImediate();
        }
    }
}
