using UnityEngine;
using UnityEngine.Events;
#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

public class UISlideActivate : MonoBehaviour
{
	public bool debugEvents = false;
	[HideInInspector]
	public Invoker onActivateEvent = new Invoker("On Activate Event", true);
	[HideInInspector]
	public Invoker onCanceledEvent = new Invoker("On Canceled Event", true);
	[HideInInspector]
	public Invoker onStationaryEvent = new Invoker("On Stationary Event", true);
	[HideInInspector]
	public Invoker onMovedEvent = new Invoker("On Moved Event", true);
	public float inputOnMoveMovementThreshold = 10f;
	public Vector3 activateDirection = Vector3.up;
	public float cancelDotThreshold = -0f;
	public float directionDotThreshold;
	public bool allowMultipleActivations = false;
	public bool enableKeyCode = false;
	public KeyCode keyCode;
	public bool enableKeyAxes = false;
	public string accessName = "";
	private UIMenuManager uiMenuManager = null;
	public AudioClip onActivate = null;
	private bool accessWasOn = false;
	private bool fired = false;
	private float accumulator = 0f;

	private void Activate()
	{
		if(fired && !allowMultipleActivations)
		{
			return;
		}
		fired = true;
		FireEvent(onActivateEvent);
	}

	void Start()
	{
		InitialisationController.RegisterPostLoadMessageObject(OnPostLoad);
		uiMenuManager = UIMenuManager.GetInstance();

		activateDirection = activateDirection.normalized;
	}

	private void OnDestroy()
	{
		InitialisationController.UnregisterPostLoadMessageObject(OnPostLoad);
	}

	public void OnPostLoad()
	{
		onActivateEvent.InitialiseInvokers();
		onCanceledEvent.InitialiseInvokers();
		onStationaryEvent.InitialiseInvokers();
		onMovedEvent.InitialiseInvokers();
	}

	private void FireEvent(Invoker unityEvent)
	{
		if (debugEvents)
		{
			Debug.Log(this.GetType().ToString() + " " + gameObject.name + ": Triggering UnityEvent " + unityEvent.name + ".");
		}
		unityEvent.Fire(debugEvents);
	}	

	public void OnInputDown(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		accumulator = 0f;
		fired = false;
	}	

	public void OnInputCanceled(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}
		
		FireEvent(onCanceledEvent);
	}

	public void OnInputUp(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}
	}

	public void OnInputHoverBegin(UIElementInputData inputData)
	{
	}

	public void OnInputHoverBegin(UIElement childElement)
	{
	}

	public void OnInputHoverEnd()
	{
	}

	public void OnInputMoved(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		FireEvent(onMovedEvent);

		float dot = Vector3.Dot(activateDirection.normalized, inputData.deltaPosition);
		if (dot >= directionDotThreshold)
		{
			accumulator += inputData.deltaPosition.magnitude * dot;
			inputData.processed = true;
		}
		else if(dot <= cancelDotThreshold)
		{
			accumulator += inputData.deltaPosition.magnitude * dot;
			if(accumulator < 0f)
			{
				accumulator = 0f;
			}
		}

		if (accumulator > inputOnMoveMovementThreshold)
		{
			accumulator = inputOnMoveMovementThreshold;
			Activate();
		}
	}

	public void OnInputStationary(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		FireEvent(onStationaryEvent);
	}

	public void OnInputTapped(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}
	}

	public void Update()
	{
		if(uiMenuManager != null && uiMenuManager.DontDetectInputBecauseOfTransition)
		{
			return;
		}

		if(enableKeyCode && Input.GetKeyDown(keyCode))
		{
			FireEvent(onActivateEvent);
		}
		
		if(enableKeyAxes)
		{
			if(!accessWasOn && Input.GetAxis(accessName) > 0f)
			{
				accessWasOn = true;
				FireEvent(onActivateEvent);
			}

			if(accessWasOn && Input.GetAxis(accessName) <= 0f)
			{
				accessWasOn = false;
			}
		}
	}
}
