using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TMPro;

public class UIElementInputData : InputData
{
	public	Camera		cam;
	public	Vector3		worldPoint;
	
	public UIElementInputData(UIElementInputData other): base(other)
	{
		cam = other.cam;
		worldPoint = other.worldPoint;
	}
	
	public UIElementInputData(InputData inputData, Camera cam, Vector3 point) : base(inputData)
	{
		this.cam = cam;
		this.worldPoint = point;
	}

	public UIElementInputData()
	{
		cam = null;
	}

	// Use this when each class has its own launcher to fire the interface.
	public void Initialise(UIElementInputData inputData)
	{
		base.Initialise(inputData);
		
		this.cam = inputData.cam;
		this.worldPoint = inputData.worldPoint;
	}

	public void Initialise(InputData inputData, Camera cam, Vector3 point)
	{
		base.Initialise(inputData);
		
		this.cam = cam;
		this.worldPoint = point;
	}
}

/// <summary>
/// Input interface for buttons, toggles and generic UIElements.
/// Defines descrete sates of the UIElement and associated animations that compliment any default behaviour
/// assoviated with the object e.g. UIToggle changes it's toggleState when the UIElement changes state.
/// </summary>
public class	UIElement : MonoBehaviour
{	
	private static List<UIElement>	elementsToUpdate = new List<UIElement>(100);
	
	// Discrete interface states.
	public enum		UIElementState
	{
		Disabled,
		Normal,
		Hover,
		Active,
		Ignored,
	}

	[Serializable]
	public class	UIElementTransition
	{
		// animations[0] is the base state
		// animations[n] 1...n are animations added to the base animation, to allow for sub-objects with separate transitions.
		
		public	UIElementState		fromState;
		public	UIElementState		toState;
		public	AnimationClip[]		animations;
	
		public	bool		inspectorFoldout;
		
		public	UIElementTransition(UIElementState newFromState, UIElementState newToState, AnimationClip[] newAnimations)
		{
			fromState = newFromState;
			toState   = newToState;
			animations = newAnimations;
			
			inspectorFoldout = false;
		}
		
		public float Trigger(Animator target, bool instantTrasition, bool debug)
		{
			if (target.isActiveAndEnabled == false)
				return 0.0f;
				
			float maxTransitionTime = 0.0f;
			
			if (animations != null)
			{
				for (int i = 0; i < animations.Length; i++)
				{
					var animation = animations[i];
					
					// Skip empty animations.
					if (animation == null)
						continue;
				
					float transitionSpeed = 0.0f;
					
					if (instantTrasition == true)
					{
						transitionSpeed = 1.0f;
					}
					
					target.Play(animation.name, i, transitionSpeed);
					if (instantTrasition == true)
						target.Update(0);
					
                    maxTransitionTime = Mathf.Max(maxTransitionTime, animation.length);
				}
			}

			if (instantTrasition == true)
				return 0.0f;
				
			return maxTransitionTime; // return the length of the animation.
		}
	}
	
	[HideInInspector] public UIElementTransition[]		transitions;
	
	
	public		bool		startDisabled;
	
	// If activeChildrenWhileActive is true the child elements of this element don't have
	// to be 'active' (i.e. animating in 'active' state) to receive input, they just can't
	// intercept input from the element.
	public		bool		activateChildrenWhileActive;
	
	// If blockInput is true the input callback will not be applied to other elements//gameObjects that are listening.
	public		bool		blockInput = true;
	
	public		bool		debugState = false;
	
	public		bool		ignorePhysicsBuffer = false; // if set to true this uiElement will block at all the input
														 // that hits the screen within a physics radar dist
	
	// Stored layers.
	private		int			originalUILayer;
	private		int			uiDisbabledLayer;
	
	// The overall state.
	private		UIElementState	state = UIElementState.Normal;	
	
	// Last input data that triggered this UIElement
	// e.g. down, up, movement, world point.
	private		UIElementInputData	lastUIElementInputData = new UIElementInputData();
	
	public		UIElementInputData	LastUIElementInputData
	{
		get
		{
			return lastUIElementInputData;
		}	
	}	
	
	public		UIElementState	State
	{
		get
		{
			return state;
		}
	}
	
	public	Animator	animatorComponent;

	public	bool		hasInstantTransitions;
	
	// Suspend transition animations, that happen after the start function has been called.
	private		bool	suspendTransitions = true; // the transition from the initial state in animator to the
												   // first disabled state must be forced at the end of the 
												   // initialisation of everything
	
	public	float			ActivationDistance;

    // Animations that are triggered on the current animator.
    // This array mirrors the animations in the animator state that triggered by the last transition.
    // These can be changed independently of the animator.
    // The original animations array can ba accessed via animator.runtimeAnimatorController.animations.
    // From animator.runtimeAnimatorController.animations this array can be set back to the original animations if it needs to be changed.
    // The length of each animation in this array is what will be used for the action timing of the next transition.
    // i.e. the transition will not trigger the on<state>UIElementHandler delegate until all of these animations have finished.
    AnimationClip[] currentStateAnimation;
	
	// Dealing with transitions without LateUpdate Function
	private	class	TransitionRequest
	{
		public	UIElementState stateFrom = UIElementState.Normal;
		public	UIElementState stateTo   = UIElementState.Normal;
		
		// should we transition instantly
		public	bool	instantTransition;
	
		public	TransitionRequest(UIElementState _from, UIElementState _to, bool _instantTansition)
		{
			stateFrom = _from;
			stateTo   = _to;
			instantTransition = _instantTansition;
		}
	}
	
	private	TransitionRequest	pendingTransition;
	
	public Action<UIElement>		onStateChanged;
	
	void	Awake()
	{
		if (this.GetComponent<UnityEngine.Collider>() == null)
		{
			Debug.LogWarning("No collider on UIElement!", gameObject);
		}

		if (animatorComponent == null)
		{
			animatorComponent = this.GetComponent<Animator>();
		}
	}
	
	void	Start()
	{
		if (startDisabled && pendingTransition == null)
		{
			Disable();
		}
		
		suspendTransitions = false; // start the animation transition in update mode (from  animator initial state
									// to first disabled state)
		
	}

	void	OnEnable()
	{
		// Force update of animations on enable.
		if (currentStateAnimation != null && animatorComponent != null)
		{
			for (int i = 0; i < currentStateAnimation.Length; i++)
			{	
				if (currentStateAnimation[i] == null)
					continue;
					
				animatorComponent.Play(currentStateAnimation[i].name, i, 1.0f);
			}
			
			animatorComponent.Update(0f);
		}
		
	}

	// Transition via animations.
	private	float	TriggerTransition(UIElementState fromState, UIElementState toState, bool instantTransition)
	{
		if (suspendTransitions)
			instantTransition = suspendTransitions;
			
		float transitionTime = 0.0f;
				
		for (int i = 0; i < transitions.Length; i++)
		{
			var transition = transitions[i];
			
			if (transition.fromState != fromState || transition.toState != toState)
				continue;
			
			if (debugState)
				Debug.Log(GetType().Name + ".TriggerTransition(): Transitioning from state: " + fromState.ToString() + " to state " + toState.ToString() + "."); 
			
            currentStateAnimation = transition.animations;
			transitionTime = transition.Trigger(animatorComponent, instantTransition, debugState);
		}
		
		return transitionTime;
	}

	private	void	ChangeState(UIElementState newState)
	{
		ChangeState(newState, hasInstantTransitions);
	}
	
	private	void	ChangeState(UIElementState newState, bool instantTransition)
	{
		CancelInvoke();
		
		if (state == newState)
			return;
		
		if (debugState)
			Debug.Log(GetType().ToString() + " " + gameObject.name + " state Changed to " + newState.ToString());
		
		// Trigger the state change outside of the input.
		// This allows us to listen to input on transparent background objects etc.
        if (pendingTransition == null)
        {
        	pendingTransition = new TransitionRequest(state, newState, instantTransition);
        }
        else // Double pending transitions (probably because we entered or exit where we can't select anything but the state is passing from Hover>Normal)
        {
	        pendingTransition.stateTo = newState;
            pendingTransition.instantTransition = instantTransition;
        }
        
        if(!elementsToUpdate.Contains(this))
        	elementsToUpdate.Add(this);

	    state = newState;

		// fire delegate
		if (onStateChanged != null)
		{
			onStateChanged(this);
		}
	}
	
	
	public	static void	UpdateUIElements()
	{
		for (int i = 0; i < elementsToUpdate.Count; i++)
		{
			// make sure it wasn't deleted by events
			if(elementsToUpdate[i] != null)
			{
				elementsToUpdate[i].UIElementLateUpdate();
	        }
		}
		
		elementsToUpdate.Clear();
	}
	
	/// <summary>
	/// We use the lateupdate instead of onclick to avoid multiple click when we nest UIElements
	/// (e.g. a button with an icon on it).
	/// </summary>
	public	void	UIElementLateUpdate()
	{
	    // FSM for state transition.
	    if (pendingTransition != null)
	    {
	    	// Multiple transition states// Lerping between all of them.
			// calculate max delay.
	        int fromState = (int)pendingTransition.stateFrom;
	        int toState = (int)pendingTransition.stateTo;
	        int direction = 1;
	        
	        if (fromState > toState)
	            direction = -1;
	        
	        float maxDelay = 0.0f;
	        
	        for (int state = fromState+direction; toState-state != -direction; state += direction)
			{
	            maxDelay = TriggerTransition((UIElementState)fromState, (UIElementState)state, pendingTransition.instantTransition);
	            fromState = state;
	        }
	        
	        if (pendingTransition.stateTo == UIElementState.Disabled)
	        {
				if (pendingTransition.instantTransition)
				{
					SetDisabledLayer();
				}
				else
				{	
	            	Invoke("SetDisabledLayer", maxDelay);
				}
	        }
	        
	        pendingTransition = null;
	    }
	}
	
	private	void	SetDisabledLayer()
	{
		gameObject.layer = uiDisbabledLayer;
	}
	
	// UIElement Input call backs.
	
	public	void	InputDown(UIElementInputData inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		ChangeState(UIElementState.Active);
		SendMessage("OnInputDown", inputData, SendMessageOptions.DontRequireReceiver);
		inputData.processed = blockInput;
	}

	public	void	InputUp(UIElementInputData inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		ChangeState(UIElementState.Hover);
		SendMessage("OnInputUp", inputData, SendMessageOptions.DontRequireReceiver);

		if(blockInput)
			inputData.processed = blockInput;
	}

	public	void	InputCancel(UIElementInputData inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		ChangeState(UIElementState.Normal);
		SendMessage("OnInputCanceled", inputData, SendMessageOptions.DontRequireReceiver);
		if(blockInput)
			inputData.processed = blockInput;
	}
	
	// Hover functions are callbacks from other UIElements;
	public	void	InputHoverBegin(UIElementInputData  inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		ChangeState(UIElementState.Hover);
		SendMessage("OnInputHoverBegin", inputData, SendMessageOptions.DontRequireReceiver);
		if (blockInput)
			inputData.processed = blockInput;
	}
	
	public	void	InputHoverBegin(UIElement childElement)
	{
		lastUIElementInputData.valid = false;
		ChangeState(UIElementState.Hover);
		SendMessage("OnInputHoverBegin", childElement, SendMessageOptions.DontRequireReceiver);
	}
	
	public	void	InputHoverEnd(UIElementInputData  inputData)
	{
		lastUIElementInputData.valid = false;
		ChangeState(UIElementState.Normal);
		SendMessage("OnInputHoverEnd", inputData, SendMessageOptions.DontRequireReceiver);
	}
	
	public	void	InputMoved(UIElementInputData  inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		SendMessage("OnInputMoved", inputData, SendMessageOptions.DontRequireReceiver);
		if (blockInput)
			inputData.processed = blockInput;
	}
	
	public	void	InputStationary(UIElementInputData  inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		SendMessage("OnInputStationary", inputData, SendMessageOptions.DontRequireReceiver);
		if (blockInput)
			inputData.processed = blockInput;
	}
	
	public	void	InputTapped(UIElementInputData  inputData)
	{
		lastUIElementInputData.Initialise(inputData);
		SendMessage("OnInputTapped", inputData, SendMessageOptions.DontRequireReceiver);
		
		if(blockInput)
			inputData.processed = blockInput;
	}

	// Enabling from some other point, tell UIElement manager our new value?
	public	void	Enable()
	{
		Enable(false);
	}
	
	public	void	Enable(bool instantTransition)
	{
		if(state != UIElementState.Disabled)
		{
			if (debugState)
				Debug.LogWarning("Enabling already enabled UIElement " + gameObject.name + ".");
			return;
		}
		
		gameObject.layer = originalUILayer;
		
		ChangeState(UIElementState.Normal, instantTransition);
	}
	
	public	void	Disable()
	{
		Disable(false);
	}

	public	void	Disable(bool instantTransition)
	{
		if (state == UIElementState.Disabled)
		{
			if (debugState)
				Debug.LogWarning("Disabling already disabled UIElement " + gameObject.name + ".");
			return;
		}
		
		// Let the UIElementManager handle disabled layers.
		UIElementManager.DisableUIElement(this, instantTransition);
	}

	/// <summary>
	/// Sets the disabled state forcing the specific UIElement to use the user-defined layer, which will influence the rendering order on the UIElement (culling included)
    ///     if instant transition is set to true, the animations playback will not happen  
	/// </summary>
	/// <param name="disabledUILayer">Disabled user UI layer.</param>
	public void	Disable(int disabledUILayer, bool instantTransition)
	{
		if (state == UIElementState.Disabled)
		{
			if (debugState)
				Debug.LogWarning("Disabling already disabled UIElement " + gameObject.name + ".");
			return;
		}

        originalUILayer = gameObject.layer;
		uiDisbabledLayer = disabledUILayer;
		
		// Change the state directly to 'Disabled'.
		ChangeState(UIElementState.Disabled, instantTransition);
		
		// Let the UIElementManager handle disabled layers.
		UIElementManager.DisableUIElement(this, instantTransition);
    }
	
	/// <summary>
	/// Tells the UIManager to disregard the hit in this dispatcher
	/// </summary>
    public	  void		IgnoreInput(UIElementInputData input)
	{
		UIElementManager.IgnoreUIElement(this, input);
	}

	/// <summary>
	/// Tells the UIManager to disregard the hit in this dispatcher
	/// </summary>
    public	  void		IgnoreInput()
	{
		if (state == UIElementState.Disabled)
		{
			if (debugState)
				Debug.LogWarning("Ignoring Input already disabled UIElement " + gameObject.name + ".");
			return;
		}

		if (this.GetComponent<UnityEngine.Collider>() != null)
			this.GetComponent<UnityEngine.Collider>().enabled = false;


		if (debugState)
			Debug.LogWarning("Ignoring Input UIElement " + gameObject.name + ".");
		
		ChangeState(UIElementState.Normal);
	}
	
	/// <summary>
	/// Tells the UIManager to regarde the hit in this dispatcher
	/// </summary>
    public	  void		RecieveInput()
	{
		if (state == UIElementState.Disabled)
		{
			if (debugState && Application.isEditor)
				Debug.LogWarning("Telling a disabled object to receive input " + gameObject.name + ".");
			return;
		}
		
		if (debugState && Application.isEditor)
				Debug.LogWarning("Reveicing Input UIElement " + gameObject.name + ".");


		if (this.GetComponent<UnityEngine.Collider>() != null)
			this.GetComponent<UnityEngine.Collider>().enabled = true;
	}
}
