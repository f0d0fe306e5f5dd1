/*
 * Jumps the flag animator to its static or spawn state from the start.
 */
using UnityEngine;

public class MapLevelFlag : MonoBehaviour
{
	public Animator Animator;

	public void SpawnStatic()
	{
		Animator.Play("Static", 0, 0f);
	}

	public void PlaySpawnAnimation()
	{
		Animator.Play("Spawn", 0, 0f);
	}
}
