/*
 * Shows the localised name of the current graphics quality level, with arrows visible only where a
 * lower or higher level exists. The arrow handlers step the level through QualitySettingsManager
 * and redraw. While enabled, the label also redraws when the language changes.
 */
using TMPro;
using UnityEngine;

public class UIGraphicsQualityToggle : MonoBehaviour
{
	public GameObject leftArrow;
	public GameObject rightArrow;
	public TextMeshPro qualityName;

	bool started;

	int qualityLevel = 4;

	void Start()
	{
		this.started = true;
		this.OnEnable();
	}
	
	void OnEnable()
	{
		if(!this.started) return;

		this.SetState();

		LocalisationManager.onLanguageChanged += OnLanguageChanged;
	}

	void OnDisable()
	{
		LocalisationManager.onLanguageChanged -= OnLanguageChanged;
	}

	void OnLanguageChanged(string code)
	{
		this.SetState();	
	}
	
	public void LowerQuality()
	{
		QualitySettingsManager.SetQualityLevel(
			QualitySettings.GetQualityLevel() - 1);
		this.SetState();
	}

	public void RaiseQuality()
	{
		QualitySettingsManager.SetQualityLevel(
			QualitySettings.GetQualityLevel() + 1);
		this.SetState();
	}

	void SetState()
	{
		this.qualityLevel = QualitySettings.GetQualityLevel();
		// The key follows the level index, so level 2 looks up ID_QUALITY_LEVEL_2.
		string qualityLevelName = "ID_QUALITY_LEVEL_" 
			+ this.qualityLevel.ToString();
		this.qualityName.text = LocalisationManager.GetLocalisedString(
			qualityLevelName);
		bool lowerQualityExists = this.qualityLevel > 0;
		// With six quality names, levels run 0 to 5, so level 5 hides the right arrow and level 0
		// hides the left.
		bool upperQualityExists = 
			this.qualityLevel < QualitySettings.names.Length-1;
		this.leftArrow.SetActive(lowerQualityExists);
		this.rightArrow.SetActive(upperQualityExists);
	}
}
