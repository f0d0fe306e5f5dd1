/*
 * Plays the hero's voice and foley sounds in response to the hero, armour and level events
 * subscribed in Awake. Voice lines share the single audioSource, where a new line starts only if
 * nothing is playing or it is forced. Foley goes through SoundEffectManager as separate instances,
 * so it can overlap voice lines. Clips come from two runtime HeroAudio copies: one rebuilt from
 * the defaults plus armour pieces on each armour change, and one from the defaults plus the
 * current environment.
 */
using UnityEngine;
using UnityEngine.Audio;

public class HeroAudioController : MonoBehaviour
{
	public HeroAudio defaultAudio;
	public HeroAudio defaultEnvironementAudio;

	public AudioSource audioSource;

	HeroAudio costumeAudio;
	HeroAudio environementAudio;

	Hero hero;
	
	public AudioMixerGroup sfxMixer;
	public AudioMixerGroup uiMixer;
	
	#region Unity Methods
	void Awake()
	{
		// A Hero must exist on this object or a parent, or the subscriptions below throw.
		hero = GetComponentInParent<Hero>();
		hero.onGrenadeActivated += OnCatch;
		hero.onGrenadeThrow += OnThrow;
		hero.onJump += OnJump;
		hero.onRoll += OnRoll;
		hero.onFootstep += OnFootstep;
		hero.onLedgeLanding += OnLedgeLanding;
		hero.onTriggerAnimationState += OnMovementStateChanged;
        hero.ArmourController.onLostArmour += OnHurt;
		hero.ArmourController.onArmourChanged += OnArmourChanged;
		hero.onDryFire += OnDryFire;
		hero.onGrenadeProximity += OnGrenadeProximityWarning;

		// These are working copies, so overlays go onto them and the default assets stay available
		// to reset from.
		costumeAudio = gameObject.AddComponent<HeroAudio>();
		costumeAudio.CopyFrom(defaultAudio);

		environementAudio = gameObject.AddComponent<HeroAudio>();
		environementAudio.CopyFrom(defaultEnvironementAudio);

		LevelController.onLevelStart += SetSFXMixer;
		LevelController.onLevelComplete += SetUIMixer;
		LevelController.onLevelAbort += SetUIMixer;
	}

	/// <summary>
	/// The LevelController events are static, so these handlers are removed to stop callbacks
	/// reaching a destroyed component.
	/// </summary>
	void OnDestroy()
	{
		LevelController.onLevelStart -= SetSFXMixer;
		LevelController.onLevelComplete -= SetUIMixer;
		LevelController.onLevelAbort -= SetUIMixer;
	}
	#endregion

	#region Audio Mixers
	void SetSFXMixer()
	{
		audioSource.outputAudioMixerGroup = sfxMixer;
	}

	void SetUIMixer()
	{
		audioSource.outputAudioMixerGroup = uiMixer;
	}
	#endregion

	#region Cached callbacks
	void OnMovementStateChanged(HeroAnimationStates state)
	{
		if (state == HeroAnimationStates.CoverStand)
		{
			PlayVoiceSound(costumeAudio.rest);
		}
	}
	#endregion

	#region Public Play methods
	public void Stop()
	{
		audioSource.Stop();
	}

	#endregion

	public void OnLedgeLanding()
	{
		PlayVoiceSound(costumeAudio.landingHang, true);
	}

	public void OnDryFire()
	{
		if (!audioSource.isPlaying)
		{
			PlayVoiceSound(costumeAudio.reload);
		}
	}

    public void OnGrenadeProximityWarning()
	{
		PlayVoiceSound(costumeAudio.grenade);
	}

	public void OnNewItem()
	{
		PlayVoiceSound(costumeAudio.newItem);
	}

	void OnFootstep(int index)
	{
		PlayFoleySound(costumeAudio.footsteps);
		PlayFoleySound(environementAudio.footsteps);
	}

    public void OnDangerIncoming()
    {
        PlayVoiceSound(costumeAudio.incomming);
    }

	/// <summary>
	/// Unforced lines are dropped while another sound plays on this source. Forced lines stop the
	/// current one first, so death, jump or hurt lines cut in immediately.
	/// </summary>
	public void PlayVoiceSound(Object clipOrDefinition, bool forcePlay = false)
    {
		if (!audioSource.isPlaying | forcePlay)
		{
			audioSource.Stop();
			audioSource.Play(clipOrDefinition);
		}
    }

    /// <summary>
    /// volumeScale multiplies the volume of the spawned instance. Scaling is skipped when Play
    /// returns null.
    /// </summary>
    public void PlayFoleySound(Object clipOrDefinition, float volumeScale = 1.0f)
    {
		SoundEffectInstance effect = SoundEffectManager.Play(clipOrDefinition, gameObject);
		if (effect != null)
		{
			effect.AudioSource.volume *= volumeScale;
		}
	}

	#region Triggered via UMecanim Behaviours
	public void OnJump()
	{
		PlayVoiceSound(costumeAudio.jump, true);
		PlayFoleySound(costumeAudio.jumpFoley);
	}

	public void OnCatch()
	{
		PlayFoleySound(costumeAudio.catchItemFoley);
	}

	public void OnThrow()
	{
		PlayFoleySound(costumeAudio.thrown);
	}

	public void OnRoll()
	{
		PlayVoiceSound(costumeAudio.roll, true);
	}

    public void OnHurt()
	{
		PlayVoiceSound(costumeAudio.hurt, true);
	}

	public void OnScream()
	{
		PlayVoiceSound(costumeAudio.deathFall, true);
	}

	public void OnSurprise()
	{
		PlayVoiceSound(costumeAudio.surprise, true);
	}

	public void OnEffort()
	{
		PlayVoiceSound(costumeAudio.jump, true);
	}

	public void OnChickens()
	{
		PlayVoiceSound(costumeAudio.chickens, true);
	}

	/// <summary>
	/// The landing speed maps to a volume scale clamped to 0..1. For example, a velocity of -5
	/// gives 0.5, and -15 gives 1.
	/// </summary>
	public void OnLanded(float verticalVelocity)
	{
		PlayFoleySound(environementAudio.landing, Mathf.InverseLerp(0.0f, 10.0f, Mathf.Abs(verticalVelocity)));
	}
	#endregion

	#region Triggered via State Machine
	public void PlayAnimationStateSound(AnimationStateSound soundId)
	{
		// costumeAudio is only created in Awake, so nothing is played outside play mode. Ids not
		// listed below play nothing.
		if (!Application.isPlaying) { return; }

		switch (soundId)
		{
			case AnimationStateSound.Roll:
				PlayFoleySound(costumeAudio.rollFoley);
				break;
			case AnimationStateSound.Hang:
				PlayFoleySound(costumeAudio.hangFoley);
				break;
			case AnimationStateSound.Climb:
				PlayVoiceSound(costumeAudio.climb, true);
				break;
			case AnimationStateSound.Revive:
				PlayVoiceSound(costumeAudio.newItem);
				break;
			case AnimationStateSound.Death:
				PlayVoiceSound(costumeAudio.death, true);
				break;
			case AnimationStateSound.DeathFall:
				PlayVoiceSound(costumeAudio.deathFall, true);
				break;
			case AnimationStateSound.DeathExplode:
				PlayVoiceSound(costumeAudio.deathExplode, true);
				break;
			case AnimationStateSound.NewItem:
				PlayVoiceSound(costumeAudio.newItem, true);
				break;
			case AnimationStateSound.Surprise:
				PlayVoiceSound(costumeAudio.surprise, true);
				break;
		}
	}
	#endregion

	#region Apply Costume/Armour
	/// <summary>
	/// Resets to the defaults, then overlays each armour piece in array order, so later pieces win
	/// where they set the same sounds. Empty slots and pieces without audio are skipped.
	/// </summary>
	void OnArmourChanged()
	{
		costumeAudio.CopyFrom(defaultAudio);
		ArmourPiece[] armourPieces = hero.ArmourController.ArmourPieces;
		for (int i = 0; i < armourPieces.Length; i++)
		{
			if (armourPieces[i] == null || armourPieces[i].heroAudio == null)
				continue;

			costumeAudio.CopyNonNullFrom(armourPieces[i].heroAudio);
		}
	}

	/// <summary>
	/// The reset comes first so that sounds from a previous environment do not carry over.
	/// </summary>
	public void SetEnvironmentAudio(HeroAudio newEnvironementAudio)
	{
		environementAudio.CopyFrom(defaultEnvironementAudio);

		environementAudio.CopyNonNullFrom(newEnvironementAudio);
	}
	#endregion
}
