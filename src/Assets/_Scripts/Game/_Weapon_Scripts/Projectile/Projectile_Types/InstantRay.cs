/*
 * Straight beam drawn between the launch point, or the live muzzle, and the launch target, or the
 * live target. It detonates the warhead at detonateTime and removes itself after lifeTime. Each
 * update lays out evenly spaced points, maps the u coordinate along the length, and fades alpha
 * between two curves sampled at time alive. In the editor, gizmo drawing previews a 10-unit beam
 * along the object's right axis.
 */
using UnityEngine;

public class InstantRay : Projectile 
{
	public bool attachToMuzzel;
	public bool attachToTarget;
	public int pointCount = 10;
	public float width = 0.5f;
	public RJLineRenderer lineRenderer;
	public Rect uvSpace = new Rect(0f, 0f, 1f, 1f);
	public AnimationCurve startAlpha;
	public AnimationCurve endAlpha;
	public float lifeTime = 1;
	public float detonateTime = 0;
	private Vector3 target;
	private Vector3 startPosition;
	private float timeAlive;
	private bool detonated;
	/// <summary>
	/// Step in the 0..1 interpolation parameter between points. Example: 10 points give 1/9, so the
	/// last point lands on t = 1.
	/// </summary>
	private float inversePointCount = 1;
	
	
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
		SetupLineRenderer();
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
		// With updateSelf off, the mesh changes only when UpdateMesh is called from here.
		lineRenderer.updateSelf = false;
	}

	public override void OnProjectileLaunched(WeaponProjectileInfo projectileInfo)
	{
		startPosition = transform.position;
		this.projectileInfo = projectileInfo;
		target = projectileInfo.targetingInfo.GetCurrentTargetPosition();
		transform.forward = (target - transform.position).normalized;
		detonated = false;
		timeAlive = 0f;
	}

	public override void OnProjectileUpdate()
	{
		if(destroyed)
			return;
		
		timeAlive += Time.deltaTime;
		
		if(!detonated && timeAlive >= detonateTime)
		{
			Detonate();
		}
		// If lifeTime passes before detonateTime, the warhead still fires once before removal.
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
		// Holds the reciprocal of the beam length, so multiplying by it gives the fraction along
		// the beam.
		float totalDist = 1f / Vector3.Distance(start, end);
		// Each point owns two vertices, i for the top edge and i+1 for the bottom. The u
		// coordinate runs from xMax at the start to xMin at the end. Example: with 10 points, the
		// fifth pair sits at 4/9 of the way.
		for(int i = 0; i < uvs.Length; i += 2)
		{
			float v = Mathf.Lerp(uvSpace.xMax, uvSpace.xMin, dist * totalDist);
			uvs[i].x = uvs[i + 1].x = v;
			uvs[i].y = uvSpace.yMax;
			uvs[i + 1].y = uvSpace.yMin;
			if(index + 1 < points.Length)
			{
				dist += Vector3.Distance(points[index], points[index + 1]);
			}

			index++;
		}
		lineRenderer.UV = uvs;


		dist = 0;
		index = 0;
		
		// The curves are sampled at raw seconds alive, with no wrapping.
		var startAlphaValue = startAlpha.Evaluate(timeAlive);
		var endAlphaValue = endAlpha.Evaluate(timeAlive);
		var colours = lineRenderer.Colours;
		for(int i = 0; i < colours.Length; i += 2)
		{
			var val = Mathf.Lerp(startAlphaValue, endAlphaValue, dist * totalDist);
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

	private void Detonate()
	{
		detonated = true;
		
		if(projectileInfo.warhead != null)
		{
			// The warhead goes off at the end point, so a target-attached beam detonates where the
			// target is now.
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
		
		// The preview time loops back to zero once past lifeTime.
		timeAlive += Time.deltaTime;
		if(timeAlive > lifeTime)
		{
			timeAlive = 0;
		}
		
		startPosition = transform.position;
		target = transform.position + transform.right * 10f;
		
		UpdateLineRenderer();
	}
}
