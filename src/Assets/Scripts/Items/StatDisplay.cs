using UnityEngine;
using TMPro;

public class StatDisplay : StatDisplayBase 
{
	public TextMeshPro[] textMesh;
	public string additionalText;
	private string additionalTextTranslated = "";

	// The value text uses this format string.
	public string displayFormat = "F0";	// Force rounding to whole values by default.

	bool plural;

	// For testing the text in editor.
	public float testValue;

	public float blendTime;
	public float maxBlendTimePerValue = 0.05f;
	float useblendTime;
	float startBlend;
	float targetValue;
	public float displayedValue = float.NaN; // Value is interpolated towards this point.
	string displayedAdditionalText = "";        // AdditionalString is a unique key for translations.
	float previousValue;

	// Use this for initialization
	override public void Initialise()
	{
	
		if (additionalText != "")
		{
			// Allow localization strings for additional display text denoted by "[]" - this also means we can easily alter (or remove) extra prefixes we may want
			// to tag onto a stat for programming control reasons in future. So a tag will be able to look like PREFIX_COINS or "PREIX_IDENTIFIER" and the example becomes "100 COINS"
			if (additionalText.Length >= 2 && additionalText[0] == '[' && additionalText[additionalText.Length - 1] == ']')
				additionalText = additionalText.Substring(1, additionalText.Length - 2);

			if (additionalText.StartsWith("PLURAL_"))
			{
				plural = true;
			}
			else
			{
				plural = false;
				additionalTextTranslated = LocalisationManager.GetLocalisedString(additionalText);
			}
		}
	}

	override public void UpdateText(float newValue, float previousValue, float targetValue)
	{
		// Get text.
		if (!float.IsNaN(displayedValue) && displayedValue == newValue && additionalText == displayedAdditionalText)
			return;		// displayValue could be NaN from a manual stat counter change without notification to the display event.

		displayedValue = newValue;
		displayedAdditionalText = additionalText;

		string s = "";

		if (plural)
			s = LocalisationManager.GetPluralString(newValue, additionalText, true, displayFormat, " ");
		else if(additionalTextTranslated != "")
			s = LocalisationManager.InsertValueString(additionalTextTranslated, new string[] { newValue.ToString(displayFormat) });
		else
			s = newValue.ToString(displayFormat);

		for (int i = 0; i < textMesh.Length; ++i)
			textMesh[i].SetText(s);

		OnDisplayChanged(newValue, previousValue, targetValue);
	}

	override public void SetText(float newValue)
	{
		targetValue = newValue;
		previousValue = newValue;

		UpdateText(targetValue, previousValue, targetValue);
	}

	public float TargetValue
	{
		get
		{
			return targetValue;
		}
	}

	public float PreviousValue
	{
		get
		{
			return previousValue;
		}
	}

	override public void UpdateText(StatCounter statCounter, float oldValue, float newValue)
	{
		targetValue = newValue;

		// I store the previous blend start value so I don't keep recalculating this and losing massive advances in counting thanks to a fast
		// timer and insignificant value changes.
		if (!float.IsNaN(displayedValue))
			previousValue = displayedValue;
		else
			previousValue = targetValue;

		// Get blend time.
		useblendTime = Mathf.Min(blendTime, maxBlendTimePerValue * Mathf.Abs(targetValue - previousValue));

		// Check for instant.
		if (useblendTime == 0)
		{
			UpdateText(targetValue, previousValue, targetValue);
			return;
		}

		// Start blend.
		startBlend = Time.realtimeSinceStartup;
	}

	void OnDrawGizmos()
	{
		// The text mesh components need to be referenced so we can change their text value in edit mode without entering playmode.
		if (!Application.isPlaying)
		{
			additionalTextTranslated = "";
			Initialise();
			UpdateText(testValue, testValue, testValue);
			return;
		}
	}

	void Update()
	{
		float useT = Mathf.InverseLerp(startBlend, startBlend + useblendTime, Time.realtimeSinceStartup);
			
		if (useblendTime <= 0)
			useT = 1;

		UpdateText(Mathf.Lerp(previousValue, targetValue, useT), previousValue, targetValue);
	}
}
