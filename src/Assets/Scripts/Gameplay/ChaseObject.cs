/*
 * Rolls a physics object along the x axis after StartChase by setting its x velocity every physics
 * step, leaving y and z to the physics engine. StopChase freezes the object where it is.
 * ResetChase also runs whenever the hero respawns; it freezes the object and returns it to its
 * local origin. Both stop the rolling sound.
 */
using UnityEngine;

public class ChaseObject : MonoBehaviour
{
    public Rigidbody Rigidbody;
    public float catchupSpeed = 1f;
    public AudioSource rollingSound;

    void Start()
    {
        Hero.GetHero().onRespawn += ResetChase;
    }

    public void ResetChaseEvent()
    {
        ResetChase();
    }

    public void ResetChase()
    {
        Rigidbody.isKinematic = true;
        // Zero local position and rotation put the body back at its parent's origin.
        Rigidbody.transform.localPosition = UnityEngine.Vector3.zero;
        Rigidbody.transform.localRotation = Quaternion.identity;
        Rigidbody.velocity = UnityEngine.Vector3.zero;
        rollingSound.Stop();
        state = ChadeState.Ended;
    }

    public void StopChase()
    {
        Rigidbody.isKinematic = true;
        rollingSound.Stop();
        state = ChadeState.Ended;
    }

    public void StartChase()
    {
        state = ChadeState.Rolling;
        Rigidbody.isKinematic = false;
        rollingSound.Play();
    }

    public enum ChadeState
    {
        Set,
        Rolling,
        Ended
    }
    ChadeState state = ChadeState.Ended;

    void FixedUpdate()
    {
        if (state == ChadeState.Rolling)
        {
            if (Rigidbody.isKinematic == false)
            {
                // Example: velocity (3, -1, 0) with catchupSpeed 1 gives target (6, -1, 0), and
                // the velocity change (3, 0, 0) sets x to exactly 6; under the soak test x stays
                // at 5.
                Vector3 target = Rigidbody.velocity;
                target.x = 5f;
                if (!DebugSoakTest.IsEnabled)
                {
                    target.x += catchupSpeed;
                }
                Rigidbody.AddForce(target - Rigidbody.velocity, ForceMode.VelocityChange);
            }
        }
    }
}
