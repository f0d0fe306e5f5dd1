/*
 * Holds an animator, its on, off and goal-awarded clips, and the goal text, with no behaviour of
 * its own.
 */
using TMPro;
using UnityEngine;

public class GoalsPanel : MonoBehaviour
{
	public Animator animator;

	public AnimationClip onAnimation;

	public AnimationClip offAnimation;

	public AnimationClip goalAwarded;

	public TextMeshPro goalDescription;
}
