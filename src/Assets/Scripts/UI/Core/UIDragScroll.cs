using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

public class UIDragScroll : MonoBehaviour
{
	public Transform contents = null;
	public bool inerita = true;
	public float friction = 0.1f;
	public float scrollThreshold = 0f;
	public Vector3 scrollAxis = Vector3.up;
	public Vector3 upperScrollLimit = new Vector3(0f, 0f, 0f);
	public Vector3 lowerScrollLimit = new Vector3(0f, 0f, 0f);
	public Bounds visiableArea;
	public string viewPortCamTag = "UICamera";
	public bool viewPortRelavtiveLimits = false;
	public Camera viewPortCam;
	public bool lockToLimits = true;
	public bool dynamicExtents = true;
	public float inputScrollAxisSensitivity = 1f;
	public string inputScrollAxis = "Mouse ScrollWheel";

	public Vector3 useUpperScrollLimit = new Vector3(0f, 0f, 0f);
	public Vector3 useLowerScrollLimit = new Vector3(0f, 0f, 0f);

	private Vector3 downPosition = Vector3.zero;
	private Vector3 downWorldPosition = Vector3.zero;
	private Vector3 velocity = Vector3.zero;
	private Vector3 lastVelocity = Vector3.zero;
	private Vector3 localTravel = Vector3.zero;
	private Camera scrollCam;
	private Vector3 startingLocalPosition;
	private UIElementInputData lastInput = new UIElementInputData();

	private bool scrolling = false;
	private bool resetPosition = false;
	private bool initialised = false;
	private Rigidbody rigidbodyNode;
	private bool scrollAxisActive = false;
	private float inputScrollAxisValue = 0f;

	private Vector3 blendOffset = Vector3.zero;
	private Vector3 blendOffsetVelocity = Vector3.zero;
	private List<Vector3> landingPoints = new List<Vector3>();

	public System.Action<Vector3> onBlendToPosition = null;

	public Vector3 GetFinalRestPosition()
	{
		return contents.localPosition + blendOffset;
	}

	public Vector3 GetCurrentScrollPosition()
	{
		return contents.localPosition;
	}

	private void Start()
	{
		if(!initialised)
		{
			if (contents == null)
			{
				contents = transform;
			}
			rigidbodyNode = contents.GetComponent<Rigidbody>();
			startingLocalPosition = contents.localPosition;
			GenerateScrollLimit();
			initialised = true;
		}
	}

	public void SetScrollLimit(Bounds bounds)
	{
		useLowerScrollLimit = lowerScrollLimit;
		useUpperScrollLimit = upperScrollLimit;

		Vector3 currentPosition = contents.localPosition;
		contents.localPosition = startingLocalPosition;

		useLowerScrollLimit = -bounds.max;
		useUpperScrollLimit = -bounds.min;
		
		useLowerScrollLimit += visiableArea.max;
		useUpperScrollLimit += visiableArea.min;

		contents.localPosition = currentPosition;
	}

	public void GenerateScrollLimit()
	{
		if (viewPortCam == null && viewPortCamTag != "")
		{
			GameObject viewPortObject = CachedUniqueTagObjectMap.GetObject(viewPortCamTag);
			
			if(viewPortObject != null)
			{
				viewPortCam = viewPortObject.GetComponent<Camera>();
			}
		}

		useLowerScrollLimit = lowerScrollLimit;
		useUpperScrollLimit = upperScrollLimit;

		Vector3 currentPosition = contents.localPosition;
		contents.localPosition = startingLocalPosition;

		if (dynamicExtents)
		{
			Bounds bounds = gameObject.CalculateBounds(Space.Self);
			useLowerScrollLimit = -bounds.max;
			useUpperScrollLimit = -bounds.min;
		}

		useLowerScrollLimit += visiableArea.max;
		useUpperScrollLimit += visiableArea.min;
		
		contents.localPosition = currentPosition;
	}
	
	private void Update()
	{
		float deltaTime = Time.deltaTime;
		deltaTime = TimeController.deltaRealtime;

		UpdatePosition(deltaTime);
		
		if (Input.mousePresent)
		{
			Vector3 mousePosition = Input.mousePosition;

			if(mousePosition.x >= 0f && mousePosition.y >= 0f && mousePosition.x <= Screen.width && mousePosition.y <= Screen.height)
			{
				inputScrollAxisValue += Input.GetAxis(inputScrollAxis);
			}
		}

		const float inputDampSpeed = 10f;
		float lerpDelta = Mathf.Min(1f, deltaTime * inputDampSpeed);
		inputScrollAxisValue -= inputScrollAxisValue * lerpDelta;

		if(Mathf.Abs(inputScrollAxisValue) > 0f && Mathf.Abs(Input.GetAxisRaw(inputScrollAxis)) > 0f)
		{
			localTravel = scrollAxis * -inputScrollAxisValue * inputScrollAxisSensitivity ;
			float speed = 0f;
			if(deltaTime > 0f)
			{
				speed = 1f / deltaTime;
			}
			lastVelocity = velocity = localTravel * speed;
			scrollAxisActive = true;
			scrolling = true;
		}
		
		else
		{
			if (scrollAxisActive)
			{
				velocity = lastVelocity;
				scrolling = false;
				scrollAxisActive = false;
				InputLost(null);
			}
		}
	}

	public void SetScrollerPosition(Vector3 localPosition, bool forceWithinLimits = false)
	{
		Start();

		if (lockToLimits || forceWithinLimits)
		{
			if(scrollAxis.x > 0f)
			{
				localPosition.x = Mathf.Clamp(localPosition.x, useLowerScrollLimit.x, useUpperScrollLimit.x);
			}

			if(scrollAxis.y > 0f)
			{
				localPosition.y = Mathf.Clamp(localPosition.y, useLowerScrollLimit.y, useUpperScrollLimit.y);
			}

			if(scrollAxis.z > 0f)
			{
				localPosition.z = Mathf.Clamp(localPosition.z, useLowerScrollLimit.z, useUpperScrollLimit.z);
			}
		}

		Vector3 localTravel = localPosition - contents.localPosition;
		Vector3 worldTravel = contents.parent != null ? contents.parent.TransformVector(localTravel) : localTravel;
		Vector3 worldPosition = contents.position + worldTravel;

		if(rigidbodyNode != null)
		{
			rigidbodyNode.MovePosition(worldPosition);
		}
		else
		{
			contents.position = worldPosition;
		}
	}

	public void BlendToPosition(Vector3 localPosition)
	{
		localPosition = GetNearestLandingPoint(localPosition);

		blendOffset = localPosition - contents.localPosition;
		blendOffsetVelocity += lastVelocity;

		lastVelocity = Vector3.zero;

		if(onBlendToPosition != null)
		{
			onBlendToPosition(localPosition);
		}
	}

	public void BlendToPosition(Vector3 localPosition, Vector3 useVelocity)
	{
		if(useVelocity.magnitude > 0.01f)
		{
			useVelocity = useVelocity.normalized;
		}

		localPosition = GetNearestLandingPoint(localPosition, useVelocity);

		blendOffset = localPosition - contents.localPosition;
		blendOffsetVelocity += useVelocity;

		lastVelocity = Vector3.zero;

		if(onBlendToPosition != null)
		{
			onBlendToPosition(localPosition);
		}
	}

	private void UpdatePosition(float deltaTime)
	{
		if(resetPosition)
		{
			resetPosition = false;
			scrolling = false;
			velocity = Vector3.zero;
			lastVelocity = Vector3.zero;
			localTravel = Vector3.zero;
			blendOffset = Vector3.zero;
			blendOffsetVelocity = Vector3.zero;
			SetScrollerPosition(startingLocalPosition);
			return;
		}

		Vector3 travel = Vector3.zero;

		if (scrolling && ((lastInput != null && lastInput.valid) || scrollAxisActive))
		{
			travel = localTravel;
			localTravel = velocity = Vector3.zero;
		}
		else 
		{
			if (inerita)
			{
				travel = velocity * deltaTime;
				Vector3 oldvelocity = velocity;
				velocity -= velocity * friction;
				float dot = Vector3.Dot(velocity, oldvelocity);
				if(dot <= 0f)
				{
					velocity = Vector3.zero;
				}
			}
			else
			{
				velocity = Vector3.zero;
			}
		}

		Vector3 lastOffset = blendOffset;

		blendOffset = Vector3.SmoothDamp(blendOffset, Vector3.zero, ref blendOffsetVelocity, 0.1f, float.MaxValue, TimeController.deltaRealtime);
		lastOffset -= blendOffset;

		SetScrollerPosition(contents.localPosition + travel + lastOffset);
	}

	private void OnInputCanceled(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		lastInput.Initialise(inputData);
		lastInput.valid = false;

		InputLost(inputData);
	}

	private void InputLost(UIElementInputData inputData)
	{
		Vector3 predictedPosition = contents.localPosition + (lastVelocity * (1f - friction)) * 0.2f;
		Vector3 direction = lastVelocity;

		if(inputData != null && lastVelocity.magnitude < 0.01f)
		{
			direction = inputData.worldPoint - downWorldPosition;
		}

		if(direction.magnitude > 5f)
		{
			BlendToPosition(predictedPosition, direction);
		}
		else
		{
			BlendToPosition(predictedPosition);
		}

		velocity = Vector3.zero;
		scrolling = false;
		lastInput.valid = false;
	}

	private void OnInputUp(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		lastInput.Initialise(inputData);
		lastInput.valid = false;

		InputLost(inputData);
	}

	public void SetLandingPoints(List<Vector3> newLandingPoints)
	{
		landingPoints = newLandingPoints;
	}

	public Vector3 GetNearestLandingPoint(Vector3 point)
	{
		Vector3 closest = point;
		float shortestDistance = float.MaxValue;

		for (int i = 0; i < landingPoints.Count; i++)
		{
			float distance = Vector3.Distance(landingPoints[i], point);
			if(distance < shortestDistance)
			{
				closest = landingPoints[i];
				shortestDistance = distance;
			}
		}

		if (scrollAxis.x > 0f)
		{
			closest.x = Mathf.Clamp(closest.x, useLowerScrollLimit.x, useUpperScrollLimit.x);
		}

		if (scrollAxis.y > 0f)
		{
			closest.y = Mathf.Clamp(closest.y, useLowerScrollLimit.y, useUpperScrollLimit.y);
		}

		if (scrollAxis.z > 0f)
		{
			closest.z = Mathf.Clamp(closest.z, useLowerScrollLimit.z, useUpperScrollLimit.z);
		}

		return closest;
	}

	public Vector3 GetNearestLandingPoint(Vector3 point, Vector3 direction)
	{
		Vector3 closest = GetNearestLandingPoint(point);
		float shortestDistance = float.MaxValue;

		for (int i = 0; i < landingPoints.Count; i++)
		{
			Vector3 localPosition = landingPoints[i] - contents.localPosition;
			float dot = Vector3.Dot(direction, localPosition.normalized);

			if (dot > 0f)
			{
				float distance = Vector3.Distance(landingPoints[i], point);

				if (distance < shortestDistance)
				{
					closest = landingPoints[i];
					shortestDistance = distance;
				}
			}
			
		}

		if (scrollAxis.x > 0f)
		{
			closest.x = Mathf.Clamp(closest.x, useLowerScrollLimit.x, useUpperScrollLimit.x);
		}

		if (scrollAxis.y > 0f)
		{
			closest.y = Mathf.Clamp(closest.y, useLowerScrollLimit.y, useUpperScrollLimit.y);
		}

		if (scrollAxis.z > 0f)
		{
			closest.z = Mathf.Clamp(closest.z, useLowerScrollLimit.z, useUpperScrollLimit.z);
		}

		return closest;
	}

	private void OnInputDown(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		downPosition = inputData.position;
		downWorldPosition = inputData.worldPoint;
		localTravel = lastVelocity = velocity = Vector3.zero;
		lastInput.Initialise(inputData);
		scrollCam = inputData.cam;
	}

	private void OnInputStationary(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		lastInput.Initialise(inputData);
		localTravel = lastVelocity = velocity = Vector3.zero;
	}

	private void OnInputMoved(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if (inputData.cam != null)
		{
			scrollCam = inputData.cam;
		}

		if (lastInput != null && lastInput.valid && scrollCam != null)
		{
			Vector3 lastWPoint = lastInput.worldPoint;
			Vector3 wTravel = inputData.worldPoint - lastWPoint;
			localTravel = contents.parent != null ? contents.parent.InverseTransformVector(wTravel) : wTravel;

			localTravel.x *= scrollAxis.x;
			localTravel.y *= scrollAxis.y;
			localTravel.z *= scrollAxis.z;

			float distance = (downPosition - inputData.position).magnitude;
			if(!scrolling && distance < scrollThreshold)
			{
				return;
			}
			scrolling = true;

			float speed = 0f;

			if (Time.timeScale == 0f)
			{
				if (TimeController.deltaRealtime > 0f)
				{
					speed = TimeController.inverseDeltaRealtime;
				}
			}
			else if (inputData.deltaTime > 0f)
			{
				speed = 1f / inputData.deltaTime;
			}
			lastVelocity = velocity = localTravel * speed;
		}

		lastInput.Initialise(inputData);
	}

	public void ResetPosition()
	{
		resetPosition = true;
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.white;
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawWireCube(visiableArea.center, visiableArea.size);
	}
}
