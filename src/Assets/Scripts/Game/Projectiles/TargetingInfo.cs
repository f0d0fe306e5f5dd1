/*
 * Value type that records what a shot aims at: a point, and optionally a Shootable whose transform
 * the point follows through a stored offset. Target velocity is either read live or frozen at
 * creation. Position helpers use it to lead a moving target by a given intercept time, and
 * GetInterceptionTime estimates that time from a shooter's position and velocity.
 */
using UnityEngine;

public struct TargetingInfo
{
	public Shootable targetedShootable;

	public Vector3 targetPoint;

	public Vector3 targetPointOffset;

	public Vector3 initialVelocity;

	public float initialTargetingTime;

	public int targetingIndex;

	public bool heroForcePredictPosition;

	public bool staticVelocity;

	public bool AddInterceptVelocity()
	{
		// False whenever there is no targeted shootable.
		return targetedShootable != null && targetedShootable.forceAddInterceptVelocity;
	}

	public bool PredictPosition()
	{
		return targetedShootable != null && targetedShootable.forcePredictPosition;
	}

	/// <summary>
	/// Copies all eight fields. MoveTargetingPoint uses it to return a changed copy.
	/// </summary>
	public TargetingInfo(TargetingInfo other)
	{
		targetedShootable = other.targetedShootable;
		targetPoint = other.targetPoint;
		targetPointOffset = other.targetPointOffset;
		initialVelocity = other.initialVelocity;
		initialTargetingTime = other.initialTargetingTime;
		targetingIndex = other.targetingIndex;
		heroForcePredictPosition = other.heroForcePredictPosition;
		staticVelocity = other.staticVelocity;
	}

	public TargetingInfo(Vector3 targetPoint, Shootable target, bool targetPrediction)
	{
		initialTargetingTime = Time.time;
		targetedShootable = target;
		this.targetPoint = targetPoint;
		targetPointOffset = Vector3.zero;
		initialVelocity = Vector3.zero;
		targetingIndex = -1;
		heroForcePredictPosition = targetPrediction;
		staticVelocity = true;
		// With no target, or a target that is not moving, velocity stays static and the frozen
		// initialVelocity is used.
		if (target != null)
		{
			targetingIndex = target.TargetingIndex;
			staticVelocity = !target.IsMovingTarget();
		}
		if (targetedShootable != null)
		{
			// Offset from the target's transform, so GetCurrentTargetPosition follows the target
			// as it moves.
			targetPointOffset = targetPoint - targetedShootable.TargetingTransform.position;
			initialVelocity = targetedShootable.Velocity;
		}
	}

	public TargetingInfo MoveTargetingPoint(Vector3 newPoint)
	{
		TargetingInfo result = new TargetingInfo(this);
		// Adds the move to the offset so the new point tracks the target the same way. Example:
		// offset (1,0,0), point (5,0,0), new point (5,2,0) gives offset (1,2,0).
		result.targetPointOffset = targetPointOffset + newPoint - targetPoint;
		result.targetPoint = newPoint;
		return result;
	}

	public Vector3 GetInitialTargetPosition()
	{
		return targetPoint;
	}

	public Vector3 GetCurrentTargetPosition()
	{
		if (targetedShootable != null)
		{
			return targetedShootable.TargetingTransform.position + targetPointOffset;
		}
		return targetPoint;
	}

	public Vector3 GetCurrentTargetVelocity()
	{
		if (!staticVelocity && targetedShootable != null)
		{
			return targetedShootable.Velocity;
		}
		return initialVelocity;
	}

	public Vector3 GetTargetingPosition(Vector3 position, Vector3 velocity)
	{
		return GetTargetingPosition(velocity, GetInterceptionTime(position, velocity));
	}

	public Vector3 GetTargetingPosition(float timeToIntercept = 0f)
	{
		return GetTargetingPosition(Vector3.zero, timeToIntercept);
	}

	public Vector3 GetTargetingPosition(Vector3 targeterVelocity, float timeToIntercept = 0f)
	{
		// A negative time is treated as zero, so it never extrapolates backwards.
		if (timeToIntercept < 0f)
		{
			timeToIntercept = 0f;
		}
		Vector3 currentTargetPosition = GetCurrentTargetPosition();
		if (targetedShootable != null)
		{
			// The target's own flag predicts with full velocity. The hero flag applies only when
			// that flag is off and uses half the velocity.
			if (targetedShootable.forcePredictPosition)
			{
				Vector3 currentTargetVelocity = GetCurrentTargetVelocity();
				return currentTargetPosition + currentTargetVelocity * timeToIntercept;
			}
			if (heroForcePredictPosition)
			{
				Vector3 currentTargetVelocity2 = GetCurrentTargetVelocity();
				currentTargetVelocity2 *= 0.5f;
				return currentTargetPosition + currentTargetVelocity2 * timeToIntercept;
			}
		}
		return currentTargetPosition;
	}

	public Vector3 GetRelativeVelocity(Vector3 velocity)
	{
		Vector3 currentTargetVelocity = GetCurrentTargetVelocity();
		return velocity - currentTargetVelocity;
	}

	public float GetRelativeSpeed(Vector3 position, Vector3 velocity)
	{
		Vector3 toTarget = GetCurrentTargetPosition() - position;
		Vector3 relativeVelocity = GetRelativeVelocity(velocity);
		// Positive when the shooter is closing on the target, negative when the gap is opening.
		return Vector3.Dot(toTarget.normalized, relativeVelocity);
	}

	public float GetInterceptionTime(Vector3 position, Vector3 velocity, int iterations = 3)
	{
		Vector3 currentTargetPosition = GetCurrentTargetPosition();
		Vector3 currentTargetVelocity = GetCurrentTargetVelocity();
		Vector3 toTarget = currentTargetPosition - position;
		Vector3 relativeVelocity = velocity - currentTargetVelocity;
		// Closing speed is computed once, along the starting line of sight. Example: target ahead
		// on x, shooter velocity (5,0,0), target velocity (1,0,0) give 4.
		float closingSpeed = Vector3.Dot(toTarget.normalized, relativeVelocity);
		float distance = Vector3.Distance(position, currentTargetPosition);
		// Runs iterations - 1 passes, two by default. Each pass re-measures the gap between where
		// shooter and target would be after the current time estimate.
		for (int i = 0; i < iterations - 1; i++)
		{
			float interceptTime = distance / closingSpeed;
			distance = Vector3.Distance(position + velocity * interceptTime, currentTargetPosition + currentTargetVelocity * interceptTime);
		}
		// A target that is not being closed on yields zero, so callers aim at the current
		// position.
		if (closingSpeed <= 0f)
		{
			return 0f;
		}
		return distance / closingSpeed;
	}
}
