/*
 * Draws an enemy bullet as a textured line trail whose tail grows behind the bullet's transform up
 * to a fixed length, then shrinks away after it hits. On launch the aim point is chosen once,
 * either a predicted position or, for seekers, the target's current position. Each update, the
 * forward step for the frame is compared with the distance left to the target; when the step
 * reaches it, the bullet detonates. From then on the trail retracts while its texture scrolls, and
 * the object is destroyed once nothing of the trail is left. UpdateLineRenderer rebuilds the
 * points and UVs every frame from the shared `end` offset and `uvStartDistance`.
 */
using UnityEngine;

public class EnemyBulletTracer : EnemyBullet
{
	public int pointCount = 10;
	public float length = 10;
	public float width = 0.5f;
	public Rect uvSpace = new Rect( 0, 0, 1, 1 );
	public bool isSeeker = false; 
	public bool worldSpaceV;

	public RJLineRenderer lineRenderer;

	/// <summary>
	/// Distance along the trail where the texture starts. It only grows after detonation, which
	/// makes the texture slide along the trail as it retracts.
	/// </summary>
	float uvStartDistance = 0;

	/// <summary>
	/// Offset from the bullet's position to the tail of the trail, pointing backwards. Its
	/// magnitude is the visible trail length, clamped to `length`.
	/// </summary>
	Vector3 end = Vector3.zero;
	Vector3 target;
	Vector3 travelVector;

	public bool randomiseFrames = false;

	float inversePointCount = 1;
	float inverseLength = 1;

	[Header("Flipbook Animation")]
	public int flipBookFrameCount = 1;
	public float flipBookRate = 0.1f;
	int flipBookFrame = 0;
	float flipBookFrameTimer = 0;
	float inverseFrameCount = 1;
	/// <summary>
	/// Part of `length` the trail had not yet grown into when it hit. After detonation this slack
	/// is used up before the visible trail starts to shorten.
	/// </summary>
	float remainingLength;

	/// <summary>
	/// Returns the UV rectangle of the current flipbook frame. Frames are stacked vertically, each
	/// `uvSpace.height / flipBookFrameCount` tall. With `worldSpaceV`, the horizontal span is
	/// shifted by the fraction of the travel already done and scaled to the trail's share of it.
	/// For example, with a travel of 20, a tail 15 from the target and a trail of 5, `xMin` grows
	/// by 0.25 and `width` is multiplied by 0.25.
	/// </summary>
	Rect GetFlipBookFrame()
	{
		float xMin = uvSpace.xMin;
		float width = uvSpace.width;

		if( worldSpaceV )
		{
			xMin += (1f - Vector3.Distance( transform.position + end, target) / travelVector.magnitude);
			width *= end.magnitude / travelVector.magnitude;
		}

		return new Rect( xMin, uvSpace.yMin + (uvSpace.height * inverseFrameCount * flipBookFrame), width, uvSpace.height * inverseFrameCount );
	}

	/// <summary>
	/// Hides the base Awake. The reciprocals and line setup are computed before the base runs.
	/// </summary>
	new void Awake()
	{
		inverseFrameCount = 1f / flipBookFrameCount;
		// Step between trail points as a fraction of the trail. With 10 points each step is 1/9,
		// so the last point lands exactly on the tail.
		inversePointCount = 1f / (pointCount - 1);
		SetupLineRenderer();
		base.Awake();
	}

	public override float GetInterceptionTime()
	{
		return projectileInfo.targetingInfo.GetInterceptionTime( transform.position, transform.forward * speed );
	}

	void SetupLineRenderer()
	{
		inversePointCount = 1f / (pointCount - 1);
		inverseLength = 1f / length;

		// The renderer is driven from here only: points are given in world space, and `updateSelf`
		// is off so it does not update itself.
		lineRenderer.pointSpace = Space.World;
		if( lineRenderer.Points == null || lineRenderer.Points.Length != pointCount )
		{
			lineRenderer.Points = new Vector3[pointCount];
		}

		lineRenderer.lineWidthStart = width;
		lineRenderer.lineWidthEnd = width;
		lineRenderer.updateSelf = false;		
	}	

	

	public override void OnProjectileLaunched( WeaponProjectileInfo projectileInfo )
	{
		base.OnProjectileLaunched( projectileInfo );
		flipBookFrameTimer = 0;

		// Velocity straight at the target's current position; it is used only to predict where a
		// non-seeker should aim.
		Vector3 velocity = (projectileInfo.targetingInfo.GetCurrentTargetPosition() - transform.position).normalized * speed;
		if ( !isSeeker )
		{
			target = projectileInfo.targetingInfo.GetTargetingPosition( transform.position, velocity );
		}
		else
		{
			target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		}

		// Adds the target's speed to the bullet's speed when the targeting info asks for it.
		if ( projectileInfo.targetingInfo.AddInterceptVelocity() )
		{
			speed += projectileInfo.targetingInfo.GetCurrentTargetVelocity().magnitude;
		}

		travelVector = target - transform.position;
		transform.forward = travelVector.normalized;

		end = Vector3.zero;
		uvStartDistance = 0;
		remainingLength = length;
	}

	public override void OnProjectileUpdate()
	{
		if ( destroyed )
			return;

		if ( !detonated )
		{
			Vector3 targetPosition = Vector3.zero;
			if ( !isSeeker )
			{
				targetPosition = projectileInfo.targetingInfo.GetTargetingPosition( transform.position, transform.forward * speed );
			}
			else
			{
				targetPosition = projectileInfo.targetingInfo.GetCurrentTargetPosition();
			}

			var relativeVector = targetPosition - transform.position;
			var thisFrameDistance = speed * Time.deltaTime;

			if ( projectileInfo.targetingInfo.targetedShootable != null )
			{
				if ( projectileInfo.isSeeker || projectileInfo.targetingInfo.targetedShootable.forceTrackPosition )
				{
					transform.forward = relativeVector.normalized;
				}
			}

			bool didHit = false;
			// Length of the vector to the target projected onto the current heading, i.e. how far
			// ahead along the aim line the target lies.
			var projectionOntoAimVector = relativeVector.magnitude * Vector3.Dot(relativeVector.normalized, transform.forward);
			// A step that would reach or pass the target is cut to exactly that distance and
			// counts as a hit.
			if ( thisFrameDistance >= projectionOntoAimVector )
			{
				didHit = true;
				thisFrameDistance = projectionOntoAimVector;
			}

			// Use projected distance as a shortcut
			var vectorThisFrame = transform.forward * thisFrameDistance;
			CheckFXCollision(
				projectileInfo,		// FX Info
				transform.position,		// Origin
				vectorThisFrame				// Direction
			);

			// Only need to stretch if we are under the max length
			if ( end.magnitude < length )
			{
				end -= vectorThisFrame;

				// Scale back if we are beyond the max length
				if ( end.magnitude > length )
				{
					end = end.normalized * length;
				}
			}


			if ( didHit )
			{
				// Records how much of `length` the trail never grew into. For example, with a
				// length of 10 and a trail of 4 at the hit, 6 is left to use up.
				remainingLength = length - end.magnitude;
				Detonate();
			}
		}
		else
		{
			var actualLength = end.magnitude;
			var distanceThisFrame = speed * Time.deltaTime;

			// While the trail plus its slack is longer than one frame's step, keep retracting;
			// otherwise nothing would be left, so the bullet is removed.
			if ( (actualLength + remainingLength) > distanceThisFrame )
			{
				// Retreat and accelerate V
				uvStartDistance += distanceThisFrame;

				if( remainingLength > 0f )
				{
					remainingLength -= distanceThisFrame;
					if ( remainingLength < 0f )
					{
						// The step went past the slack, so the overshoot shortens the visible
						// trail. For example, with 1 left and a step of 2, the trail shrinks by 1.
						actualLength += remainingLength;
						remainingLength = 0f;
					}
				}
				else
				{
					actualLength -= distanceThisFrame;
				}
				end = end.normalized * actualLength;
			}
			else
			{
				this.DestroyMe();
			}
		}
		UpdateLineRenderer();
	}

	public override void OnIntercepted()
	{
		Detonate();
	}	

	void UpdateLineRenderer()
	{
		if ( destroyed )
			return;

		flipBookFrameTimer += Time.deltaTime;
		// Advances the flipbook once per `flipBookRate`. Subtracting the rate instead of zeroing
		// keeps the leftover time, and the modulo wraps the frame index.
		if( flipBookFrameTimer > flipBookRate )
		{
			if ( !randomiseFrames )
			{
				flipBookFrame++;
			}
			else
			{
				flipBookFrame = UnityEngine.Random.Range( 0, flipBookFrameCount );
			}
			flipBookFrame %= flipBookFrameCount;
			flipBookFrameTimer -= flipBookRate;
		}

		Vector3[] lineRendererPoints = lineRenderer.Points;
		for (int i = 0; i < lineRendererPoints.Length; i++ )
		{
			// Spreads the points evenly from the bullet's position to the tail.
			lineRendererPoints[ i ] = Vector3.Lerp( transform.position, transform.position + end, inversePointCount * i );
		}

		lineRenderer.Points = lineRendererPoints;
		

		int index = 0;
		var uv = lineRenderer.UV;
		var distance = uvStartDistance;
		var frame = GetFlipBookFrame();
		if( uv != null )
		{
			// The UV array holds two entries per point, for the top and bottom edges. The
			// horizontal coordinate runs from `xMax` to `xMin` over one `length` of distance,
			// starting at `uvStartDistance`.
			for ( int i = 0; i < uv.Length; i += 2 )
			{
				float textureX = Mathf.Lerp( frame.xMax, frame.xMin, distance * inverseLength );
				uv[ i ].x = uv[ i + 1 ].x = textureX;
				
				uv[ i ].y = frame.yMax;
				uv[ i + 1 ].y = frame.yMin;
				if( index + 1 < lineRendererPoints.Length )
				{
					distance += Vector3.Distance( lineRendererPoints[ index ], lineRendererPoints[ index + 1 ] );
				}	
				index++;
			}
		}
		lineRenderer.UV = uv;
	}

	public override void OnDetonate()
	{
	}

	/// <summary>
	/// In the editor when not playing, draws a straight preview trail of full length along negative
	/// X.
	/// </summary>
	void OnDrawGizmos()
	{
		if( Application.isPlaying )
		{
			return;
		}
		if ( lineRenderer == null )
		{
			lineRenderer = GetComponent<RJLineRenderer>();
		}
		if ( lineRenderer == null )
			return;

		SetupLineRenderer();
		end = new Vector3( -length, 0, 0 );
		UpdateLineRenderer();
	}


	
}
