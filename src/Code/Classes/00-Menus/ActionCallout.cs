/*
 * Shows one on-screen callout at a time through a single static instance. The static DisplayText
 * overloads turn an enum id into text, or take raw text, then replace any running display
 * coroutine with DisplayTextRoutine. That routine plays the on animation and sound, waits for a
 * read timer or a dismissal, then plays the off animation and hides the object by moving it to the
 * disabled layer. The routine and the Dismiss calls share the static dismissed flag and
 * displayedText. Visibility is judged from the object's layer, not its active state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ActionCallout : MonoBehaviour 
{
	public TextMeshPro textMeshPro;
	public TextMeshPro subtitleText;
	public float readTime = 1.0f;
	public Renderer backgroundRenderer;
	public Animator animator;
	
	[SoundDefinition]
	public Object onSound;
	[SoundDefinition]
	public Object offSound;
	public AnimationClip onAnimation;
	public AnimationClip offAnimation;
	
	private static int onHash = 0;
	private static int offHash = 0;
	
	private static bool dismissed = false;
	private static string displayedText = "";
	
	private static ActionCallout instance;

	public List<UIMenu> calloutActiveMenus;
	
	private Coroutine displayText;

	private static string TranslateActionCalloutText(ActionCalloutText textId) 
	{
		// The key is built from the upper-cased enum name, so a value named Reload looks up
		// "ID_ACTION_CALLOUT_RELOAD".
		return LocalisationManager.GetLocalisedString("ID_ACTION_CALLOUT_" + textId.ToString().ToUpper());
	}
	
	void Awake()
	{
		// Hashes of the clip names are cached so DisplayTextRoutine can play the animator states
		// by hash.
		onHash = Animator.StringToHash(onAnimation.name);
		offHash = Animator.StringToHash(offAnimation.name);
		
		instance = this;
		
		// Starting a level shows the title. Completing, resetting or aborting a level only sets
		// the dismissed flag, so a running callout animates out on its next frame.
		LevelController.onLevelStart2 += ShowLevelTitle;
		LevelController.onLevelComplete += DismissAll;
		LevelController.onLevelReset += DismissAll;
		LevelController.onLevelAbort += DismissAll;

		UIMenuManager.GetInstance().onUIMenuChanged += OnMenuChanged;
	}

	void OnMenuChanged(UIMenu newMenu, UIMenu oldMenu)
	{
		if (!calloutActiveMenus.Contains(newMenu))
		{
			DismissAll();
		}
	}
	
	void ShowLevelTitle()
	{
		if (GameModeController.SelectedMode == GameMode.Survival)
		{
			// The index is shifted by one so the first survival level reads as 1 of N. The text
			// auto-dismisses with a background and two extra seconds of read time.
			DisplayText(LocalisationManager.GetLocalisedString("ID_SURVIVAL_MISSION_TEXT", (GameModeController.GetSurvivalLevelIndex() + 1).ToStringLookup(), GameModeController.GetSurvivalLevelCount().ToStringLookup()), LocalisationManager.GetLocalisedString("ID_SURVIVAL_MISSION_MODE_NAME"), true, true, 2);
		}
		else
		{
			if (LevelController.ShowLevelTitle)
			{
				LevelDefinition.ShowLevelStartNotification();
			}
		}
	}
	
	void OnEnable()
	{
		// Hides by changing the layer instead of deactivating, so the object can still host
		// coroutines started later.
		gameObject.SetLayerRecursively(LayerManager.disabledLayer);
	}
	
	public static void DisplayText(ActionCalloutText actionCalloutTextId, float extraReadTime = 0)
	{
		DisplayText(actionCalloutTextId, "", true, extraReadTime);
	}
	
	public static void DisplayText(ActionCalloutText actionCalloutTextId, bool autoOff, float extraReadTime = 0)
	{
		DisplayText(actionCalloutTextId, "", autoOff, extraReadTime);
	}
	
	public static void DisplayText(ActionCalloutText actionCalloutTextId, string subtitle, bool autoOff, float extraReadTime = 0)
	{
		if(instance == null)
		{
			return;
		}
		
		// Inactive does nothing. Hide stops the routine at once, with no off animation or off
		// sound.
		if (actionCalloutTextId == ActionCalloutText.Inactive)
		{
			return;
		}
		
		if (actionCalloutTextId == ActionCalloutText.Hide)
		{
			instance.StopAllCoroutines();
			instance.gameObject.SetLayerRecursively(LayerManager.disabledLayer);
			return;
		}

		// Every id except Reload gets the background.
		DisplayText(TranslateActionCalloutText(actionCalloutTextId), subtitle, autoOff, actionCalloutTextId != ActionCalloutText.Reload, extraReadTime);
	}

	public static void DisplayText(string actionText, string subtitle, bool autoOff, bool displayBackground, float extraReadTime)
	{
		// Text already on screen is ignored so repeated calls don't restart the animation. Once
		// the callout is hidden, the same text can show again.
		if(displayedText == actionText && instance.gameObject.layer != LayerManager.disabledLayer)
		{
			return;
		}

		if(instance.displayText != null)
		{
			// A new callout replaces the old one mid-animation without playing the old one's off
			// transition.
			instance.StopCoroutine(instance.displayText);
		}
		
		// The subtitle is treated as a localisation key and translated here, while actionText
		// arrives already translated.
		string translatedSubtitle = LocalisationManager.GetLocalisedString(subtitle);

		instance.displayText = instance.StartCoroutine(instance.DisplayTextRoutine(actionText, translatedSubtitle, autoOff, displayBackground, extraReadTime));
	}
	
	public static void DismissAll()
	{
		// This only sets the flag; the running routine notices it on its next frame. If no routine
		// is running, the flag stays set until the next DisplayTextRoutine resets it.
		dismissed = true;
	}
	
	public static void Dismiss(ActionCalloutText actionCalloutTextId)
	{
		if(instance == null || instance.gameObject.layer == LayerManager.disabledLayer)
		{
			return;
		}
		
		string text = TranslateActionCalloutText(actionCalloutTextId);

		// Dismisses only when the named callout is the one showing, so a stale request can't close
		// newer text.
		if(displayedText != text)
		{
			return;
		}
		
		dismissed = true;
	}
	
	public IEnumerator DisplayTextRoutine(string text, string subText, bool autoOff = true, bool displayBackground = true, float extraReadTime = 0.0f)
	{
		// Reset before waiting so an earlier DismissAll doesn't close this new callout at once.
		dismissed = false;
		displayedText = text;
		backgroundRenderer.enabled = displayBackground;
		
		SoundEffectManager.PlayUISound(instance.onSound, null);
		gameObject.SetLayerRecursively(LayerManager.uiLayer);
		
		textMeshPro.text = text;
		subtitleText.text = subText;
		
		animator.Play(onHash, 0, 0.0f);
		
		float delay = 0.0f;
		
		if (autoOff)
		{
			delay = onAnimation.length;
			// For example, a 0.5 s on clip, readTime 1.0 and extraReadTime 2 give about 3.5 s,
			// counted with TimeController.deltaRealtime.
			delay += readTime + extraReadTime;
			while (delay > 0.0f && !dismissed)
			{
				delay -= TimeController.deltaRealtime;
				yield return null;
			}
		}
		else
		{ 
			// Without autoOff, the callout stays until Dismiss or DismissAll sets the flag.
			while (!dismissed)
			{
				yield return null; 
			}
		}
		
		animator.Play(offHash, 0, 0.0f);
		SoundEffectManager.PlayUISound(instance.offSound, null);
		
		//Turn off after transition out has completed
		delay = offAnimation.length;
		// This wait ignores dismissed, so the whole off clip plays before the callout hides.
		while (delay > 0)
		{
			delay -= TimeController.deltaRealtime;
			yield return null;
		}
		
		gameObject.SetLayerRecursively(LayerManager.disabledLayer);
		// Cleared so the duplicate check no longer matches this text.
		displayedText = "";
	}
}
