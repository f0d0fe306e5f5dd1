/*
 * Lets a power-up throw a burst of the hero's grenades. Once PowerUp initialises it, the component
 * looks up the hero and blocks activation whenever the hero's animation state says a grenade
 * cannot be thrown. Activation starts a coroutine that throws up to ammo grenades in turn, waiting
 * for each one to finish and then for throwTime seconds. A reset cancels the active grenade and
 * stops the coroutine.
 */
using System.Collections;
using UnityEngine;

public class Grenade : MonoBehaviour
{
    public int ammo = 3;

    public GameObject activationEffect;

    public float throwTime = 0.3f;

    public AudioClip activatedClip;

    public PowerUp powerUp;

    private Hero hero;

    public void Awake()
    {
        if (powerUp == null)
        {
            Debug.LogWarning(gameObject.name+" GetComponent<PowerUp>()", gameObject);
            powerUp = GetComponent<PowerUp>();
        }

        powerUp.onActivate += OnActivate;
        powerUp.onReset += OnReset;
        powerUp.onInitialise += OnInitialise;
    }

    private void OnInitialise()
    {
        hero = Hero.GetHero();
        hero.onTriggerAnimationState += OnCanThrowGrenadeChanged;
        CanThrowGrenadeChanged();
    }

    private void OnDestroy()
    {
        // Unsubscribes so that the hero's event no longer holds a reference to this destroyed
        // component.
        if (hero != null)
        {
            hero.onTriggerAnimationState -= OnCanThrowGrenadeChanged;
        }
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

    private void OnCanThrowGrenadeChanged(HeroAnimationStates state)
    {
        CanThrowGrenadeChanged();
    }

    private void CanThrowGrenadeChanged()
    {
        powerUp.BlockActivate = !hero.CanThrowGrenade;
    }

    private void OnReset()
    {
        if (hero != null)
        {
            // A reset in the middle of a throw cancels the hero's grenade and then re-syncs the
            // block, because the hero's state may have changed.
            hero.DeactivateGrenade();
            CanThrowGrenadeChanged();
        }

        StopAllCoroutines();
    }

    private IEnumerator Activate()
    {
        if (hero == null)
        {
            yield break;
        }

        SoundEffectManager.Play(activatedClip, gameObject);

        if (activationEffect != null)
        {
            Transform attachPoint = hero.GetAttachPoint(HeroAttachPointId.Chest);
            EffectManager.SpawnEffect(activationEffect, attachPoint.position, Quaternion.identity, null);
        }

        int ammoLeft = ammo;
        // The burst stops early if the hero can no longer throw. With ammo 3 and throwTime 0.3, a
        // full burst is three throws, each followed by at least 0.3 s.
        while (ammoLeft > 0 && hero.CanThrowGrenade)
        {
            hero.ActivateGrenade();
            while (hero.IsGrenadeActive)
            {
                yield return null;
            }

            float delay = throwTime;
            while (delay > 0)
            {
                delay -= Time.deltaTime;
                yield return null;
            }

            --ammoLeft;
        }
    }
}
