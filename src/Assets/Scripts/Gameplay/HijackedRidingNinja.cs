/*
 * Keeps the rider body asleep until a motorcycle mount starts, then throws it backward along world
 * negative Z at 10 units per second. Heavy drag for about 0.3 seconds quickly slows it, and then
 * the drag is removed.
 */
using System.Collections;
using UnityEngine;

public class HijackedRidingNinja : MonoBehaviour
{
    public Rigidbody Rigidbody;
    public AudioClip deathClip;
    public Motorcycle motorcycle;

    void Awake()
    {
        Rigidbody.Sleep();
        motorcycle.onMountStarted += OnMounted;
    }

    void OnMounted(Hero hero)
    {
        StartCoroutine(KnockedOff());
    }

    IEnumerator KnockedOff()
    {
        Rigidbody.isKinematic = false;
        SoundEffectManager.Play(deathClip, gameObject);
        Rigidbody.AddForce(-Vector3.forward * 10f, ForceMode.VelocityChange);
        // A drag of 10 slows the throw quickly during the short window.
        Rigidbody.drag = 10f;

        float delay = 0.3f;

        while (delay > 0f)
        {
            delay -= Time.deltaTime;
            yield return null;
        }

        Rigidbody.drag = 0f;
    }
}
