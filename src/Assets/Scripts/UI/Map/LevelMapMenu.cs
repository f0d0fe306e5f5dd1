using UnityEngine;
using TMPro;

public class LevelMapMenu : MonoBehaviour
{
	public TextMeshPro levelMedalCounter;
	bool started;

    void OnDisable()
	{
		GetComponent<UIMenu>().onTransitionOff -= OnTransitionOff;
		AudioMixerController.RestoreMusicMixerVolumeStatic(1.0f);
	}

	void OnTransitionOff(UIMenuManager.TransitionType transition)
	{
		AudioMixerController.RestoreMusicMixerVolumeStatic(1.0f);
	}

    void Start()
	{
		started = true;
		OnEnable();
	}

    void OnEnable()
    {
		if(!started)
		{
			return;
		}
		GetComponent<UIMenu>().onTransitionOff += OnTransitionOff;

		// ensure we aren't in podium mode
		GameModeController.SelectedMode = GameMode.Story;
		
		//Reinitialize the podium asset bundle to the 'Map flash back' state.
		PodiumMenuBackground.SetMapState();

		if (AdManager.CanShowUserInterstitial())
		{
			// request an interstitial to be shown on the animator
			AdManager.RequestInterstitial("StartLevelPlacement");
		}

		AudioMixerController.SetMusicMixerVolumeStatic(-7f, 1f);

		levelMedalCounter.SetText(LevelController.GetMedalEarnedCount().ToString());
    }
}
