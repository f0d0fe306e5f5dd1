/*
 * When the level sequence starts, makes every rigidbody under structureRoot dynamic and pushes it
 * outward from this object's position, then ends the sequence at once. In the editor, outside play
 * mode, it renames its own object after structureRoot so it is easy to find in the hierarchy.
 */
using UnityEngine;

public class SequencedExplodingStructure : LevelSequence
{
    public GameObject structureRoot;
    public float explosionForce;
    public float explosionRadias;
    public float upwardsModifer;

    private SequencedExplodingStructure()
    {
        // Subscribing in the constructor hooks Explode for every instance without needing Awake.
        onSequenceStart += Explode;
    }

    public void Explode(LevelSequence levelSequence)
    {
        Rigidbody[] rigidbodies = structureRoot.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rigidbodies.Length; i++)
        {
            Rigidbody rigidbody = rigidbodies[i];
            rigidbody.isKinematic = false;

            // VelocityChange ignores mass, so pieces at the same distance get the same speed
            // change.
            rigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadias, upwardsModifer, ForceMode.VelocityChange);
        }
        EndSequence();
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            return;
        }

        // Gizmo drawing serves as an edit-time hook to keep the object's name current.
        string originalName = gameObject.name;

        if (structureRoot != null)
        {
            originalName = "SequencedExplodingStructure - " + structureRoot.name;
        }
        else
        {
            originalName = "SequencedExplodingStructure - Null structure root";
        }

        // Assigns only when the name actually differs.
        if (gameObject.name != originalName)
        {
            gameObject.name = originalName;
        }
    }
}
