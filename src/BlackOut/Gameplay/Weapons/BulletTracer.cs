/*
 * Draws a tracer as a line mesh that runs from the projectile's head back to a tail offset held in
 * `end`. Each frame it moves the head toward a fixed target point and detonates the warhead when
 * the head arrives. OnProjectileLaunched sets the target, speed and camera-scaled length.
 * OnProjectileUpdate moves the head and grows the tail during flight, then after detonation
 * shrinks, drifts, widens and fades the tail. Both finish through UpdateLineRenderer, which
 * rebuilds the points, the flipbook UVs and the mesh; the line renderer is set not to update
 * itself, so only that method changes the mesh.
 */
using UnityEngine;

public class BulletTracer : Projectile
{
	/// <summary>
	/// The launch info's speed replaces this value in OnProjectileLaunched, so the default only
	/// holds before the first launch.
	/// </summary>
	private float speed = 50f;

	public bool isSeeker;

	public bool worldSpaceV;

	public RJLineRenderer lineRenderer;

	public int pointCount = 10;

	public float length = 10f;

	public float width = 0.5f;

	public Rect uvSpace = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// World-axis offset from the head to the tail. It starts at zero and grows opposite to each
	/// move until its length reaches scaledLength.
	/// </summary>
	private Vector3 end = Vector3.zero;

	/// <summary>
	/// Holds 1 / (pointCount - 1). With pointCount 10 it is 1/9, so point i sits at i/9 of the way
	/// along end.
	/// </summary>
	private float inversePointCount = 1f;

	private float inverseLength = 1f;

	private float scaledLength = 1f;

	private float uvStartDistance;

	private Vector3 target;

	private Vector3 travelVector;

	[Header("Flipbook Animation")]
	public int flipBookFrameCount = 1;

	public bool randomiseFrames;

	public float flipBookRate = 0.1f;

	private int flipBookFrame;

	private float flipBookFrameTimer;

	private float inverseFrameCount = 1f;

	public float globalMovementBlendTime = 0.5f;

	public float globalMovementScalarStart;

	public float globalMovementScalarEnd;

	public float globalWidthGrowth = 1f;

	public float fadeDuration = 3f;

	public bool clampLengthAsTotalRange;

	private float lineWidth = 0.4f;

	private Renderer Renderer;

	private Color alpha;

	private MaterialPropertyBlock fade;

	private int colourId;

	private Vector3 lastPointsEndPosition = Vector3.zero;

	private bool checkFXCollisions;

	/// <summary>
	/// Part of the tail that had not grown yet when the head reached the target. The fading tail
	/// spends this before it starts to shorten.
	/// </summary>
	private float remainingLength;

	private bool detonated;

	private float detonateTime;

	private float lastUVStartDistance;

	private float lastUVLength;

	/// <summary>
	/// Picks the UV rectangle for the current flipbook row. With 4 frames, frame 2 and uvSpace
	/// 0..1, the rect starts at y 0.5 and is 0.25 tall. With worldSpaceV, u is tied to the tail's
	/// place along travelVector: on a 100-unit travel with the tail 60 units from the target, x
	/// shifts by 0.4.
	/// </summary>
	private Rect GetFlipBookFrame()
	{
		float frameX = uvSpace.xMin;
		float frameWidth = uvSpace.width;
		if (worldSpaceV)
		{
			frameX += 1f - Vector3.Distance(base.transform.position + end, target) / travelVector.magnitude;
			frameWidth *= end.magnitude / travelVector.magnitude;
		}
		return new Rect(frameX, uvSpace.yMin + uvSpace.height * inverseFrameCount * (float)flipBookFrame, frameWidth, uvSpace.height * inverseFrameCount);
	}

	private void Awake()
	{
		// alpha is fully transparent white, the colour the fade lerps toward. The property block
		// starts opaque so that fading changes only this renderer's _Color.
		alpha = Color.white;
		alpha.a = 0f;
		fade = new MaterialPropertyBlock();
		colourId = Shader.PropertyToID("_Color");
		fade.SetColor(colourId, Color.white);
		Renderer = GetComponent<Renderer>();
		Renderer.SetPropertyBlock(fade);
		inverseFrameCount = 1f / (float)flipBookFrameCount;
		inversePointCount = 1f / (float)(pointCount - 1);
		SetupLineRenderer();
	}

	public override float GetInterceptionTime()
	{
		return projectileInfo.targetingInfo.GetInterceptionTime(base.transform.position, base.transform.forward * speed, 3);
	}

	/// <summary>
	/// pointSpace ends up Self, so Points are local offsets from this transform. Points is
	/// reallocated only when its size differs from pointCount, and updateSelf is turned off so that
	/// UpdateLineRenderer drives the mesh.
	/// </summary>
	private void SetupLineRenderer()
	{
		inversePointCount = 1f / (float)(pointCount - 1);
		inverseLength = 1f / length;
		lineRenderer.pointSpace = Space.World;
		if (lineRenderer.Points == null || lineRenderer.Points.Length != pointCount)
		{
			lineRenderer.Points = new Vector3[pointCount];
		}
		lineRenderer.lineWidthStart = width;
		lineRenderer.lineWidthEnd = width;
		lineRenderer.updateSelf = false;
		lineRenderer.pointSpace = Space.Self;
		lineRenderer.normalType = RJLineRenderer.NormalType.StraightBillboard;
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		lineRenderer.enabled = true;
		speed = projectileInfo.speed;
		flipBookFrameTimer = 0f;
		// The straight-line velocity toward the target's current position feeds the lead
		// calculation. Seekers skip the lead and aim at where the target is now.
		Vector3 normalized = (projectileInfo.targetingInfo.GetCurrentTargetPosition() - base.transform.position).normalized;
		normalized = normalized * speed;
		if (!isSeeker)
		{
			target = projectileInfo.targetingInfo.GetTargetingPosition(base.transform.position, normalized);
		}
		else
		{
			target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		}
		// Target speed is added after the target point is chosen, so it changes how fast the
		// tracer flies but not where it aims.
		if (projectileInfo.targetingInfo.AddInterceptVelocity())
		{
			speed += projectileInfo.targetingInfo.GetCurrentTargetVelocity().magnitude;
		}
		Vector3 position = base.transform.position;
		travelVector = target - position;
		normalized = travelVector.normalized;
		base.transform.forward = normalized;
		end = Vector3.zero;
		uvStartDistance = 0f;
		// Lerp clamps its factor, so scaledLength stays between 0.3 and 1 times length. The factor
		// is an eased absolute dot product of the travel direction with the camera's forward.
		scaledLength = length * Mathf.Lerp(0.3f, 1f, Easing.Quartic.In(Mathf.Abs(Vector3.Dot(travelVector.normalized, HeroCamera.Instance.cameraNode.transform.forward))));
		inverseLength = 1f / scaledLength;
		remainingLength = scaledLength;
		detonated = false;
		lineWidth = width;
		fade.SetColor(colourId, Color.white);
		Renderer.SetPropertyBlock(fade);
		UpdateLineRenderer();
		// Whether FX collisions are checked is decided once from the launch ray and reused every
		// frame.
		checkFXCollisions = Projectile.PreCheckFXCollision(position, normalized);
	}

	public override void OnProjectileUpdate()
	{
		if (destroyed)
		{
			return;
		}
		if (!detonated)
		{
			lineWidth = width;
			Vector3 currentTargetPosition = projectileInfo.targetingInfo.GetCurrentTargetPosition();
			Vector3 direction = currentTargetPosition - base.transform.position;
			float step = speed * Time.deltaTime;
			// Only a tracked target re-aims the tracer mid-flight; otherwise it keeps its launch
			// heading.
			if (projectileInfo.targetingInfo.targetedShootable != null && (projectileInfo.isSeeker || projectileInfo.targetingInfo.targetedShootable.forceTrackPosition))
			{
				base.transform.forward = direction.normalized;
			}
			bool reachedTarget = false;
			// The distance left is measured along forward, and a step that covers it is clamped so
			// the head lands on the target. For example, speed 50 and deltaTime 0.02 give a step
			// of 1, cut to 0.6 if the target is 0.6 ahead.
			float distanceToTarget = Vector3.Dot(direction, base.transform.forward);
			if (step >= distanceToTarget)
			{
				reachedTarget = true;
				step = distanceToTarget;
			}
			Vector3 move = base.transform.forward * step;
			if (checkFXCollisions)
			{
				Projectile.CheckFXCollision(projectileInfo, base.transform.position, move);
			}
			base.transform.position += move;
			// The tail grows backwards by each move until it is scaledLength long, then stays
			// capped there.
			if (end.magnitude < scaledLength)
			{
				end -= move;
				if (end.magnitude > scaledLength)
				{
					end = end.normalized * scaledLength;
				}
			}
			if (reachedTarget)
			{
				detonateTime = Time.time;
				// For example, scaledLength 10 with a 4-unit tail leaves 6 to spend while fading.
				remainingLength = scaledLength - end.magnitude;
				Detonate();
			}
		}
		else
		{
			// InverseLerp is called with its ends reversed, so both blends rise from 0 at
			// detonation to 1 after globalMovementBlendTime and fadeDuration respectively.
			float movementBlend = 1f - Mathf.InverseLerp(detonateTime + globalMovementBlendTime, detonateTime, Time.time);
			float fadeProgress = 1f - Mathf.InverseLerp(detonateTime + fadeDuration, detonateTime, Time.time);
			float magnitude = end.magnitude;
			// Tail catch-up starts at full speed and falls to 10 percent once the movement blend
			// completes. With speed 50 and deltaTime 0.02 that is a step of 1 falling to 0.1.
			float tailStep = speed * Time.deltaTime * (0.1f + 0.9f * (1f - movementBlend));
			Vector3 startDrift = GlobalSettings.GlobalMovement * GlobalSettings.AirResistance * Mathf.Lerp(0f, globalMovementScalarStart, movementBlend);
			// end is relative to the head, so subtracting the head's drift makes the tail drift by
			// globalMovementScalarEnd in world terms while the head drifts by
			// globalMovementScalarStart.
			Vector3 endDrift = GlobalSettings.GlobalMovement * GlobalSettings.AirResistance * Mathf.Lerp(0f, globalMovementScalarEnd, movementBlend) - startDrift;
			base.transform.position += startDrift * Time.deltaTime;
			end += endDrift * Time.deltaTime;
			lineWidth += Mathf.Lerp(0f, globalWidthGrowth, movementBlend) * Time.deltaTime;
			// The unspent tail is used up first, which keeps the visible length fixed while the
			// UVs scroll. Any overshoot comes off the visible length: 0.5 left against a step of 1
			// takes 0.5 off. After that the tail shortens by each step unless
			// clampLengthAsTotalRange holds it.
			if (magnitude + remainingLength > tailStep)
			{
				uvStartDistance += tailStep;
				if (remainingLength > 0f)
				{
					remainingLength -= tailStep;
					if (remainingLength < 0f)
					{
						magnitude += remainingLength;
						remainingLength = 0f;
					}
				}
				else if (!clampLengthAsTotalRange)
				{
					magnitude -= tailStep;
				}
				// Applies the length worked out above to the drifted direction.
				end = end.normalized * magnitude;
				fade.SetColor(colourId, Color.Lerp(Color.white, alpha, fadeProgress));
				Renderer.SetPropertyBlock(fade);
				// Destroys once the fade is nearly complete, or in the else branch as soon as the
				// whole tail is shorter than one step.
				if (fadeProgress >= 0.99f)
				{
					DestroyMe();
				}
			}
			else
			{
				DestroyMe();
			}
		}
		UpdateLineRenderer();
	}

	private void UpdateLineRenderer()
	{
		if (destroyed)
		{
			return;
		}
		// Frames advance only when there are at least two. Subtracting flipBookRate keeps leftover
		// time, and the modulo wraps sequential frames back to 0.
		if (flipBookFrameCount >= 2)
		{
			flipBookFrameTimer += Time.deltaTime;
			if (flipBookFrameTimer > flipBookRate)
			{
				if (!randomiseFrames)
				{
					flipBookFrame++;
				}
				else
				{
					flipBookFrame = Random.Range(0, flipBookFrameCount);
				}
				flipBookFrame %= flipBookFrameCount;
				flipBookFrameTimer -= flipBookRate;
			}
		}
		Vector3[] array = null;
		// Points are rebuilt only when the tail has moved more than 0.1 units since the last
		// rebuild. end is turned into local axes because the points are in Self space; point 0
		// sits at the head and the last point at the tail.
		if ((end - lastPointsEndPosition).sqrMagnitude > 0.01f)
		{
			Vector3 vector = base.transform.InverseTransformDirection(end);
			array = lineRenderer.Points;
			for (int i = 0; i < array.Length; i++)
			{
				array[i].x = vector.x * (inversePointCount * (float)i);
				array[i].y = vector.y * (inversePointCount * (float)i);
				array[i].z = vector.z * (inversePointCount * (float)i);
			}
			lineRenderer.Points = array;
		}
		lineRenderer.lineWidthStart = width;
		// The head keeps width while the tail uses lineWidth, which grows after detonation.
		lineRenderer.lineWidthEnd = lineWidth;
		float sqrMagnitude = end.sqrMagnitude;
		// UVs are rebuilt when the scroll offset, or the squared tail length, changes by more than
		// 0.01.
		if (Mathf.Abs(uvStartDistance - lastUVStartDistance) > 0.01f || Mathf.Abs(sqrMagnitude - lastUVLength) > 0.01f)
		{
			if (array == null)
			{
				array = lineRenderer.Points;
			}
			float segmentLength = end.magnitude * inversePointCount;
			float uvDistance = uvStartDistance;
			int pointIndex = 0;
			Vector2[] uV = lineRenderer.UV;
			Rect flipBookFrame = GetFlipBookFrame();
			if (uV != null)
			{
				// Each point owns a pair of UV entries that share one u value; one entry gets yMax
				// and the other yMin. u slides from xMax toward xMin as uvDistance covers the
				// scaled length, and Lerp clamps it beyond that. uvDistance advances one segment
				// per point while further points remain.
				for (int j = 0; j < uV.Length; j += 2)
				{
					float value = Mathf.Lerp(flipBookFrame.xMax, flipBookFrame.xMin, uvDistance * inverseLength);
					ref Vector2 reference = ref uV[j];
					ref Vector2 reference2 = ref uV[j + 1];
					reference2.x = (reference.x = value);
					uV[j].y = flipBookFrame.yMax;
					uV[j + 1].y = flipBookFrame.yMin;
					if (pointIndex + 1 < array.Length)
					{
						uvDistance += segmentLength;
					}
					pointIndex++;
				}
			}
			lineRenderer.UV = uV;
		}
		lastUVStartDistance = uvStartDistance;
		lastUVLength = sqrMagnitude;
		lastPointsEndPosition = end;
		lineRenderer.UpdateMesh();
	}

	private void Detonate()
	{
		detonated = true;
		if (projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, base.transform.position, base.transform.rotation);
		}
	}

	/// <summary>
	/// In the editor, previews a full-length line toward world -X.
	/// </summary>
	private void OnDrawGizmos()
	{
		if (!Application.isPlaying)
		{
			if (lineRenderer == null)
			{
				lineRenderer = GetComponent<RJLineRenderer>();
			}
			if (!(lineRenderer == null))
			{
				SetupLineRenderer();
				end = new Vector3(0f - length, 0f, 0f);
				UpdateLineRenderer();
			}
		}
	}

	public override void OnPooled()
	{
		// Hides the line while pooled; OnProjectileLaunched turns it back on.
		lineRenderer.enabled = false;
	}
}
