// J27: graphics quality, battery saver, dynamic resolution and level lighting through the QualitySettingsManager spawned
// at boot, the settings popup's toggles, the menu scene's camera and the level scenes' lighting.
using UnityEngine;
using Xunit;

public class SettingsTests : GameTest
{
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
		Assert.Equal(3, QualitySettings.GetQualityLevel());
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0.025f, Time.fixedDeltaTime);

		var quality = SettingsToggle<UIGraphicsQualityToggle>();
		Touches.Press(quality.leftArrow.transform);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.Equal("High", quality.qualityName.text);
		var battery = quality.transform.parent.GetComponentInChildren<UIBatterySaverToggle>();
		Assert.True(battery.saverOff.activeSelf);
		Touches.Press(battery);
		Assert.True(battery.saverOn.activeSelf && !battery.saverOff.activeSelf);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0.05f, Time.fixedDeltaTime);
		Touches.Press(battery.transform.parent.Find("CloseButton"));
		Engine.Run(0.5f);
		Assert.False(UIPopupMananger.IsShowingPopup);

		Restart();
		QualitySettings.SetQualityLevel(5);
		Application.targetFrameRate = -1;
		Boot(4f);
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		Assert.True(QualitySettingsManager.BatterySaver);
		Assert.Equal(30, Application.targetFrameRate);
		Assert.Equal(0.05f, Time.fixedDeltaTime);
		Assert.True(SettingsToggle<UIBatterySaverToggle>("SettingsPopupInGame").saverOn.activeSelf);

		QualitySettingsManager.ToggleBatterySaver();
		Assert.Equal(60, Application.targetFrameRate);
		Assert.Equal(0.025f, Time.fixedDeltaTime);
	}

	[Fact]
	public void TheQualityToggleStopsAtTheEndsAndFollowsTheLanguage()
	{
		Boot(12f);
		var quality = SettingsToggle<UIGraphicsQualityToggle>();
		while (quality.leftArrow.activeSelf)
		{
			quality.LowerQuality();
		}
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.False(quality.leftArrow.activeSelf);
		Assert.True(quality.rightArrow.activeSelf);
		Assert.Equal("Low", quality.qualityName.text);

		LocalisationManager.ChangeLanguage("xx_XX", new System.Collections.Generic.List<StringPair> { new StringPair("ID_QUALITY_LEVEL_0", "Xx") });
		Assert.Equal("Xx", quality.qualityName.text);

		while (quality.rightArrow.activeSelf)
		{
			Touches.Press(quality.rightArrow.transform);
		}
		Assert.Equal(QualitySettings.names.Length - 1, QualitySettings.GetQualityLevel());
		Assert.Equal(QualitySettings.names.Length - 1, PlayerPrefs.GetInt(PlayerPrefKeys.QUALITY_LEVEL));
	}

	[Fact]
	public void ASlowFirstLevelIsFlaggedOnceAndAFastOneIsNot()
	{
		Boot(4f);
		Engine.Run(21f, 0.045f);
		Assert.Equal(1, PlayerPrefs.GetInt(PlayerPrefKeys.FRAME_RATE_CHECKED, 0));
		Assert.Equal(3, QualitySettings.GetQualityLevel());

		Restart();
		PlayerPrefs.DeleteKey(PlayerPrefKeys.FRAME_RATE_CHECKED);
		Boot(4f);
		Engine.Run(21f, 1f / 30f);
		Assert.False(PlayerPrefs.HasKey(PlayerPrefKeys.FRAME_RATE_CHECKED));
	}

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
		QualitySettings.resolutionScalingFixedDPIFactor = 0.5f;
		try
		{
			Engine.Run(2f, 1f / 30f);
			Assert.Equal(1f, probe.rect.width);
			QualitySettingsManager.ToggleBatterySaver();
			Engine.Run(2f, 1f / 30f);
			Assert.Equal(0.8f, probe.rect.width, 3);
			Assert.Equal(1f, camera.GetComponent<Camera>().rect.width);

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
			Assert.Equal("30", counter.text.text);
			Engine.Run(2.5f, 1f / 60f);
			Assert.Equal("60", counter.text.text);
			Assert.Equal(Color.green, counter.text.color);
		}
		finally
		{
			Engine.IsDebugBuild = false;
		}
		Restart();
		Boot(5f);
		Assert.Null(Object.FindObjectOfType<FrameCounter>());
	}
}
