using System;
using UnityEngine;

/// <summary>
/// Allows you to setup multiple GameObjects as different states of the toggle, and then activate and deactivate them accordingly.
/// Will move the toggle object down in the hierarchy of the state so that it will render on top of it and be clickable.
/// </summary>
public class UIToggle : MonoBehaviour
{
	[Serializable]
	/// <summary>
	/// State holder class, created because you can't serialize a dictionary.
	/// </summary>
	public class	ToggleState
	{
		/// <summary>
		/// The toggle GameObject that will be activated and deactivated.
		/// This GameObject will be moved down in the hierarchy of the state so that it will render on top of it and be clickable.
		/// </summary>
		public GameObject toggleStateObject;
		
		/// <summary>
		/// The layer to move the toggleStateObject to when it is deactivated.
		/// This isn't done automatically because the layers won't exist in a library prefab.
		/// </summary>
		public LayerMask deactivatedLayerMask;
		
		/// <summary>
		/// The name of the state so you can pick them out in the inspector.
		/// </summary>
		public string		name = "newState";
		
		public		AudioClip		toggleStateActiveSound;
		
		/// <summary>
		/// The index of the layer to move the toggleStateObject to when it is deactivated.
		/// This is obtained from deactivatedLayerMask so that the layer can be set in the inspector.
		/// It indcludes the item that is being toggled and all of the items below it in the hierarcy 
		/// </summary>
		private int deactivatedLayer;
		
		/// <summary>
		/// The layer of the toggleStateObject when it is active
		/// </summary>
		private int originalLayer;
		
		/// <summary>
		/// Event that is fired when this state is activated.
		/// </summary>
		public InvokerComponent onActivatedEvent;
		
		/// <summary>
		/// Event that is fired when this state is deactivated;
		/// </summary>
		public InvokerComponent onDeactivatedEvent;
		
		private bool initialisedLayers = false;
        public void Inisitalise()
        {           
            SetLayerVariables();
			toggleStateObject.SetLayerRecursively(deactivatedLayer);
        }
		
		/// <summary>
		/// Gets the activated and deactivated layer indices from the layerMask properties.
		/// </summary>
		private void SetLayerVariables()
		{
			if (initialisedLayers)
				return;
			
			initialisedLayers = true;
			deactivatedLayer = LayerMaskUtility.MaskToIndcies(deactivatedLayerMask)[0];
			originalLayer = toggleStateObject.layer;
		}
		
		/// <summary>
		/// Activates the toggle state without any transition.
		/// This should be restricted to first setup in the initialsie phase.
		/// </summary>
		public void QuietActivate()
		{
			if (initialisedLayers == false)
			{
				SetLayerVariables();
			}
			
			if (toggleStateObject != null)
			{
				toggleStateObject.SetLayerRecursively(originalLayer);
			}
			else
			{
				Debug.LogError("UIToggle.QuietActivate(): toggleStateObject == null gameObject: " + name);
			}
		}

		/// <summary>
		/// Activates the toggle state.
		/// </summary>
		public	void		Activate()
		{
			if (initialisedLayers == false)
			{
				SetLayerVariables();
			}

			if (onActivatedEvent != null)
			{
				onActivatedEvent.Fire();
			}
			
            toggleStateObject.SetLayerRecursively(originalLayer);
			
			UIMenuManager.PlayUISound(toggleStateActiveSound);
		}
		
		/// <summary>
		/// Deactivates the toggle state without any transition.
		/// This should be restricted to first setup in the initialsie phase.
		/// </summary>
		public void QuietDeactivate()
		{
			if (initialisedLayers == false)
			{
				SetLayerVariables();
			}
			
			if (toggleStateObject != null)
			{
				toggleStateObject.SetLayerRecursively(deactivatedLayer);
			}
			else
			{
				Debug.LogError("UIToggle.QuietDeactivate(): toggleStateObject == null gameObject: " + name);
			}
		}
		
		/// <summary>
		/// Deactivates the toggle state.
		/// </summary>
		public void		Deactivate()
		{
			if (initialisedLayers == false)
			{
				SetLayerVariables();
			}
			
			if (onDeactivatedEvent != null)
			{
				onDeactivatedEvent.Fire();
			}
			
            toggleStateObject.SetLayerRecursively(deactivatedLayer);
		}
	}
	
	/// <summary>
	/// If <c>true</c> debug messages will be displayed for events in this class.
	/// </summary>
	public	bool	debugEvents = false;
	
	public	AudioClip		onUpSound;
	
	public	bool		resetOnEnable;
	public	int			resetState;
	
	/// <summary>
	/// Array of the toggle states, this is an array so that it will show up nicely in the inspector.
	/// </summary>
	public	ToggleState[]	toggleStates;
	
	/// <summary>
	/// The index of the current ToggleState. Used as an index into toggleStates.
	/// </summary>
	public int currentToggleStateIndex = 0;
	
	public int CurrentToggleStateIndex
	{
		get
		{
			return currentToggleStateIndex;
        }
    }
	
	void Awake()
	{
        // Put all the toggleStateObjects on deactivated layers.
        for (int i = 0; i < toggleStates.Length; i++)
		{
            toggleStates[i].Inisitalise();
        }

		// make sure the currentToggleStateIndex is in range.
		currentToggleStateIndex %= toggleStates.Length;
		
		// activate the first state.
		toggleStates[currentToggleStateIndex].QuietActivate();
    }
	   
	void OnEnable()
    {
		if (resetOnEnable)
        {
			QuietlySetToggleState(resetState);
		}
	}

	/// <summary>
	/// Fires the given event invoker, logging it first when debugEvents is set.
	/// </summary>
	/// <param name="unityEvent">Unity event.</param>
	void FireEvent(Invoker unityEvent)
	{
		if (debugEvents)
		{
			Debug.Log(GetType().ToString() + " " + gameObject.name + ": Triggering UnityEvent " + unityEvent.name + ".");
		}

		unityEvent.Fire(debugEvents);
	}
	
	/// <summary>
	/// Deactivates the current state and increments/loops the currentState index.
	/// Then activate the new state.
	/// </summary>
	public void	ChangeToggleState()
	{
        if (toggleStates == null)
        {
            Debug.LogError(GetType().Name + ".ChangeToggleState(): There are no states defined on GameObject " + gameObject.name + ".");
        }
        
        toggleStates[currentToggleStateIndex].Deactivate();
		
		currentToggleStateIndex++;
		currentToggleStateIndex %= toggleStates.Length;
		
		toggleStates[currentToggleStateIndex].Activate();
	}

    public void OnInputUp(InputData inputData)
	{
		ChangeToggleState();
		
		UIMenuManager.PlayUISound(onUpSound);
    }
    
    public void QuietlySetToggleState(int stateIndex)
    {
        if (stateIndex < 0 || stateIndex >= toggleStates.Length)
        {
            Debug.LogWarning(gameObject.name + " " +  GetType().Name + ".SetToggleState(): state index our of range. stateIndex = " + stateIndex + ".");
            return;
        }
        
        // De-activate the current state.
  		if (currentToggleStateIndex >= 0 && currentToggleStateIndex < toggleStates.Length &&
  			toggleStates[currentToggleStateIndex] != null)
  		{
   			toggleStates[currentToggleStateIndex].QuietDeactivate();
        	}
	        else
	        {
    		    Debug.LogError("UIToggle.QuietlySetToggleState() default state is null.");
		}
        
		// Switch the state.
        currentToggleStateIndex = stateIndex;

        // Activate the new state.
        toggleStates[currentToggleStateIndex].QuietActivate();
    }
    
    private void SetToggleState(int stateIndex)
    {
        if (stateIndex < 0 || stateIndex >= toggleStates.Length)
        {
            Debug.LogWarning(gameObject.name + " " +  GetType().Name + ".SetToggleState(): state index our of range. stateIndex = " + stateIndex + ".");
            return;
        }
        
        // De-activate the current state.
        toggleStates[currentToggleStateIndex].Deactivate();
        
        // Switch the state.
        currentToggleStateIndex = stateIndex;
        
        // Activate the new state.
        toggleStates[currentToggleStateIndex].Activate();
    }
   
}
