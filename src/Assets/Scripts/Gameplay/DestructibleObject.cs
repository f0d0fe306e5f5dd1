/*
 * On Health death, plays the death clip and can free the rigidbody into unparented dynamic
 * physics. It can also break the joint with a forward push and start a pooled blink-out on the
 * renderer. Last, it deactivates the object after disableDelay, or after the blink's length when a
 * blink runs.
 */
using UnityEngine;

public class DestructibleObject : MonoBehaviour
{
    [Header("Components")]
    public Health health;
    public Joint joint;
    public Rigidbody Rigidbody;
    public bool dynamicOnDeath;
    public RendererExtra rendererExtra;

    [Header("Audio")]
    public AudioClip deathClip;

    [Header("Disabling effects")]
    public Blinker blinkoutEffect;
    public float disableDelay;

    void Start()
    {
        health.onDeath += OnDeath;
    }

    void OnDeath()
    {
        if (deathClip != null)
        {
            SoundEffectManager.Play(deathClip, gameObject);
        }

        if (Rigidbody != null && dynamicOnDeath == true)
        {
            // Inside this branch dynamicOnDeath is true, so the body always becomes non-kinematic
            // here.
            Rigidbody.isKinematic = !dynamicOnDeath;
            // Unparenting lets the body fall independently of its old parent.
            Rigidbody.gameObject.transform.parent = null;
        }

        if (joint != null)
        {
            Destroy(joint);
            if (Rigidbody != null)
            {
                // Adds 5 units per second along this object's forward axis once the joint is gone.
                Rigidbody.AddForce(transform.forward * 5f, ForceMode.VelocityChange);
            }
        }

        if (blinkoutEffect != null && rendererExtra != null)
        {
            Blinker blinker = ObjectPoolManager.InstantiatePooled<Blinker>(blinkoutEffect, transform.position, transform.rotation);
            blinker.Blink(rendererExtra);
            // The blink's length replaces the inspector delay, so the object disappears when the
            // blink ends.
            disableDelay = blinker.Length();
        }

        Invoke("DestroyMe", disableDelay);
    }

    void DestroyMe()
    {
        gameObject.SetActive(false);
    }
}
