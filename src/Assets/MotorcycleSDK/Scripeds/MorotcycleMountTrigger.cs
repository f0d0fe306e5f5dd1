/*
 * Mounts the hero on the assigned motorcycle when the sibling LevelSequence starts, using the
 * configurable hero animation state, then ends that sequence at once.
 */
using UnityEngine;

[RequireComponent(typeof(LevelSequence))]
public class MorotcycleMountTrigger : MonoBehaviour
{
    public Motorcycle motorcycle;

    /// <summary>
    /// Passed to Motorcycle.Mount as the state the bike's movement trigger applies to the hero for
    /// the mount.
    /// </summary>
    public HeroAnimationStates mountAnimation = HeroAnimationStates.MotorcycleMount;

    private void Awake()
    {
        GetComponent<LevelSequence>().onSequenceStart += Dismount;
    }

    void Dismount(LevelSequence levelSequence)
    {
        motorcycle.Mount(Hero.GetHero(), mountAnimation);
        levelSequence.EndSequence();
    }
}
