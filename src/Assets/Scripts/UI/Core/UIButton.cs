/*
 * Turns pointer input passed in from a UIElement, plus optional polling of a keyboard key or an
 * input axis, into named Invoker events, UI sounds and a pressed look on renderers. Awake builds
 * two MaterialPropertyBlocks and collects the renderers. Start registers OnPostLoad, which
 * initialises the Invokers once loading is done, and OnEnable starts a per-frame polling coroutine
 * for keys and axes. Pointer handlers return early when the component is disabled, or for
 * soak-mode touches when disableForSoak is set. The down position is kept so that a later move
 * past a threshold can drop the rest of the gesture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIButton : MonoBehaviour
{
	public bool debugEvents = false;
	[HideInInspector]
	public Invoker onTappedEvent = new Invoker("On Tapped Event", true);
	[HideInInspector]
	public Invoker onDownEvent = new Invoker("On Down Event", true);
	[HideInInspector]
	public Invoker onUpEvent = new Invoker("On Up Event", true);
	[HideInInspector]
	public Invoker onCanceledEvent = new Invoker("On Canceled Event", true);
	[HideInInspector]
	public Invoker onStationaryEvent = new Invoker("On Stationary Event", true);
	[HideInInspector]
	public Invoker onMovedEvent = new Invoker("On Moved Event", true);
	[HideInInspector]
	public Invoker onHoverBeginEvent = new Invoker("On Hover Begin Event", true);
	[HideInInspector]
	public Invoker onHoverEndEvent = new Invoker("On Hover End Event", true);
	[HideInInspector]
	public Invoker onHoverEvent = new Invoker("On Hover Event", true);
	/// <summary>
	/// Compared with the distance from firstTouchPosition, in the units of inputData.position. With
	/// the default 10, a down at (100,100) and a move to (108,106) gives exactly 10 and is kept,
	/// while (110,106) gives about 11.7 and is dropped.
	/// </summary>
	public float ignoreInputOnMoveMovementThreshold = 10f;
	public bool ignoreInputOnMove = false;
	public bool enableKeyCode = false;
	public KeyCode keyCode;
	public bool enableKeyAxes = false;
	public string accessName = "";
	public bool disableForSoak = false;
	/// <summary>
	/// Written by OnInputDown and read by OnInputMoved for the ignore-on-move distance check.
	/// </summary>
	private Vector3 firstTouchPosition = Vector3.zero;
	private UIMenuManager uiMenuManager = null;
	public AudioClip onDownSound = null;
	public AudioClip onUpSound = null;
	public AudioClip onTappedSound = null;
	public AudioClip onHoverSound = null;
	public bool pressedMaterialEnabled = true;
	public Renderer[] Renderers;

	public bool pressedOffsetOverride = false;
	public Vector3 pressedOffset = new Vector3(0f, 0f, 0f);
	private const string pressedProperty = "_Press";
	private const string pressedOffsetProperty = "_PressedOffset";
	private const string pressedOffsetPropertyX = "_PressedOffsetX";
	private const string pressedOffsetPropertyY = "_PressedOffsetY";
	private const string pressedDropShadowOffset = "_DropShadowOffset";
	private UIElement uiElement;
	/// <summary>
	/// Edge state for axis polling, so each rise of the axis above zero and each fall back to zero
	/// fires only once.
	/// </summary>
	private bool accessWasOn = false;
	private MaterialPropertyBlock pressedPropertyBlock;
	private MaterialPropertyBlock defaultPropertyBlock;
	/// <summary>
	/// Frame on which OnEnable started polling. UpdateButton skips input on that frame.
	/// </summary>
	private int enabledFrame = 0;

	private void Awake()
	{
		defaultPropertyBlock = new MaterialPropertyBlock();
		pressedPropertyBlock = new MaterialPropertyBlock();
		// Only the pressed block sets _Press. SetPropertyBlock replaces the whole previous block,
		// so the offset values below are written into both blocks to keep them whichever state is
		// shown.
		pressedPropertyBlock.SetFloat(pressedProperty, 1f);
		if (pressedOffsetOverride)
		{
			defaultPropertyBlock.SetVector(pressedOffsetProperty, pressedOffset);
			defaultPropertyBlock.SetVector(pressedDropShadowOffset, pressedOffset);
			defaultPropertyBlock.SetFloat(pressedOffsetPropertyX, pressedOffset.x);
			defaultPropertyBlock.SetFloat(pressedOffsetPropertyY, pressedOffset.y);

			pressedPropertyBlock.SetVector(pressedOffsetProperty, pressedOffset);
			pressedPropertyBlock.SetVector(pressedDropShadowOffset, pressedOffset);
			pressedPropertyBlock.SetFloat(pressedOffsetPropertyX, pressedOffset.x);
			pressedPropertyBlock.SetFloat(pressedOffsetPropertyY, pressedOffset.y);
		}
		InitialisePressedRenderers();
		// Renderers must be gathered first; this applies the unpressed look at startup.
		SetPressedMaterials(false);
	}
	
	/// <summary>
	/// Keeps an inspector-filled list unless reset is true. Otherwise it searches all child
	/// renderers, including inactive ones.
	/// </summary>
	public void InitialisePressedRenderers(bool reset = false)
	{
		if (reset || Renderers.Length == 0)
		{
			Renderers = GetComponentsInChildren<Renderer>(true);
		}
	}

	private void OnEnable()
	{
		if(enableKeyAxes || enableKeyCode)
		{
			// Stops any earlier loop so that re-enabling never leaves two UpdateButton loops
			// polling at once.
			StopAllCoroutines();
			enabledFrame = Time.frameCount;
			StartCoroutine(UpdateButton());
		}
	}

	private void SetPressedMaterials(bool pressed)
	{
		// With pressedMaterialEnabled off, no block is ever applied; null renderer entries are
		// skipped.
		if (pressedMaterialEnabled)
		{
			for (int i = 0; i < Renderers.Length; i++)
			{
				if (Renderers[i] != null)
				{
					Renderers[i].SetPropertyBlock(pressed ? pressedPropertyBlock : defaultPropertyBlock);
				}
			}
		}
	}


	private void OnDestroy()
	{
		// Pairs with the registration in Start so the controller stops calling OnPostLoad once
		// this object is destroyed.
		InitialisationController.UnregisterPostLoadMessageObject(OnPostLoad);
	}

	void Start()
	{
		uiElement = GetComponent<UIElement>();
		InitialisationController.RegisterPostLoadMessageObject(OnPostLoad);
		uiMenuManager = UIMenuManager.GetInstance();
	}

	public void OnPostLoad()
	{
		onTappedEvent.InitialiseInvokers();
		onDownEvent.InitialiseInvokers();
		onUpEvent.InitialiseInvokers();
		onCanceledEvent.InitialiseInvokers();
		onStationaryEvent.InitialiseInvokers();
		onMovedEvent.InitialiseInvokers();
		onHoverBeginEvent.InitialiseInvokers();
		onHoverEndEvent.InitialiseInvokers();
		onHoverEvent.InitialiseInvokers();
	}

	private void FireEvent(Invoker unityEvent)
	{
		if (debugEvents)
		{
			Debug.Log(GetType().ToString() + " " + gameObject.name + ": Triggering UnityEvent " + unityEvent.name + ".");
		}
		unityEvent.Fire(debugEvents);
	}

	/// <summary>
	/// Used by key and axis polling. Unlike OnInputDown, it does no enabled or soak check, records
	/// no position and leaves the materials unchanged.
	/// </summary>
	private void OnInputDownInternal()
	{
		FireEvent(onDownEvent);
		UIMenuManager.PlayUISound(onDownSound);
	}

	private void OnInputUpInternal()
	{
		FireEvent(onUpEvent);
		UIMenuManager.PlayUISound(onUpSound);
	}

	public void OnInputDown(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
		{
			return;
		}

		firstTouchPosition = inputData.position;

		FireEvent(onDownEvent);
		UIMenuManager.PlayUISound(onDownSound);
		SetPressedMaterials(true);
	}

	public void OnInputCanceled(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
		{
			return;
		}

		FireEvent(onCanceledEvent);
		SetPressedMaterials(false);
	}

	public void OnInputUp(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
		{
			return;
		}

		FireEvent(onUpEvent);
		UIMenuManager.PlayUISound(onUpSound);
		SetPressedMaterials(false);
	}

	public void OnInputHoverBegin(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
		{
			return;
		}

		FireEvent(onHoverBeginEvent);
		UIMenuManager.PlayUISound(onHoverSound);
	}

	/// <summary>
	/// Overload for hover passed up from a child element. It has no soak check and plays no sound.
	/// </summary>
	public void OnInputHoverBegin(UIElement childElement)
	{
		if (!enabled)
		{
			return;
		}

		FireEvent(onHoverBeginEvent);
	}

	public void OnInputHoverEnd()
	{
		if (!enabled)
		{
			return;
		}

		FireEvent(onHoverEndEvent);
	}

	public void OnInputMoved(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
		{
			return;
		}
		
		FireEvent(onMovedEvent);

		// The moved event has already fired. Past the threshold, the UIElement is told to ignore
		// this input and the look reverts, so release fires no up event here.
		if (ignoreInputOnMove && Vector3.Distance(firstTouchPosition, inputData.position) > ignoreInputOnMoveMovementThreshold)
		{
			uiElement.IgnoreInput(inputData);
			SetPressedMaterials(false);
		}
	}

	public void OnInputStationary(UIElementInputData inputData)
	{
		if (!enabled)
		{
			return;
		}

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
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

		if(disableForSoak && inputData.type == InputData.InputDataType.SoakModeTouch)
		{
			return;
		}

		FireEvent(onTappedEvent);
		UIMenuManager.PlayUISound(onTappedSound);
	}

	public IEnumerator UpdateButton()
	{
		while (true)
		{
			// Polling is skipped on the enabling frame, when no menu manager was found, and while
			// the manager reports a transition.
			if(enabledFrame != Time.frameCount && uiMenuManager != null && !uiMenuManager.DontDetectInputBecauseOfTransition)
			{
				if(enableKeyCode)
				{
					// While a popup is showing, only buttons on the popup layer respond to their
					// key.
					if (gameObject.layer == LayerManager.uiPopupLayer || !UIPopupMananger.IsShowingPopup)
					{
						if(Input.GetKeyDown(keyCode))
						{
							OnInputDownInternal();
						}

						if(Input.GetKeyUp(keyCode))
						{
							OnInputUpInternal();
						}
					}
				}
				
				if(enableKeyAxes)
				{
					// An axis reading of 0.3 fires down once and sets accessWasOn. Later positive
					// readings do nothing until the value drops to 0 or below, which fires up.
					if(!accessWasOn && Input.GetAxis(accessName) > 0f)
					{
						accessWasOn = true;
						OnInputDownInternal();
					}

					if(accessWasOn && Input.GetAxis(accessName) <= 0f)
					{
						accessWasOn = false;
						OnInputUpInternal();
					}
				}
			}

			// Waits one frame between polls.
			yield return null;
		}
	}
}
