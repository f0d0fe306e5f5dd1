// Graphics quality, battery saver, dynamic resolution and level lighting through the QualitySettingsManager spawned
// at boot, the settings popup's toggles, the menu scene's camera and the level scenes' lighting.
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
	/// <summary>
	/// Shows the named popup and takes its first component of type T. It runs half a second so the
	/// popup can settle. The in-game settings popup has its own name.
	/// </summary>
	static T SettingsToggle<T>(string popup = "SettingsPopup") where T : Component
	{
		var toggle = SimplePopup.GetInstance(popup).Show().GetComponentInChildren<T>();
		Engine.Run(0.5f);
		return toggle;
	}

	[Fact]
	public void QualityAndBatterySaverApplyAndAreRememberedAfterARestart()
	{
		Boot(12f);
		// Boot defaults: quality level 2 (High), 60 fps, and a fixed step of 0.025 s.
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0.025f, Time.fixedDeltaTime);

		var quality = SettingsToggle<UIGraphicsQualityToggle>();
		Assert.Equal("High", quality.qualityName.text);
		Touches.Press(quality.leftArrow.transform);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal("Medium", quality.qualityName.text);
		var battery = quality.transform.parent.GetComponentInChildren<UIBatterySaverToggle>();
		Assert.True(battery.saverOff.activeSelf);
		Touches.Press(battery);
		Assert.True(battery.saverOn.activeSelf && !battery.saverOff.activeSelf);
		// The battery saver halves the frame rate and doubles the physics step.
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0.05f, Time.fixedDeltaTime);
		Touches.Press(battery.transform.parent.Find("CloseButton"));
		Engine.Run(0.5f);
		Assert.False(UIPopupMananger.IsShowingPopup);

		Restart();
		// The wrong quality and frame rate are set before the boot, to show that the boot
		// reapplies the saved values.
		QualitySettings.SetQualityLevel(5);
		Application.targetFrameRate = -1;
		Boot(4f);
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.True(QualitySettingsManager.BatterySaver);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0.05f, Time.fixedDeltaTime);
		Assert.True(SettingsToggle<UIBatterySaverToggle>("SettingsPopupInGame").saverOn.activeSelf);

		// Below High the physics keeps the battery saver's slower step.
		QualitySettingsManager.ToggleBatterySaver();
		// Turning the saver off restores 60 fps.
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0.05f, Time.fixedDeltaTime);
	}

	[Fact]
	public void TheQualityToggleStopsAtTheEndsAndFollowsTheLanguage()
	{
		Boot(12f);
		var quality = SettingsToggle<UIGraphicsQualityToggle>();
		// LowerQuality is called until the left arrow hides, which happens at level 0.
		while (quality.leftArrow.activeSelf)
		{
			quality.LowerQuality();
		}
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.False(quality.leftArrow.activeSelf);
		Assert.True(quality.rightArrow.activeSelf);
		Assert.Equal("Low", quality.qualityName.text);

		// A language holding just one string relabels the open toggle without reopening it.
		LocalisationManager.ChangeLanguage("xx_XX", new System.Collections.Generic.List<StringPair> { new StringPair("ID_QUALITY_LEVEL_0", "Xx") });
		Assert.Equal("Xx", quality.qualityName.text);

		while (quality.rightArrow.activeSelf)
		{
			Touches.Press(quality.rightArrow.transform);
		}
		Assert.Equal(QualitySettings.names.Length - 1, QualitySettings.GetQualityLevel());
		// The top level is also stored in PlayerPrefs.
		Assert.Equal(QualitySettings.names.Length - 1, PlayerPrefs.GetInt(PlayerPrefKeys.QUALITY_LEVEL));
	}

	// The game's frame-rate check acts from quality level 3 up; the project's three levels end at High (2), so a slow
	// first level is neither flagged nor lowered.
	[Fact]
	public void ASlowFirstLevelAtTheTopQualityIsNotFlagged()
	{
		Boot(4f);
		// 21 s at 0.045 s a frame is about 22 fps, well below 60.
		Engine.Run(21f, 0.045f);
		Assert.False(PlayerPrefs.HasKey(PlayerPrefKeys.FRAME_RATE_CHECKED));
		Assert.Equal(2, QualitySettings.GetQualityLevel());
	}

	/// <summary>
	/// Records the camera rect while the camera renders. That rect can differ from the rect read
	/// afterwards, as the 0.8 against 1 check shows.
	/// </summary>
	class RenderProbe : MonoBehaviour
	{
		public Rect rect;
		void OnPreRender() => rect = GetComponent<Camera>().rect;
	}

	[Fact]
	public void BatterySaverLowersTheRenderResolutionWhenQualityAllowsScalingAndLevelsApplyTheirLighting()
	{
		Boot(12f);
		var camera = GameObject.Find("UICamera");
		var probe = camera.AddComponent<RenderProbe>();
		// A factor below 1 allows resolution scaling. It is reset in finally, so that a failed
		// assertion cannot leave it at 0.5.
		QualitySettings.resolutionScalingFixedDPIFactor = 0.5f;
		try
		{
			Engine.Run(2f, 1f / 60f);
			Assert.Equal(1f, probe.rect.width);
			QualitySettingsManager.ToggleBatterySaver();
			Engine.Run(2f, 1f / 30f);
			// With the saver on, rendering uses 80% of the width, yet the camera's rect reads 1
			// again outside rendering.
			Assert.Equal(0.8f, probe.rect.width, 3);
			Assert.Equal(1f, camera.GetComponent<Camera>().rect.width);

			// With a factor of 1 there is no scaling, even with the saver on.
			QualitySettings.resolutionScalingFixedDPIFactor = 1f;
			Engine.Run(0.5f, 1f / 30f);
			Assert.Equal(1f, probe.rect.width);
		}
		finally
		{
			QualitySettings.resolutionScalingFixedDPIFactor = 1f;
		}

		var lighting = Object.FindObjectOfType<LightingSettings>();
		Assert.Equal("Beach01", lighting.gameObject.scene.name);
		Assert.True(RenderSettings.fog);
		Assert.Equal(lighting.fogColour, RenderSettings.fogColor);
		var ambient = RenderSettings.ambientLight;
		// Alpha is ignored; only the RGB of the ambient light is compared.
		Assert.Equal(lighting.ambientLight, new Color(ambient.r, ambient.g, ambient.b));
	}

	[Fact]
	public void TheFrameCounterShowsTheFrameRateInDebugBuildsAndIsRemovedFromReleaseBuilds()
	{
		Engine.IsDebugBuild = true;
		try
		{
			Boot(5f);
			var counter = Object.FindObjectOfType<FrameCounter>();
			// The counter reads 30 after boot and 60 after 2.5 s of 1/60 s frames, shown in green.
			Assert.Equal("30", counter.text.text);
			Engine.Run(2.5f, 1f / 60f);
			Assert.Equal("60", counter.text.text);
			Assert.Equal(Color.green, counter.text.color);
		}
		finally
		{
			// Reset in finally, so the release boot below and later tests run as non-debug builds.
			Engine.IsDebugBuild = false;
		}
		Restart();
		Boot(5f);
		Assert.Null(Object.FindObjectOfType<FrameCounter>());
	}
}
