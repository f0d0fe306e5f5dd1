/*
 * Ends a level sequence by dismounting the assigned motorcycle: when the sibling LevelSequence
 * starts, Dismount runs and then ends that sequence at once.
 */
using UnityEngine;

[RequireComponent(typeof(LevelSequence))]
public class MorotcycleDismountTrigger : MonoBehaviour
{
    public Motorcycle motorcycle;

    private void Awake()
    {
        GetComponent<LevelSequence>().onSequenceStart += Dismount;
    }

    void Dismount(LevelSequence levelSequence)
    {
        motorcycle.Dismount();
        levelSequence.EndSequence();
    }
}
