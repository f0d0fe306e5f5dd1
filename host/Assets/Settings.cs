// The host's settings assets: language (J25), sound and music (J26), graphics and performance (J27).
// Spawned at boot: the LocalisationManager with the string tables of src/Resources/Localisation, and the
// AudioController prefab (music, ambience, volume control, the sound effect pool, the mixer and its controllers, the
// default music theme). The menu scene and each level scene hold an AudioTheme; each level scene holds its lighting.
// Popups: "SettingsPopup", "SettingsPopupInGame" (music, graphics quality, battery saver, language) and "LanguagePopup".
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

public static class SettingsAssets
{
	// The languages of the build, one string table each in src/Resources/Localisation (the table's name is its code).
	public static readonly string[] Languages = { "en_GB", "en_US" };

	// The game's mixer asset: its exposed parameters with the values it is loaded with.
	public static AudioMixer Mixer(AudioMixer mixer = null)
	{
		mixer = mixer ?? new AudioMixer("MajorMayhemMixer") { acceptUndeclaredParameters = false };
		mixer.DeclareParameter("SFXVolume", 0f).DeclareParameter("LevelSFXVolume", 0f).DeclareParameter("MusicVolume", 0f)
			.DeclareParameter("LowPassFrequency", 22000f).DeclareParameter("TimeScale", 1f).DeclareParameter("HeroTimeScale", 1f);
		return mixer;
	}

	static void AddTo(GameAssets.Catalog c)
	{
		BootAssets.Persistent(c, "LocalisationManager", BuildLocalisation);
		BootAssets.Persistent(c, "AudioController", BuildAudio);
		c.menuScene.Add(BuildMenuScene);
		c.levelScene.Add(BuildLevel);
		c.popups.Add(SettingsPopup("SettingsPopup"));
		c.popups.Add(SettingsPopup("SettingsPopupInGame"));
		c.popups.Add(Popup("LanguagePopup", BuildLanguagePopup));
		// The project's quality levels, the three the game's strings name (ID_QUALITY_LEVEL_0..2).
		c.processStart.Add(() => Engine.SetQualityNames("Low", "Medium", "High"));
	}

	static TextAsset Table(string name)
	{
		return Resources.Load<TextAsset>("Localisation/" + name);
	}

	static void BuildLocalisation(GameObject go)
	{
		var manager = go.AddComponent<LocalisationManager>();
		manager.globalStringsAsset = Table("GlobalStrings");
		manager.defaultLanguageAsset = Table(Languages[0]);
		foreach (var code in Languages)
		{
			manager.languages.Add(new LocalisationManager.LanguageDefinition
			{
				characterSet = LocalisationManager.AlphabetType.Latin,
				languageCode = code,
				defaultForLanguage = code == Languages[0] ? "en" : "",
				languageAsset = Table(code),
			});
		}
	}

	static void BuildAudio(GameObject go)
	{
		var mixer = Mixer();
		var sfx = mixer.AddGroup("SFX");
		var controller = go.AddComponent<AudioController>();

		var settings = GameAssets.Add<SoundEffectDefinition>("DefaultAudioSourceSettings", go.transform);
		settings.audioMixerGroup = sfx;
		settings.clips = new List<AudioClip>();
		settings.simaltaniousSounds = new SoundEffectDefinition[0];
		controller.defaultAudioSourceSettings = settings;

		var music = GameAssets.Add<MusicController>("Music", go.transform);
		music.musicSource = music.gameObject.AddComponent<AudioSource>();
		music.oneShotSoundSource = music.gameObject.AddComponent<AudioSource>();
		music.musicSource.playOnAwake = music.oneShotSoundSource.playOnAwake = false;
		music.musicSource.outputAudioMixerGroup = music.oneShotSoundSource.outputAudioMixerGroup = mixer.AddGroup("Music");
		music.fadeInLength = 1f;
		music.ignoreActivatedClips = new AudioClip[0];
		controller.musicSource = music;

		var ambient = GameAssets.Add<AmbientSoundController>("Ambience", go.transform);
		ambient.audioSource = ambient.gameObject.AddComponent<AudioSource>();
		ambient.audioSource.playOnAwake = false;
		ambient.audioSource.loop = true;
		controller.ambientSource = ambient;

		controller.volumeControl = go.AddComponent<AudioVolumeControl>();
		controller.volumeControl.mixer = mixer;

		var effects = go.AddComponent<SoundEffectManager>();
		effects.AudioSource2D = go.AddComponent<AudioSource>();
		effects.AudioSource2D.playOnAwake = false;

		var mixerController = go.AddComponent<AudioMixerController>();
		mixerController.mixer = mixer;
		mixerController.defaultSoundEffectGroup = sfx;
		go.AddComponent<AudioTimeScale>().mixer = mixer;

		// The default theme (the armoury music) that aborting a mission returns to.
		var theme = Theme("DefaultAudioTheme", GameAssets.Sound("ArmouryTheme", 60f), null, 0f, go.transform);
		theme.autoPlay = false;
		theme.defaultMusicTheme = false;
		theme.defaultTheme = theme;
	}

	static AudioTheme Theme(string name, AudioClip music, AudioClip ambience, float musicBalance, Transform parent = null)
	{
		var theme = GameAssets.Add<AudioTheme>(name, parent);
		theme.musicThemes = new[] { music };
		theme.ambientSound = ambience;
		theme.musicBalance = musicBalance;
		theme.autoPlay = true;
		theme.defaultMusicTheme = true;
		return theme;
	}

	static void BuildMenuScene()
	{
		Theme("MenuAudioTheme", GameAssets.Sound("ArmouryTheme", 60f), null, 0f);
		var counter = GameAssets.Add<FrameCounter>("FrameCounter");
		counter.text = GameAssets.Text("Text", counter.transform);
	}

	static void BuildLevel(LevelDefinition level)
	{
		string world = level != null ? level.world.ToString() : "None";
		Theme("LevelAudioTheme", GameAssets.Sound(world + "Theme", 90f), GameAssets.Sound(world + "Ambience", 20f), -3f);

		var lighting = GameAssets.Add<LightingSettings>("LightingSettings");
		lighting.rimLight = new Texture2D(64, 1) { name = "RimLight" };
		lighting.heroRimLight = new Texture2D(64, 1) { name = "HeroRimLight" };
		lighting.ambientLight = new Color(0.75f, 0.8f, 0.9f, 1f);
		lighting.fogColour = new Color(0.6f, 0.75f, 0.9f, 1f);
		GameAssets.Add<LightingController>("LightingController");
	}

	// A popup as UIPopupMananger shows it: a UIMenu with a SimplePopup around a bubble background and a dismiss button.
	public static GameObject Popup(string name, System.Action<GameObject, Transform> build)
	{
		return GameAssets.Menu(name, go =>
		{
			var popup = go.AddComponent<SimplePopup>();
			popup.background = GameAssets.Add<StretchyBubbleBackground>("Background", go.transform);
			GameAssets.Object("Bubble", popup.background.transform, typeof(MeshFilter), typeof(MeshRenderer));
			popup.background.content = GameAssets.Object("Content", go.transform).transform;
			popup.dismissButton = GameAssets.Object("DismissButton", go.transform);
			popup.heading = GameAssets.Text("Heading", go.transform);
			build(go, popup.background.content);
		});
	}

	static TextMeshPro Label(string name, Transform parent, string stringId)
	{
		var text = GameAssets.Text(name, parent);
		text.gameObject.AddComponent<LocalisedTextMeshPro>().stringID = stringId;
		return text;
	}

	static GameObject SettingsPopup(string name)
	{
		return Popup(name, (go, content) =>
		{
			go.GetComponent<SimplePopup>().heading.gameObject.AddComponent<LocalisedTextMeshPro>().stringID = "ID_SETTINGS";

			var music = GameAssets.Add<UIMusicMuteToggle>("MusicToggle", content);
			Label("Heading", music.transform, "ID_MUSIC_VOLUME_HEADING");
			music.unmuteState = GameAssets.Object("Unmuted", music.transform);
			music.muteState = GameAssets.Object("Muted", music.transform);

			var quality = GameAssets.Add<UIGraphicsQualityToggle>("GraphicsToggle", content);
			Label("Heading", quality.transform, "ID_GRAPHICS");
			quality.leftArrow = GameAssets.Object("LowerQuality", quality.transform);
			quality.rightArrow = GameAssets.Object("RaiseQuality", quality.transform);
			quality.qualityName = GameAssets.Text("QualityName", quality.transform);

			var battery = GameAssets.Add<UIBatterySaverToggle>("BatterySaverToggle", content);
			Label("Heading", battery.transform, "ID_BATTERY_SAVER");
			battery.saverOn = GameAssets.Object("On", battery.transform);
			battery.saverOff = GameAssets.Object("Off", battery.transform);

			// Its button calls MMUIHelpers.DisplayLanguagePopup.
			Label("LanguageButton", content, "ID_LANGUAGE").gameObject.AddComponent<MMUIHelpers>();
		});
	}

	static void BuildLanguagePopup(GameObject go, Transform content)
	{
		go.AddComponent<LanguagePopup>();
		go.GetComponent<SimplePopup>().heading.gameObject.AddComponent<LocalisedTextMeshPro>().stringID = "ID_LANGUAGE";
		foreach (var code in Languages)
		{
			var button = GameAssets.Add<LanguageButton>(code, content);
			button.language = Table(code);
			button.selected = GameAssets.Object("Selected", button.transform);
			button.notSelected = GameAssets.Object("NotSelected", button.transform);
			button.buttonText = GameAssets.Text("Name", button.transform);
		}
	}
}
