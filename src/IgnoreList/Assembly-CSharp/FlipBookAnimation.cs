/*
 * Maps elapsed time to one texture of a frame sequence spanning length seconds. Looping mode wraps
 * past the end, and Standard mode holds the last frame.
 */
using UnityEngine;

public class FlipBookAnimation : MonoBehaviour {

	public enum PlaybackType {
		Standard,
		Looping,
	}

	public PlaybackType playbackType = PlaybackType.Looping;

	public Texture[] frameTextures;

	public float length = 1;

	public Texture GetFrame( float time ) {
		if ( time < 0 ) {
			time = 0;
		}
		if ( frameTextures.Length == 0 ) {
			Debug.LogError( "No frames in animation" );
			return null;
		}
		float progress = time / length;

		// With 4 frames and length 1, time 1.3 gives index 5, which wraps to 1 when looping and
		// clamps to 3 otherwise.
		int frameIndex = (int)( frameTextures.Length * progress );

		if ( playbackType == PlaybackType.Looping ) {
			frameIndex %= frameTextures.Length;
		}

		frameIndex = Mathf.Clamp( frameIndex, 0, frameTextures.Length - 1 );

		if ( frameTextures.Length == 0 || frameIndex >= frameTextures.Length ) {
			Debug.LogError( "frame animation index out of range: "+frameIndex );
			return null;
		}

		return frameTextures[frameIndex];
	}

}
