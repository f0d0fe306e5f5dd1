// Sound and music through the AudioController prefab spawned at boot, the scenes' AudioThemes and the settings popup.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test boots the game with its persistent AudioController, then drives sounds, themes and
/// settings through frame steps and checks the pooled voices and the mixer's exposed parameters.
/// </summary>
public class SoundTests : GameTest
{
	// A point in front of the level's camera, where on-screen sounds play at full volume.
	static Vector3 OnScreen()
	{
		// Both null checks let this run before a level has a hero camera, and the point then falls
		// back to the world origin.
		var camera = HeroCamera.Instance != null ? HeroCamera.Instance.cameraNode.transform : null;
		return camera != null ? camera.position + camera.forward * 10f : Vector3.zero;
	}

	/// <summary>
	/// xUnit makes a new instance for each test, so the mixer of the persistent AudioController
	/// prefab is handed to the settings before every test.
	/// </summary>
	public SoundTests()
	{
		// A new process loads the mixer asset afresh.
		SettingsAssets.Mixer(GameAssets.Assets.persistent.Find(p => p.prefab.name == "AudioController").prefab.GetComponent<AudioMixerController>().mixer);
	}

	/// <summary>
	/// Two 2-second clips, named name + "01" and name + "02" and picked in turn, let a test tell
	/// from the clip name which play a voice serves; steal decides what a play beyond voiceLimit
	/// does.
	/// </summary>
	static SoundEffectDefinition Definition(string name, StealBehaviour steal, int voiceLimit, bool loop = false)
	{
		return GameAssets.Prefab(name, go =>
		{
			var definition = go.AddComponent<SoundEffectDefinition>();
			definition.clips = new List<AudioClip> { GameAssets.Sound(name + "01", 2f), GameAssets.Sound(name + "02", 2f) };
			definition.clipSelectionMethod = ClipSelectionType.Sequential;
			definition.simaltaniousSounds = new SoundEffectDefinition[0];
			definition.steal = steal;
			definition.voiceLimit = voiceLimit;
			definition.loop = loop;
			definition.attachType = AttachType.Attached;
		}).GetComponent<SoundEffectDefinition>();
	}

	static AudioMixerController MixerController()
	{
		return AudioController.GetInstance().GetComponent<AudioMixerController>();
	}

	/// <summary>
	/// Reads one exposed parameter of the live controller's mixer by name, for the mixer test to
	/// compare after each change.
	/// </summary>
	static float Mixer(string parameter)
	{
		MixerController().mixer.GetFloat(parameter, out float value);
		return value;
	}

	[Fact]
	public void SoundsPlayFromThePoolUpToTheirVoiceLimitThenStealTheOldest()
	{
		Boot(4f);
		var shot = Definition("Shot", StealBehaviour.Oldest, 2);
		var first = SoundEffectManager.Play(shot);
		// A second play of the same definition in the same frame returns null even though only one
		// of two voices is busy; after a step it gets its own voice.
		Assert.Null(SoundEffectManager.Play(shot));
		Engine.Step();
		var second = SoundEffectManager.Play(shot);
		Engine.Step();
		Assert.NotSame(first, second);
		Assert.True(first.IsPlaying && second.IsPlaying);
		// Sequential selection gives the second voice the second clip.
		Assert.Equal("Shot02", second.AudioSource.clip.name);
		Assert.Same(AudioController.GetInstance().transform, first.transform.parent);
		Assert.Equal(AudioController.DefaultAudioSourceSettings.audioMixerGroup, first.Output);

		Engine.Run(0.5f);
		// After 0.5 s of 2 s clips both voices are still busy, so Oldest steals the first voice,
		// restarts it at time 0 and moves the sequence on from clip 02 back to clip 01.
		Assert.Same(first, SoundEffectManager.Play(shot));
		Assert.Equal(0f, first.AudioSource.time);
		Assert.Equal("Shot01", first.AudioSource.clip.name);

		var alarm = Definition("Alarm", StealBehaviour.DoNotPlay, 1);
		Assert.NotNull(SoundEffectManager.Play(alarm));
		Engine.Step();
		// DoNotPlay with a limit of 1 refuses any play while the one voice still sounds.
		Assert.Null(SoundEffectManager.Play(alarm));

		// 2.5 s outlasts every 2 s clip, so all voices have ended and the alarm can play again.
		Engine.Run(2.5f);
		Assert.False(first.IsActive || second.IsActive);
		Assert.NotNull(SoundEffectManager.Play(alarm));

		var explosion = Definition("Explosion", StealBehaviour.Oldest, 2);
		explosion.simaltaniousSounds = new[] { Definition("Debris", StealBehaviour.Oldest, 2) };
		var layered = SoundEffectManager.Play(explosion);
		// The layer plays on a second source of the same instance, with the debris at index 1.
		Assert.Equal(2, layered.activeAudioSourceCount);
		Assert.Equal("Debris01", layered.AudioSources[1].clip.name);
		Assert.True(layered.AudioSources[1].isPlaying);

		var engine = Object.Instantiate(GameAssets.Prefab("EngineSound", go =>
		{
			var effect = go.AddComponent<SoundEffect>();
			effect.soundEffectDefinition = Definition("Engine", StealBehaviour.Oldest, 1, true);
			effect.playWhen = PlayWhen.OnEnable;
		}), OnScreen(), Quaternion.identity).GetComponent<SoundEffect>();
		Engine.Step();
		var loop = engine.soundEffectInstance;
		Assert.True(loop.IsPlaying && loop.AudioSource.loop);
		// A blend time of zero reaches the target volume on the next step.
		engine.BlendVolume(0.25f, 0f);
		Engine.Step();
		Assert.Equal(0.25f, loop.Volume);
		// Three seconds outlast the 2 s clip, so an instance that is still playing shows that the
		// loop flag holds.
		Engine.Run(3f);
		Assert.True(loop.IsPlaying);
		// Disabling the owner stops its instance at once, with no frame step in between.
		engine.gameObject.SetActive(false);
		Assert.False(loop.IsPlaying);
	}

	[Fact]
	public void MusicFadesFromOneThemeToTheNext()
	{
		Boot(12f);
		var music = AudioController.GetInstance().musicSource;
		Assert.Equal("NoneTheme", music.CurrentTrack.name);
		Assert.True(music.musicSource.isPlaying);
		Assert.Equal(1f, music.musicSource.volume);

		var themePrefab = GameAssets.Prefab("BossTheme", go =>
		{
			var theme = go.AddComponent<AudioTheme>();
			theme.musicThemes = new[] { GameAssets.Sound("BossMusic", 30f) };
			theme.autoPlay = true;
			theme.musicBalance = -5f;
		});
		Object.Instantiate(themePrefab);
		Engine.Run(1f);
		// One second in, the old track is still current and fading, its volume between 0.4 and
		// 0.8; by three seconds the boss track has taken over, and by 4.5 s it is back at full
		// volume.
		Assert.Equal("NoneTheme", music.CurrentTrack.name);
		Assert.InRange(music.musicSource.volume, 0.4f, 0.8f);
		Engine.Run(2f);
		Assert.Equal("BossMusic", music.CurrentTrack.name);
		Engine.Run(1.5f);
		Assert.Equal(1f, music.musicSource.volume);
		// The theme's musicBalance of -5 is written to the MusicVolume parameter.
		Assert.Equal(-5f, Mixer("MusicVolume"));
	}

	[Fact]
	public void MutingMusicStopsItStartsTheAmbienceAndIsRememberedAfterARestart()
	{
		Boot(12f);
		var toggle = SimplePopup.GetInstance("SettingsPopup").Show().GetComponentInChildren<UIMusicMuteToggle>();
		Engine.Run(0.5f);
		Assert.True(toggle.unmuteState.activeSelf);

		Touches.Press(toggle);
		AudioVolumeControl.GetInstance().MuteSFX(true);
		Engine.Run(2f);
		// The toggle press sets the music mute and MuteSFX sets the effects mute; two seconds let
		// both states settle.
		Assert.True(toggle.muteState.activeSelf && !toggle.unmuteState.activeSelf);
		var audio = AudioController.GetInstance();
		Assert.False(audio.musicSource.musicSource.isPlaying);
		// Muting music switches the ambient source on rather than silencing all background sound.
		Assert.Equal("NoneAmbience", audio.ambientSource.audioSource.clip.name);
		Assert.True(audio.ambientSource.audioSource.isPlaying);
		Assert.Equal(-80f, Mixer("SFXVolume"));

		// Both mutes come back from the save after the restart, so the music stays stopped at
		// boot.
		Restart();
		Boot(12f);
		audio = AudioController.GetInstance();
		Assert.True(AudioVolumeControl.GetInstance().GetMuteMusic());
		Assert.False(audio.musicSource.musicSource.isPlaying);
		Assert.Equal(-80f, Mixer("SFXVolume"));

		AudioVolumeControl.GetInstance().ToggleMusicMute();
		Engine.Run(3f);
		Assert.True(audio.musicSource.musicSource.isPlaying);
		Assert.False(audio.ambientSource.audioSource.isPlaying);
	}

	[Fact]
	public void TheMixerFollowsTheLevelPauseSlowMotionAndTheLowPassEffect()
	{
		Boot(4f);
		LevelController.onLevelStart();
		Engine.Run(1.2f);
		Assert.Equal(0f, Mixer("LevelSFXVolume"));
		LevelController.onLevelComplete();
		Engine.Run(0.5f);
		// Level completion fades LevelSFXVolume: half a second in it sits between -60 and -20, and
		// 1.2 s in it reaches -80.
		Assert.InRange(Mixer("LevelSFXVolume"), -60f, -20f);
		Engine.Run(0.7f);
		Assert.Equal(-80f, Mixer("LevelSFXVolume"));
		LevelController.onLevelStart();

		TimeController.PauseStatic(true);
		Engine.Step();
		Assert.Equal(-80f, Mixer("LevelSFXVolume"));
		// Pausing silences level effects within one step but leaves the mixer's TimeScale at 1.
		Assert.Equal(1f, Mixer("TimeScale"));
		TimeController.UnpauseStatic(true);
		Engine.Run(1.2f);
		Assert.Equal(0f, Mixer("LevelSFXVolume"));

		TimeController.TimeScale = 0.5f;
		Engine.Step();
		// At half game speed the hero's parameter reads 0.75, not 0.5.
		Assert.Equal(0.75f, Mixer("HeroTimeScale"));
		TimeController.TimeScale = 1f;

		TimeController.BlendToTimeScale(0.3f);
		Engine.Run(0.6f);
		// Slowing to 0.3 closes the low-pass to 800 within 0.6 s, and returning to full speed
		// opens it to 22000 in one step.
		Assert.Equal(800f, Mixer("LowPassFrequency"));
		TimeController.BlendToTimeScale(1f);
		Engine.Step();
		Assert.Equal(22000f, Mixer("LowPassFrequency"));
	}
}
