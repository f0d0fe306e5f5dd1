/*
 * When the LevelSequence on the same object starts, blends the assigned SoundEffect to volume over
 * blendTime.
 */
using UnityEngine;

public class SequenceAdjustVolume : MonoBehaviour
{
	public float volume = 1f;

	public SoundEffect soundEffect;

	public float blendTime;

	private LevelSequence sequence;

	private void Awake()
	{
		sequence = GetComponent<LevelSequence>();
		sequence.onSequenceStart += SequenceStart;
	}

	private void SequenceStart(LevelSequence sequence)
	{
		soundEffect.BlendVolume(volume, blendTime);
	}
}
