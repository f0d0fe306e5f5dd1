/*
 * Plays a FlipBookAnimation on a renderer by writing the current frame into a texture property
 * through a MaterialPropertyBlock every frame. OnEnable resets the start time, so playback
 * restarts from the first frame whenever the component is re-enabled. realTime makes playback use
 * real time instead of scaled game time.
 */
using UnityEngine;

[RequireComponent( typeof( Renderer ) )]
public class FlipBookMaterialTexture : MonoBehaviour {

	public FlipBookAnimation flipBookAnimation;
	
	public string textureProperty = "_MainTex";

	private int texturePropertyId;

	public bool realTime = false;

	public Renderer Renderer;

	private MaterialPropertyBlock animationBlock;

	private float startTime;

	private void Awake() {
		if ( Renderer == null ) {
			Debug.LogWarning( gameObject.name + " GetComponent<Renderer>()", gameObject );
			Renderer = GetComponent<Renderer>();
		}

		animationBlock = new MaterialPropertyBlock();

		texturePropertyId = Shader.PropertyToID( textureProperty );

		Renderer.SetPropertyBlock( animationBlock );

		// Called once here so a frame is applied before the first regular Update.
		Update();
	}

	private void OnEnable() {
		startTime = CurrentTime;
	}

	private float CurrentTime {
		get {
			if ( realTime ) {
				return Time.realtimeSinceStartup;
			}
			return Time.time;
		}
	}

	private void Update() {
		if ( flipBookAnimation == null ) {
			return;
		}
		float time = CurrentTime - startTime;
		Texture frame = flipBookAnimation.GetFrame( time );
		if ( frame != null ) {
			animationBlock.SetTexture( texturePropertyId, frame );

			Renderer.SetPropertyBlock( animationBlock );
		} else {
			Debug.LogError( "null frame in animation" );
		}
	}
}
