/*
 * Keeps a prop on an enemy until the enemy's health percentage falls to a threshold. It then
 * unparents the prop and throws it outward and upward as a spinning physics body, with an optional
 * objective event and sound. FixedUpdate tracks the prop's own velocity from position changes both
 * before and after the drop, and that velocity feeds the throw and an air-drag force. When the
 * enemy fires onDestroyed, the prop is made kinematic and put back under its parent at its
 * starting local pose.
 */
using UnityEngine;

public class EnemyProp : MonoBehaviour
{
    public float dorpPropHealthPercent;
    public string objectiveEvent = "";
    public SoundEffectDefinition dropSound;
    public Enemy enemy;
    public Rigidbody Rigidbody;
    public Transform parent;

    private Vector3 startPosition;
    private Quaternion startRotation;
    private Vector3 centerOfMass;
    private Vector3 velocity;
    private Vector3 lastPosition;

    void Awake()
    {
        startPosition = transform.localPosition;
        startRotation = transform.localRotation;
        if (enemy == null)
        {
            Debug.LogWarning("EnemyProp GetComponent<Enemy>()", gameObject);
            enemy = GetComponentInParent<Enemy>();
        }
        if (Rigidbody == null)
        {
            Debug.LogWarning("EnemyProp GetComponent<Rigidbody>()", gameObject);
            Rigidbody = GetComponent<Rigidbody>();
        }
        if (parent == null)
        {
            parent = transform.parent;
        }
        if (enemy.health != null)
        {
            enemy.health.onDamaged += OnDamaged;
        }
        centerOfMass = Rigidbody.centerOfMass;
        enemy.onDestroyed += OnDestroyed;
    }

    void OnEnable()
    {
        lastPosition = Position;
    }
    Vector3 Position => transform.position + centerOfMass;
    private void OnDamaged()
    {
        // Having a parent marks the prop as still attached, so the drop happens only once until
        // onDestroyed reattaches it.
        if (transform.parent != null && enemy.health.CurrentHealthPercentage <= dorpPropHealthPercent)
        {
            transform.parent = null;
            if (Rigidbody != null)
            {
                Rigidbody.isKinematic = false;
                Rigidbody.AddTorque(Random.insideUnitSphere * 5.0f, ForceMode.VelocityChange);
                // The integer Random.Range(5, 7) yields 5 or 6. With velocity (2,0,0), outward
                // direction (0,0,1) and 6 for both rolls, forceVelocity is (2,6,6) and the change
                // applied is (0,6,6).
                var forceVelocity = velocity + ((Position - enemy.Rigidbody.transform.position).normalized * Random.Range(5, 7));
                forceVelocity.y = (float)(velocity.y + (Random.Range(5, 7)));
                Rigidbody.AddForce(forceVelocity - velocity, ForceMode.VelocityChange);
                if (!string.IsNullOrEmpty(objectiveEvent))
                {
                    Objective.TriggerObjectiveEvent(objectiveEvent);
                }
                if (dropSound != null)
                {
                    SoundEffectManager.Play(dropSound, gameObject);
                }
            }

        }
    }

    private void FixedUpdate()
    {
        var currentPosition = Position;
        // Velocity comes from the change in position; if inverseFixedDeltaTime is 50, a 0.1 step
        // gives 5 units per second.
        velocity = (currentPosition - lastPosition) * TimeController.inverseFixedDeltaTime;
        lastPosition = currentPosition;
        if (Rigidbody.isKinematic == false)
        {
            // This pulls the loose prop's tracked velocity toward GlobalMovement, scaled by
            // AirResistance.
            Rigidbody.AddForce((GlobalSettings.GlobalMovement - velocity) * GlobalSettings.AirResistance, ForceMode.Acceleration);
        }
    }

    void OnDestroy()
    {
        if (enemy != null)
        {
            enemy.onDestroyed -= OnDestroyed;
        }
    }

    private void OnDestroyed()
    {
        if (Rigidbody != null)
        {
            Rigidbody.isKinematic = true;
        }
        transform.parent = parent;
        transform.localPosition = startPosition;
        transform.localRotation = startRotation;
    }

    void OnDrawGizmos()
    {
        // Fills in missing references in the editor outside play mode.
        if (!Application.isPlaying)
        {
            if (enemy == null)
            {
                enemy = GetComponentInParent<Enemy>();
            }
            if (Rigidbody == null)
            {
                Rigidbody = GetComponent<Rigidbody>();
            }
            if (parent == null)
            {
                parent = transform.parent;
            }
        }
    }
}
