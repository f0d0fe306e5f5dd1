/*
 * When the sample box is ticked outside play mode, gizmo drawing resets the attached Animator,
 * plays the clip and steps it so the pose shows in the editor.
 */
using UnityEngine;

public class AnimationPreview : MonoBehaviour
{
    public bool sample;
    public AnimationClip clip;

    private void OnDrawGizmos()
    {
        if (sample == true && Application.isPlaying == false)
        {
            // Clearing the flag makes each tick sample only once.
            sample = false;
            var animator = GetComponent<Animator>();

            if (clip != null && animator != null)
            {
                animator.Rebind();

                if (clip != null)
                {
                    animator.Play(clip.name, 0);
                }

                // The two 0.1-second steps advance the pose 0.2 seconds into the clip.
                animator.Update(0.1f);
                animator.Update(0.1f);
            }
        }
    }
}
