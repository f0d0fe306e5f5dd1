/*
 * Lightning beam that works like a straight ray but adds a flip-book texture, grey-level fading
 * and an optional real-time clock. Alpha curves can also be wrapped to their own length.
 * StartLightningEffect resets the state and draws at once, so it can restart the same instance
 * without a launch. Time advances inside UpdateLineRenderer, and detonation also runs an FX
 * collision check along the beam before firing the warhead at the end point.
 */
using UnityEngine;

public class LightningBolt : Projectile
{

	public bool attachToMuzzel;
	public bool attachToTarget;
	public bool randomiseFrames;

	public int pointCount = 10;
	public float width = 0.5f;
	public RJLineRenderer lineRenderer;
	public int flipBookFrameCount = 1;
	public float flipBookRate = 0.1f;
	public AnimationCurve startAlpha;
	public AnimationCurve endAlpha;
	public AlphaCurveSampleType alphaCurveSampleType;
	public float lifeTime = 1;
	public float detonateTime = 0;

	public bool realtime;
	
	private Vector3 target;
	private Vector3 startPosition;
	private float timeAlive;
	private float flipBookFrameTimer;
	private int flipBookFrame;

	private float startAlphaCurveDuration;
	private float endAlphaCurveDuration;

	private float inversePointCount = 1;
	/// <summary>
	/// Height in v of one flip-book frame.
	/// </summary>
	private float inverseFrameCount = 1;

	public enum AlphaCurveSampleType
	{
		Simple,
		Repeat
	}

	private bool detonated;

	private Vector3 GetStartPosition()
	{
		if(attachToMuzzel && projectileInfo.muzzel != null)
			return projectileInfo.muzzel.position;
		return startPosition;
	}
	
	private Vector3 GetEndPosition()
	{
		if(attachToTarget)
			return projectileInfo.targetingInfo.GetCurrentTargetPosition();
		return target;
	}


	private void Awake()
	{
		// Curve lengths are cached for the Repeat modulo in UpdateLineRenderer.
		startAlphaCurveDuration = startAlpha.Duration();
		endAlphaCurveDuration = endAlpha.Duration();
		inverseFrameCount = 1 / (float) flipBookFrameCount;
	}


	private void SetupLineRenderer()
	{
		inversePointCount = 1f / (pointCount - 1);
		lineRenderer.pointSpace = Space.World;
		if(lineRenderer.Points == null || lineRenderer.Points.Length != pointCount)
		{
			lineRenderer.Points = new Vector3[pointCount];
		}
		
		lineRenderer.lineWidthStart = width;
		lineRenderer.lineWidthEnd = width;
		lineRenderer.UpdateMesh();
		lineRenderer.updateSelf = false;
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		this.projectileInfo = projectileInfo;
		StartLightningEffect(projectileInfo.targetingInfo.GetCurrentTargetPosition());
	}


	public void StartLightningEffect(Vector3 targetPosition)
	{
		// Re-enabling and clearing destroyed lets a finished bolt be reused.
		enabled = true;
		destroyed = false;
		flipBookFrameTimer = 0;
		startPosition = transform.position;
		target = targetPosition;
		transform.forward = (target - transform.position).normalized;
		detonated = false;
		timeAlive = 0f;
		SetupLineRenderer();
		// This first draw already advances timeAlive by one delta.
		UpdateLineRenderer();
		
	}

	public override void OnProjectileUpdate()
	{
		if(destroyed)
			return;
		
		// timeAlive is advanced in UpdateLineRenderer, so these checks see the value from the
		// previous draw.
		if(!detonated && timeAlive >= detonateTime)
		{
			Detonate();
		}
		
		
		if(timeAlive > lifeTime)
		{
			if(!detonated)
			{
				Detonate();
			}
			DestroyMe();
		}
		
		
		UpdateLineRenderer();
	}


	private void UpdateLineRenderer()
	{
		if(destroyed)
			return;
		
		// Picks the clock that drives both timeAlive and the flip-book timer.
		float deltaTime = realtime ? TimeController.deltaRealtime : Time.deltaTime;

		timeAlive += deltaTime;
		flipBookFrameTimer += deltaTime;
		// Advances at most one frame per update and keeps the leftover time. Example: rate 0.1
		// with 4 frames steps 0, 1, 2, 3, 0. Random mode may pick the same frame again.
		if(flipBookFrameTimer > flipBookRate)
		{
			if(!randomiseFrames)
			{
				flipBookFrame++;
			}
			else
			{
				flipBookFrame = UnityEngine.Random.Range(0, flipBookFrameCount);
			}

			flipBookFrame %= flipBookFrameCount;
			flipBookFrameTimer -= flipBookRate;
		}

		var points = lineRenderer.Points;
		var start = GetStartPosition();
		var end = GetEndPosition();

		for(int i = 0; i < points.Length; i++)
		{
			points[i] = Vector3.Lerp(start, end, inversePointCount * i);
		}

		lineRenderer.Points = points;

		int index = 0;
		var uvs = lineRenderer.UV;
		float dist = 0;
		float totalDist = 1f / Vector3.Distance(start, end);
		Rect frameRect = GetFlipBookFrame();
		for(int i = 0; i < uvs.Length; i += 2)
		{
			// Unlike InstantRay, u runs from xMin at the start to xMax at the end.
			float v = Mathf.Lerp(frameRect.xMin, frameRect.xMax, dist * totalDist);
			uvs[i].x = uvs[i + 1].x = v;
			uvs[i].y = frameRect.yMax;
			uvs[i + 1].y = frameRect.yMin;
			if(index + 1 < points.Length)
			{
				dist += Vector3.Distance(points[index], points[index + 1]);
			}

			index++;
		}
		lineRenderer.UV = uvs;


		dist = 0;
		index = 0;
		float alphaTimeOffset1 = timeAlive;
		float alphaTimeOffset2 = timeAlive;
		// Repeat wraps the sample time to each curve's length. Example: length 0.3 at 0.75 s
		// samples 0.15.
		if(alphaCurveSampleType == AlphaCurveSampleType.Repeat)
		{
			alphaTimeOffset1 = alphaTimeOffset1 % startAlphaCurveDuration;
			alphaTimeOffset2 = alphaTimeOffset2 % endAlphaCurveDuration;
		}
		var startAlphaValue = startAlpha.Evaluate(alphaTimeOffset1);
		var endAlphaValue = endAlpha.Evaluate(alphaTimeOffset2);
		var colours = lineRenderer.Colours;
		for(int i = 0; i < colours.Length; i += 2)
		{
			var val = Mathf.Lerp(startAlphaValue, endAlphaValue, dist * totalDist);
			// The fade value is written to RGB as well as alpha, so the colour darkens as it
			// fades.
			colours[i + 1].r = colours[i].r = val;
			colours[i + 1].g = colours[i].g = val;
			colours[i + 1].b = colours[i].b = val;
			colours[i + 1].a = colours[i].a = val;
			if(index + 1 < points.Length)
			{
				dist += Vector3.Distance(points[index], points[index + 1]);
			}

			index++;
		}
		lineRenderer.Colours = colours;
		
		lineRenderer.UpdateMesh();
		
	}

	private Rect GetFlipBookFrame()
	{
		// Frames are stacked vertically across the full width. Example: frame 2 of 4 starts at v
		// 0.5 with height 0.25.
		return new Rect(0, inverseFrameCount * flipBookFrame, 1, inverseFrameCount);
	}

	private void Detonate()
	{
		detonated = true;
		
		// The direction passed is the full start-to-end vector, not normalized.
		Projectile.CheckFXCollision(projectileInfo, GetStartPosition(), GetEndPosition() - GetStartPosition());
		
		
		if(projectileInfo.warhead != null)
		{
			projectileInfo.warhead.Detonate(projectileInfo, GetEndPosition(), transform.rotation);
		}
	}

	private void OnDrawGizmos()
	{
		if(Application.isPlaying)
			return;

		if(lineRenderer == null)
		{
			lineRenderer = GetComponent<RJLineRenderer>();
		}
		if(lineRenderer == null)
			return;
		
		SetupLineRenderer();
		
		// The preview loops once past lifeTime, and UpdateLineRenderer advances the time.
		if(timeAlive > lifeTime)
		{
			timeAlive = 0;
		}
		
		startPosition = transform.position;
		target = transform.position + transform.right * 10f;
		
		UpdateLineRenderer();
	}
}
