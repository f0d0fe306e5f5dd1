/*
 * Fakes vehicle suspension with two points, front and back, half a wheelbase either side along
 * local right. Each physics step both points fall under gravity with their own vertical speed; a
 * downward sphere cast snaps a point to the ground when the ground is above it and smooths its
 * speed toward the ground's rise rate. The body is then placed at the midpoint and tilted toward
 * the line between the points, clamped to 35 degrees. Engine audio and dust emitters are fed the
 * grounded state and motion, and after death the body is pushed by global movement.
 */
using UnityEngine;

public class VehicalSpringPhysics : MonoBehaviour
{
    public ProxyLayerMask groundLayers;

    private float velocityFrontY = 0f;
    private float velocityBackY = 0f;
    public float wheelBase = 2f;
    public float jumpVelocity = 3f;
    public bool alignToGround = true;
    public EngineAudio engineAudio;
    public SharedParticleEmitter frontEmitter;
    public SharedParticleEmitter backEmitter;
    private Vector3 lastPositionBack = Vector3.zero;
    private Vector3 lastPositionForward = Vector3.zero;

    private float velocityFrontYChange;
    private float velocityBackYChange;

    private Vector3 targetNormal = Vector3.up;

    public Health health;

    private float deathTime = 0f;

    public void Jump()
    {
        // Both points get the same upward speed; gravity in FixedUpdate then pulls them back down.
        velocityFrontY = jumpVelocity;
        velocityBackY = jumpVelocity;
    }

    void Start()
    {
        if (health != null && engineAudio != null)
        {
            health.onDeath += StopEngine;
        }

        // Seeding last positions at the current contact points avoids a false vertical speed on
        // the first step.
        lastPositionForward = transform.right * wheelBase * 0.5f + transform.position;
        lastPositionBack = -transform.right * wheelBase * 0.5f + transform.position;
    }

    private void StartEngine()
    {
        engineAudio.StartEngine();
    }

    private void StopEngine()
    {
        engineAudio.StopEngine();
        // The death time drives the one-second ramp of the post-death push.
        deathTime = Time.time;
    }

    void FixedUpdate()
    {
        // A zero step would make per-step velocities divide by zero.
        if (Time.fixedDeltaTime <= 0f)
        {
            return;
        }

        if (health != null && !health.IsAlive)
        {
            // InverseLerp runs backwards, so lift rises from 0 at death to 1 one second later: at
            // 0.5 s, half the global movement is applied.
            float lift = 1f - Mathf.InverseLerp(deathTime + 1f, deathTime, Time.time);
            transform.position += Vector3.Lerp(Vector3.zero, GlobalSettings.GlobalMovement, lift) * Time.fixedDeltaTime;
        }

        bool grounded = false;
        RaycastHit hit;

        if (frontEmitter != null)
        {
            frontEmitter.enabled = false;
        }

        Vector3 front = transform.right * wheelBase * 0.5f + transform.position;
        Vector3 back = -transform.right * wheelBase * 0.5f + transform.position;

        // The cast starts 10 units above and reaches 100 down; a point only snaps when the ground
        // is above it, so it otherwise keeps falling freely.
        if (Physics.SphereCast(front + Vector3.up * 10f, 0.2f, Vector3.down, out hit, Mathf.Abs(100f), groundLayers.layerMask.value))
        {
            if (hit.point.y > front.y)
            {
                if (frontEmitter != null)
                {
                    frontEmitter.enabled = true;
                }


                grounded = true;
                front.y = hit.point.y;
                // The target speed is the point's rise since last step divided by the step,
                // reached over about 0.1 s of smoothing.
                velocityFrontY = Mathf.SmoothDamp(velocityFrontY, (front.y - lastPositionForward.y) * TimeController.inverseFixedDeltaTime, ref velocityFrontYChange, 0.1f);
            }

        }
        else
        {
            velocityFrontYChange = 0f;
        }

        if (backEmitter != null)
        {
            backEmitter.enabled = false;
        }

        if (Physics.SphereCast(back + Vector3.up * 10f, 0.2f, Vector3.down, out hit, Mathf.Abs(100f), groundLayers.layerMask.value))
        {
            if (hit.point.y > back.y)
            {
                if (backEmitter != null)
                {
                    backEmitter.enabled = true;
                }
                grounded = true;
                back.y = hit.point.y;
                velocityBackY = Mathf.SmoothDamp(velocityBackY, (back.y - lastPositionBack.y) * TimeController.inverseFixedDeltaTime, ref velocityBackYChange, 0.1f);
            }
        }
        else
        {
            grounded = true;
            velocityBackYChange = 0f;
        }

        if (engineAudio != null)
        {
            engineAudio.Grounded = grounded;

            // Horizontal travel plus global movement decides whether the engine throttles.
            Vector3 frontVelocity = (front - lastPositionForward) + GlobalSettings.GlobalMovement;
            frontVelocity.y = 0f;

            if (frontVelocity.magnitude > 0.001f)
            {
                engineAudio.Throttle();
            }

        }

        // Gravity is integrated per point, so front and back can drop at different rates and tilt
        // the body.
        velocityFrontY += Physics.gravity.y * Time.fixedDeltaTime;
        front.y += velocityFrontY * Time.fixedDeltaTime;

        velocityBackY += Physics.gravity.y * Time.fixedDeltaTime;
        back.y += velocityBackY * Time.fixedDeltaTime;

        // Crossing the local forward axis with the back-to-front direction gives the body's up
        // direction for the current slope.
        targetNormal = Vector3.Cross(transform.forward, (front - back).normalized);

        float maxTilt = 35f;

        if (Vector3.Angle(targetNormal, Vector3.up) > maxTilt)
        {
            // Rotating up toward the target by at most 35 degrees keeps the tilt within the limit.
            targetNormal = Vector3.RotateTowards(Vector3.up, targetNormal, Mathf.Deg2Rad * maxTilt, 0f);
        }

        // Position is set after both points move, so the body rides their midpoint.
        transform.position = (front + back) * 0.5f;

        if (alignToGround)
        {
            Quaternion rotation = Quaternion.FromToRotation(transform.up, targetNormal);
            // Applying the delta on top of the current rotation keeps the existing heading while
            // aligning up.
            transform.rotation = transform.rotation * rotation;
        }

        // These become the reference for next step's ground-speed estimate.
        lastPositionBack = back;
        lastPositionForward = front;
    }
}
