/*
 * Drives one menu screen's show and hide animations and forwards navigation requests to the
 * UIMenuManager that activated it. Transition finds every configured UIMenuTransition whose type
 * matches and has each play its clips on the shared Animator. It returns the longest clip length
 * so a caller can wait for it. An Off transition can schedule the GameObject to be disabled once
 * that length has passed, counted down in Update, and Deactivate fires onDeactivated and clears
 * that schedule. The navigation helpers do nothing until Activate has set a manager.
 */
using System;
using UnityEngine;

public class UIMenu : MonoBehaviour {

	[Serializable]
	public class UIMenuTransition {
		public enum Direction {
			On,Off
		}

		public UIMenuManager.TransitionType transitionType;
		public AnimationClip[] onAnimations;
		public AnimationClip[] offAnimations;

		public bool detectInputOnTransition;
		public bool detectInputOffTransition;

		/// <summary>
		/// When set, an Off transition plays the On clips backwards instead of offAnimations, and a
		/// warning is logged if offAnimations is non-empty.
		/// </summary>
		public bool reverseOnForOffTransitions;

		public UIMenuTransition(UIMenuManager.TransitionType transitionType,AnimationClip[] newOnAnimations,AnimationClip[] newOffAnimations) {
			this.transitionType = transitionType;
			this.onAnimations = newOnAnimations;
			this.offAnimations = newOffAnimations;
		}

		/// <summary>
		/// Plays the clips for the chosen direction and returns the longest clip length in seconds,
		/// or 0 if target is null; with clips of 0.4 and 0.7 seconds it returns 0.7.
		/// </summary>
		public float Trigger(Animator target, Direction direction, bool debugTransition) {
			if(target == null) {
				Debug.LogError("Target Animation component is null for transition " + transitionType + ". Animation aborted.");
				return 0;
			}

			AnimationClip[] trigAnimations = onAnimations;
			bool reversedOn = false;
			switch(direction) {
				case Direction.On:
					trigAnimations = onAnimations;
					break;
				case Direction.Off:
					trigAnimations = offAnimations;
					if(reverseOnForOffTransitions) {
						if(trigAnimations.Length > 0) {
							Debug.LogWarning("Off Transition defined but using reversed On as Off Transitions. Off transitions overridden.",target.gameObject);
						}
						trigAnimations = onAnimations;
						reversedOn = true;
					}
					break;
			}

			float totalLength = 0;
			if(trigAnimations != null) {
				// Rebinds an uninitialized Animator so Play and SetFloat take effect on a
				// GameObject that was only just activated.
				if(!target.isInitialized)
					target.Rebind();
				for(int i = 0; i < trigAnimations.Length; i++) {
					AnimationClip animation = trigAnimations[i];
					// Only reversed on animations will play in reverse.
					// This is to make Animation UIMenuTransitions play consistent with Animator Transitions
					float startTime = reversedOn ? 1 : 0;
					float direct = reversedOn ? -1 : 1;
					// Clip i is played as the state named after the clip on Animator layer i, so
					// clip order must match layer order in the controller; reversed playback
					// starts at normalized time 1.
					target.Play(animation.name,i,startTime);
					// Speed is set to -1 only for reversed On clips and to 1 otherwise, so an
					// earlier reversed run does not carry into the next forward one.
					target.SetFloat(MENU_SPEED,direct);
					totalLength = Mathf.Max(totalLength,animation.length);
				}
				// Evaluates the Animator once with zero time so the first pose is applied at once
				// rather than on the next frame.
				target.Update(0);
			} else {
				if(debugTransition) {
					Debug.LogWarning(target.GetType().Name + " " + target.name +" transition " + transitionType + "+" + direction.ToString() + " has no animations defined.");
				}
			}

			return totalLength;
		}
	}
	/// <summary>
	/// Hash of the Animator float parameter Speed, computed once and written by Trigger for every
	/// clip.
	/// </summary>
	private static int MENU_SPEED = Animator.StringToHash("Speed");

	public Animator animatorComponent;
	public UIMenuTransition[] transitions;
	public bool debugTransitions;

	public UIMenu menuBackground;
	public bool keepCurrentBackground;

	public bool disableAllAfterOffTransition = true;

	/// <summary>
	/// Seconds left before Update calls Deactivate; only read while delayedDeactivate is true.
	/// </summary>
	private float deactivateDelay;
	private bool delayedDeactivate;

	/// <summary>
	/// Copied from the last triggered transition's detectInputOnTransition or
	/// detectInputOffTransition flag, depending on direction.
	/// </summary>
	private bool detectInputOnTransition;
	public bool DetectInputOnTransition { get { return detectInputOnTransition; } }

	public UIMenuManager currentMenuManager {
		get;
		set;
	}

	private void SetCurrentMenuManager(UIMenuManager manager) {
		this.currentMenuManager = manager;
	}

	/// <summary>
	/// Falls back to an Animator on the same GameObject when none is assigned in the Inspector.
	/// </summary>
	void Awake() {
		if(animatorComponent == null) {
			animatorComponent = GetComponent<Animator>();
			if(debugTransitions) {
				if(animatorComponent == null) {
					Debug.LogWarning(this.GetType().Name + " " + this.name +" has no animationComponent set. Transitions will not work.");
				} else {
					Debug.Log(this.GetType().Name + " " + this.name +" has no animationComponent set. Defaulting to " + this.name +"'s Animation Component.");
				}
			}
		}
	}

	public System.Action<UIMenuManager.TransitionType> onActivated;
	public System.Action<UIMenuManager.TransitionType> onDeactivated;

	public System.Action<UIMenuManager.TransitionType> onTransitionOn;
	public System.Action<UIMenuManager.TransitionType> onTransitionOff;

	/// <summary>
	/// Enables the GameObject and records the manager used by the navigation helpers below;
	/// onActivated always receives Forward.
	/// </summary>
	public void Activate(UIMenuManager manager) {
		this.gameObject.SetActive(true);
		currentMenuManager = manager;
		if(onActivated != null) {
			onActivated(UIMenuManager.TransitionType.Forward);
		}
	}

	/// <summary>
	/// Returns the longest length among all matching transitions, or 0 when none match.
	/// </summary>
	public float Transition(UIMenuManager.TransitionType transitionType, UIMenuTransition.Direction direction) {
		// Cancels any pending deactivation, so starting an On transition during an Off countdown
		// keeps the menu active.
		this.delayedDeactivate = false;
		float totalLength = 0;
		bool transitionFound = false;
		for(int i = 0; i < transitions.Length; i ++) {
			UIMenuTransition transition = transitions[i];

			// Several entries may share a type; all are triggered, and the input flag ends up
			// taken from the last match.
			if(transition.transitionType == transitionType) {
				transitionFound = true;
				totalLength = Mathf.Max(totalLength,transition.Trigger(animatorComponent,direction,debugTransitions));
				if(direction == UIMenuTransition.Direction.On) {
					this.detectInputOnTransition = transitions[i].detectInputOnTransition;
					if(onTransitionOn != null) {
						onTransitionOn(transitionType);
					}
				} else {
					this.detectInputOnTransition = transitions[i].detectInputOffTransition;
					if(onTransitionOff != null) {
						onTransitionOff(transitionType);
					}
				}
				if(debugTransitions) {
					Debug.Log(this.GetType().Name + " " + this.name +" transition " + transitionType + "+" + direction.ToString() + " starting.");
					// The reported length is the running maximum over the matches processed so
					// far, not necessarily the final result.
					Debug.Log(this.GetType().Name + " " + this.name +" transition " + transitionType + "+" + direction.ToString() + " length: " + totalLength.ToString() + " seconds.");
				}
			}
		}
		if(debugTransitions && !transitionFound) {
			Debug.LogWarning(this.GetType().Name + " " + this.name +" transition " + transitionType + "+" + direction.ToString() + " undefined.");
		}

		// With a zero length, such as no clips, the menu is disabled at once; otherwise Update
		// disables it after totalLength seconds.
		if(direction == UIMenuTransition.Direction.Off && disableAllAfterOffTransition) {
			if(totalLength > 0) {
				delayedDeactivate = true;
				deactivateDelay = totalLength;
			} else {
				Deactivate();
			}
		}

		return totalLength;
	}

	// Update is called once per frame
	void Update () {
		if(delayedDeactivate) {
			// Counts down by TimeController.deltaRealtime each frame; a 0.5 second delay ends on
			// the first frame where the summed steps reach 0.5.
			deactivateDelay -= TimeController.deltaRealtime;
			if(deactivateDelay <= 0) {
				Deactivate();
			}
		}
	}

	/// <summary>
	/// Fires onDeactivated with Forward, clears the countdown so Update stops calling back, then
	/// disables the GameObject.
	/// </summary>
	public void Deactivate() {
		if(onDeactivated != null) {
			onDeactivated(UIMenuManager.TransitionType.Forward);
		}
		
		delayedDeactivate = false;
		deactivateDelay = 0;
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing if no manager is set yet or menu is null; the target is passed to the manager
	/// by name.
	/// </summary>
	public void ShowMenu(UIMenu menu,UIMenuManager.StackOptions stackOption) {
		if( currentMenuManager == null || menu == null) {
			return;
		}
		currentMenuManager.ShowMenu(menu.name,stackOption);
	}

	public void ShowMenu(string menuName,UIMenuManager.StackOptions stackOption) {
		if( currentMenuManager == null) {
			return;
		}
		currentMenuManager.ShowMenu(menuName,stackOption);
	}

	/// <summary>
	/// Each TransitionToMenu overload forwards to currentMenuManager and returns its value, or 0
	/// when no manager is set.
	/// </summary>
	public float TransitionToMenu(TransitionToMenuParameters parameters) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionToMenu(parameters);
	}

	public float TransitionToMenu(UIMenu menu,UIMenuManager.TransitionType transitionType,UIMenuManager.StackOptions stackOption, UIMenuManager.TransitionOptions transitionOption) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionToMenu(menu,transitionType,stackOption,transitionOption);
	}

	/// <summary>
	/// Unlike the four-argument UIMenu overload above, this one passes menu.name rather than the
	/// menu object.
	/// </summary>
	public float TransitionToMenu(UIMenu menu,UIMenuManager.TransitionType transitionType,UIMenuManager.StackOptions stackOption) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionToMenu(menu.name,transitionType,stackOption);
	}

	public float TransitionToMenu(string menuName,UIMenuManager.TransitionType transitionType,UIMenuManager.StackOptions stackOption) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionToMenu(menuName,transitionType,stackOption);
	}

	public float TransitionToMenu(string menuName,UIMenuManager.TransitionType transitionType,UIMenuManager.StackOptions stackOption,UIMenuManager.TransitionOptions transitionOption) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionToMenu(menuName,transitionType,stackOption,transitionOption);
	}

	/// <summary>
	/// Forwards a background change to the manager by name; returns 0 without a manager.
	/// </summary>
	public float TransitionMenuBackground(string backgroundName,UIMenuManager.TransitionType transitionType,UIMenuManager.TransitionOptions transitionOption) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionMenuBackground(backgroundName,transitionType,transitionOption);
	}

	/// <summary>
	/// Pops the manager's menu stack without a transition; a no-op when no manager is set.
	/// </summary>
	public void PopMenu() {
		if( currentMenuManager == null) {
			return;
		}
		currentMenuManager.PopMenu();
	}

	
	/// <summary>
	/// Returns the manager's transition length for the pop, or 0 when no manager is set.
	/// </summary>
	public float PopTransitionMenu() {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.PopTransitionMenu();
	}

	public float PopTransitionMenu(UIMenuManager.TransitionType transitionType) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.PopTransitionMenu(transitionType);
	}

	
	/// <summary>
	/// Returns the manager's transition length, or 0 when no manager is set.
	/// </summary>
	public float TransitionToBottomMenu(UIMenuManager.TransitionType transitionType) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.TransitionToBottomMenu(transitionType);
	}

	/// <summary>
	/// Passes popCount through unchanged; returns 0 when no manager is set.
	/// </summary>
	public float PopTransitionMenu(UIMenuManager.TransitionType transitionType,int popCount) {
		if( currentMenuManager == null) {
			return 0;
		}
		return currentMenuManager.PopTransitionMenu(transitionType,popCount);
	}
}
