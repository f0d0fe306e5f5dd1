/*
 * Calls down a vertical strike. After a cue, a fresh touch picks a target, and the attached weapon
 * fires straight down from a point strikeHeight above it until its ammunition runs out. PowerUp
 * starts the coroutine through onActivate and stops it through onReset, and disabling the
 * component resets the power-up. LateUpdate pumps the weapon, so the held trigger launches rounds.
 */
using System.Collections;
using UnityEngine;

public class ThorsHammer : MonoBehaviour
{
    public Weapon weapon;

    public GameObject activationEffect;

    public AudioClip activatedClip;

    public AudioClip fireClip;

    public float strikeHeight = 50;

    private PowerUp powerUp;

    private Projectile projectileInstance;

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
        StopAllCoroutines();
    }

    // The strike's rounds launch in the weapon's late update, as the hero's weapon's do.
    private void LateUpdate()
    {
        weapon.WeaponLateUpdate();
    }

    private IEnumerator Activate()
    {
        // Do the sound and feedback immediately.
        SoundEffectManager.PlayUISound(activatedClip);

        // Waits for a touch that has just begun and that nothing has processed yet; marking it
        // processed below claims it.
        while (InputManager.inputData.Count == 0 || InputManager.inputData[0].processed || InputManager.inputData[0].phase != TouchPhase.Began)
        {
            yield return null;
        }

        SoundEffectManager.PlayUISound(fireClip);
        InputManager.inputData[0].processed = true;

        Ray aimRay = HeroCamera.Instance.cameraNode.ScreenPointToRay(InputManager.inputData[0].position);
        TargetingInfo targetingInfo = Hero.GetHero().GetTargetingInfo(ref aimRay, weapon, true);
        Vector3 strikeTargetPosition = targetingInfo.GetTargetingPosition();

        // Target position.
        Vector3 strikeCenter = strikeTargetPosition + Vector3.up * strikeHeight;
        // adjust targeting info
        aimRay.direction = strikeTargetPosition - strikeCenter;
        // The muzzle stays fixed, so with strikeHeight 50 every round starts 50 units above the
        // target and aims straight down along (0,-50,0).
        aimRay.origin = weapon.muzzel.position = strikeCenter;
        weapon.OnTriggerPressed(aimRay, targetingInfo);
 
        while (weapon.HasAmmo())
        {
            weapon.OnTriggerHeld(aimRay, targetingInfo);
            yield return null;
        }
        weapon.OnTriggerReleased(aimRay, targetingInfo);
        weapon.EndReload();
    }
}
