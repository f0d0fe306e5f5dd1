/*
 * Drives the title screen. Menu transition events hold off random lightning strikes, and the logo
 * impact restarts them and sets the music theme. Each frame counts the lightning timer down and
 * blinks the start indicator.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public AudioClip logoImpactSound;
    public AudioTheme audioTheme;
    public SoundEffectDefinition transitionOffEffect;
    public SoundEffectDefinition lightningStrikeSoundEffect;
    public LightningBolt lightningEffect;
    public GameObject screenFlashEffect;
    public MinMaxValue lightningInterval;
    public MinMaxValue lightningArc;
	public GameObject startGameIndicator;
    public GameObject moreGameButton;
    float blinkTime = 0f;

    float nextLightningTimer = 0f;

    public void LogoImpact()
    {
        // Uses the shortest interval so the first strike comes soon after the logo lands,
        // replacing the 100 second hold set by the transition handlers.
        nextLightningTimer = lightningInterval.Min;

        // Play impact sound
        UIMenuManager.PlayUISound(logoImpactSound);

        AudioTheme.ApplyNewTheme(audioTheme);
        AudioTheme.SetNewTheme(audioTheme);
        AudioMixerController.RestoreMusicMixerVolumeStatic(0f);

        // Check for beach level completion (i.e. kick Lars was finished)
        var highestLevel = LevelController.GetHighestUnlockedLevelIncludingCutScene();
        // Unlocking the same id right after means this popup appears only once per save.
        if (highestLevel.sceneIndex >= SceneHelper.Index(Scene.Beach02)
            && !UnlockablesManager.IsUnlocked("TUTORIAL_GAME_COMPLETE"))
        {
            TutorialManager.MarkTutorialComplete("TUTORIAL_GAME_COMPLETE");
            UnlockablesManager.Unlock("TUTORIAL_GAME_COMPLETE");
            GenericPopup.GetInstance().ShowPopupAndTranslate("ID_GAME_COMPLETE_MESSAGE", "", null, "ID_GAME_COMPLETE_BUTTON");
        }
    }

    void Awake()
    {
        GetComponent<UIMenu>().onActivated += OnTransitionOn;
        GetComponent<UIMenu>().onTransitionOff += OnTransitionOff;

        string channelCode = Yodo1U3dUtils.GetPublishChannelCode();
        if (moreGameButton != null)
        {
			// Only this publish channel shows the more-games button; any other code, including
			// null, hides it.
			if (channelCode == "OPPO01") 
			{
				moreGameButton.SetActive(true);
			} 
			else 
			{
				moreGameButton.SetActive(false);
			}
        }
    }

    void OnTransitionOn(UIMenuManager.TransitionType transitionType)
    {
        blinkTime = 0f;
        AudioController.GetInstance().musicSource.FadeOut();
        // A long delay keeps lightning from firing while the menu comes on, until LogoImpact
        // resets the timer.
        nextLightningTimer = 100f;
    }

    void OnTransitionOff(UIMenuManager.TransitionType transitionType)
    {
        nextLightningTimer = 100f;
        if (transitionOffEffect != null)
        {
            SoundEffectManager.PlayUISound(transitionOffEffect.SelectClip());
        }
    }

    void Update()
    {
        nextLightningTimer -= Time.deltaTime;
        if (nextLightningTimer <= 0f)
        {
            nextLightningTimer = lightningInterval.RandomRange();

            int numberToSpawn = 1;
            // Even odds of one or two bolts per strike, with a sound for each bolt and one screen
            // flash per strike.
            if (UnityEngine.Random.value > 0.5f)
            {
                numberToSpawn = 2;
            }

            for (int i = 0; i < numberToSpawn; i++)
            {
                LightningBolt lightning = ObjectPoolManager.InstantiatePooled(lightningEffect, transform.position, Quaternion.identity);
                // Each bolt's direction is an 8-unit upward vector rotated about z by a random
                // angle from the arc range.
                lightning.StartLightningEffect(Quaternion.Euler(0f, 0f, lightningArc.RandomRange()) * new Vector3(0f, 8f, 0f));
                SoundEffectManager.PlayUISound((Object)lightningStrikeSoundEffect, gameObject);
            }
            ObjectPoolManager.InstantiatePooled(screenFlashEffect, transform.position, Quaternion.identity);
        }

        float period = 1.0f;
        if (!UIMenuManager.GetInstance().Transitioning)
        {
            blinkTime += TimeController.deltaRealtime;
        }
		// Visible for the first half of each one-second period: blinkTime 1.3 wraps to 0.3 and
		// shows, while 1.7 wraps to 0.7 and hides. It stays hidden throughout transitions.
		bool shouldBeActive = !UIMenuManager.GetInstance().Transitioning && Mathf.Repeat(blinkTime, period) < period * 0.5f;
		if (startGameIndicator.activeSelf != shouldBeActive)
		{
			startGameIndicator.SetActive(shouldBeActive);
		}
    }
}
