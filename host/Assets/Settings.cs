// The host's settings assets: language, sound and music, graphics and performance.
// Spawned at boot: the LocalisationManager with the string tables of src/Resources/Localisation, and the
// AudioController prefab (music, ambience, volume control, the sound effect pool, the mixer and its controllers, the
// default music theme). The menu scene and each level scene hold an AudioTheme; each level scene holds its lighting.
// Popups (MenuAssets' SimplePopups): "SettingsPopup", "SettingsPopupInGame" (buttons for music, graphics quality, battery
// saver, and the language, account and support popups), "LanguagePopup" (a button per language) and a plain "AccountPopup".
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Registers the settings pieces with the game's asset catalog. AddTo adds two boot-persistent
/// builders (localisation and audio), a builder for the menu scene and one for each level, and four
/// popups, and names the quality levels at process start. The localisation manager and the language
/// popup both walk Languages, and Table loads each table by its code, so a new code needs a
/// matching table under Localisation. BuildAudio makes one mixer through Mixer and hands that same
/// instance to the volume control, the mixer controller and the time scale, with SFX and Music
/// groups under it. Theme makes an AudioTheme that autoplays and is marked default, and the boot
/// audio turns both off for its own theme.
/// </summary>
public static class SettingsAssets
{
	// The languages of the build, one string table each in src/Resources/Localisation (the table's name is its code).
	public static readonly string[] Languages = { "en_GB", "en_US" };

	// The game's mixer asset: its exposed parameters with the values it is loaded with.
	public static AudioMixer Mixer(AudioMixer mixer = null)
	{
		// A mixer that is passed in is reused, so the declarations below are added to it; a new
		// named mixer is made only when the argument is null.
		mixer = mixer ?? new AudioMixer("MajorMayhemMixer") { acceptUndeclaredParameters = false };
		// Each call returns the mixer so the calls chain; the three volumes start at 0, the
		// low-pass frequency at 22000 and both time scales at 1.
		mixer.DeclareParameter("SFXVolume", 0f).DeclareParameter("LevelSFXVolume", 0f).DeclareParameter("MusicVolume", 0f)
			.DeclareParameter("LowPassFrequency", 22000f).DeclareParameter("TimeScale", 1f).DeclareParameter("HeroTimeScale", 1f);
		return mixer;
	}

	static void AddTo(GameAssets.Catalog c)
	{
		// The localisation and audio objects are built by builder callbacks instead of being set
		// up here.
		BootAssets.Persistent(c, "LocalisationManager", BuildLocalisation);
		BootAssets.Persistent(c, "AudioController", BuildAudio);
		c.menuScene.Add(BuildMenuScene);
		c.levelScene.Add(BuildLevel);
		// Both settings popups come from the same builder and differ only in their names.
		c.popups.Add(SettingsPopup("SettingsPopup"));
		c.popups.Add(SettingsPopup("SettingsPopupInGame"));
		c.popups.Add(MenuAssets.SimplePopup("LanguagePopup", BuildLanguagePopup));
		// The empty content builder leaves AccountPopup as just the bare popup that SimplePopup
		// makes.
		c.popups.Add(MenuAssets.SimplePopup("AccountPopup", (go, content) => { }));
		// The project's quality levels, the three the game's strings name (ID_QUALITY_LEVEL_0..2).
		c.processStart.Add(() => Engine.SetQualityNames("Low", "Medium", "High"));
	}

	static TextAsset Table(string name)
	{
		// Resources.Load returns null when there is no TextAsset of that name under Localisation,
		// and callers store the result as it is.
		return Resources.Load<TextAsset>("Localisation/" + name);
	}

	static void BuildLocalisation(GameObject go)
	{
		var manager = go.AddComponent<LocalisationManager>();
		manager.globalStringsAsset = Table("GlobalStrings");
		// The first language serves as the fallback asset and is also the only one tagged "en":
		// en_GB gets "en", and en_US gets an empty string.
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
		// A single mixer is created here, and every audio component below that takes a mixer
		// receives this same instance.
		var mixer = Mixer();
		// The SFX group is shared by the default source settings and the mixer controller's
		// default sound effect group.
		var sfx = mixer.AddGroup("SFX");
		var controller = go.AddComponent<AudioController>();

		// The default source settings start with no clips and no simultaneous sounds, and they
		// route through the SFX group.
		var settings = GameAssets.Add<SoundEffectDefinition>("DefaultAudioSourceSettings", go.transform);
		settings.audioMixerGroup = sfx;
		settings.clips = new List<AudioClip>();
		settings.simaltaniousSounds = new SoundEffectDefinition[0];
		controller.defaultAudioSourceSettings = settings;

		var music = GameAssets.Add<MusicController>("Music", go.transform);
		music.musicSource = music.gameObject.AddComponent<AudioSource>();
		music.oneShotSoundSource = music.gameObject.AddComponent<AudioSource>();
		music.musicSource.playOnAwake = music.oneShotSoundSource.playOnAwake = false;
		// The chained assignment calls AddGroup only once, so the music source and the one-shot
		// source share a single Music group.
		music.musicSource.outputAudioMixerGroup = music.oneShotSoundSource.outputAudioMixerGroup = mixer.AddGroup("Music");
		music.fadeInLength = 1f;
		music.ignoreActivatedClips = new AudioClip[0];
		controller.musicSource = music;

		// The ambience source loops, and no mixer group is set on it here.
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
		// AudioTimeScale is given the same mixer that declares TimeScale and HeroTimeScale.
		go.AddComponent<AudioTimeScale>().mixer = mixer;

		// The default theme (the armoury music) that aborting a mission returns to.
		var theme = Theme("DefaultAudioTheme", GameAssets.Sound("ArmouryTheme", 60f), null, 0f, go.transform);
		// These three lines override Theme's defaults, so the boot theme neither autoplays nor
		// counts as a default music theme.
		theme.autoPlay = false;
		theme.defaultMusicTheme = false;
		// The default theme points to itself.
		theme.defaultTheme = theme;
	}

	/// <summary>
	/// Gives the theme a single music clip, an optional ambience clip (null is allowed) and a music
	/// balance; callers turn off autoPlay or defaultMusicTheme when they don't want them.
	/// </summary>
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
		// The menu uses the same ArmouryTheme clip as the boot default theme, with a balance of 0
		// and no ambience.
		Theme("MenuAudioTheme", GameAssets.Sound("ArmouryTheme", 60f), null, 0f);
		var counter = GameAssets.Add<FrameCounter>("FrameCounter");
		counter.text = GameAssets.Text("Text", counter.transform);
	}

	static void BuildLevel(LevelDefinition level)
	{
		// A null level gives "None", so the clips requested become "NoneTheme" and "NoneAmbience".
		string world = level != null ? level.world.ToString() : "None";
		// The clip names are made from the world's name, and the music balance is -3 where the
		// menu uses 0.
		Theme("LevelAudioTheme", GameAssets.Sound(world + "Theme", 90f), GameAssets.Sound(world + "Ambience", 20f), -3f);

		var lighting = GameAssets.Add<LightingSettings>("LightingSettings");
		// Both rim lights are blank 64×1 textures, and nothing in this file fills in their pixels.
		lighting.rimLight = new Texture2D(64, 1) { name = "RimLight" };
		lighting.heroRimLight = new Texture2D(64, 1) { name = "HeroRimLight" };
		lighting.ambientLight = new Color(0.75f, 0.8f, 0.9f, 1f);
		lighting.fogColour = new Color(0.6f, 0.75f, 0.9f, 1f);
		GameAssets.Add<LightingController>("LightingController");
	}

	static TextMeshPro Label(string name, Transform parent, string stringId)
	{
		var text = GameAssets.Text(name, parent);
		// The LocalisedTextMeshPro added next to the text carries the string id, which is how the
		// label is localised.
		text.gameObject.AddComponent<LocalisedTextMeshPro>().stringID = stringId;
		return text;
	}

	// The settings popup: music, graphics quality (its arrows), battery saver, and the language, account and support popups.
	static GameObject SettingsPopup(string name)
	{
		return MenuAssets.SimplePopup(name, (go, content) =>
		{
			go.GetComponent<SimplePopup>().heading.gameObject.AddComponent<LocalisedTextMeshPro>().stringID = "ID_SETTINGS";

			var music = MenuAssets.Element("MusicToggle", content, new Vector3(-3f, 1f, 0f), new Vector2(2.5f, 1f)).gameObject.AddComponent<UIMusicMuteToggle>();
			// The tap on the element calls ToggleMusicMute on the toggle, and the toggle switches
			// between the Unmuted and Muted children.
			MenuAssets.Tap(music.gameObject, music, "ToggleMusicMute");
			Label("Heading", music.transform, "ID_MUSIC_VOLUME_HEADING");
			music.unmuteState = GameAssets.Object("Unmuted", music.transform);
			music.muteState = GameAssets.Object("Muted", music.transform);

			// The quality toggle is a plain object rather than a tappable element, so only its two
			// arrow buttons take input.
			var quality = GameAssets.Add<UIGraphicsQualityToggle>("GraphicsToggle", content);
			quality.transform.localPosition = new Vector3(0.5f, 1f, 0f);
			Label("Heading", quality.transform, "ID_GRAPHICS");
			quality.leftArrow = MenuAssets.Button("LowerQuality", quality.transform, new Vector3(-1f, 0f, 0f), new Vector2(1f, 1f), quality, "LowerQuality").gameObject;
			quality.rightArrow = MenuAssets.Button("RaiseQuality", quality.transform, new Vector3(1f, 0f, 0f), new Vector2(1f, 1f), quality, "RaiseQuality").gameObject;
			quality.qualityName = GameAssets.Text("QualityName", quality.transform);

			// This is built the same way as the music toggle: a tappable element that calls
			// ToggleBatterySaver and has On and Off children.
			var battery = MenuAssets.Element("BatterySaverToggle", content, new Vector3(3.5f, 1f, 0f), new Vector2(2.5f, 1f)).gameObject.AddComponent<UIBatterySaverToggle>();
			MenuAssets.Tap(battery.gameObject, battery, "ToggleBatterySaver");
			Label("Heading", battery.transform, "ID_BATTERY_SAVER");
			battery.saverOn = GameAssets.Object("On", battery.transform);
			battery.saverOff = GameAssets.Object("Off", battery.transform);

			// One MMUIHelpers on the popup root is the target of all three buttons below.
			var helpers = go.AddComponent<MMUIHelpers>();
			// Only the language button gets a localised label, and the account and support buttons
			// get none.
			Label("Text", MenuAssets.Button("LanguageButton", content, new Vector3(-3f, -1f, 0f), new Vector2(2.5f, 1f), helpers, "DisplayLanguagePopup").transform, "ID_LANGUAGE");
			MenuAssets.Button("AccountButton", content, new Vector3(0f, -1f, 0f), new Vector2(2.5f, 1f), helpers, "DisplayAccountSettingsMenu");
			MenuAssets.Button("SupportButton", content, new Vector3(3f, -1f, 0f), new Vector2(2.5f, 1f), helpers, "DisplaySupportSettingsMenu");
		});
	}

	static void BuildLanguagePopup(GameObject go, Transform content)
	{
		go.AddComponent<LanguagePopup>();
		go.GetComponent<SimplePopup>().heading.gameObject.AddComponent<LocalisedTextMeshPro>().stringID = "ID_LANGUAGE";
		// Buttons sit at x = 3i − 1.5, so en_GB is at -1.5 and en_US at 1.5; a third language
		// would go to 4.5.
		for (int i = 0; i < Languages.Length; i++)
		{
			string code = Languages[i];
			var button = MenuAssets.Element(code, content, new Vector3(3f * i - 1.5f, 0.5f, 0f), new Vector2(2.5f, 1f)).gameObject.AddComponent<LanguageButton>();
			MenuAssets.Tap(button.gameObject, button, "SetLanguage");
			// The button holds the same table that BuildLocalisation gives the manager for this
			// code.
			button.language = Table(code);
			button.selected = GameAssets.Object("Selected", button.transform);
			button.notSelected = GameAssets.Object("NotSelected", button.transform);
			button.buttonText = GameAssets.Text("Name", button.transform);
		}
	}
}
