/*
 * Sets a TextMeshPro's text from a localised string ID, either singular or plural by count, and
 * refreshes it when the language changes. A change while the object is inactive only sets
 * retranslate, which OnEnable later acts on. In edit mode the text refreshes during gizmo drawing.
 */
using UnityEngine;
using TMPro;

public class LocalisedTextMeshPro : MonoBehaviour 
{
	public string stringID = "";
	public bool plural = false;

	public bool includePluralValue = false;
	public int pluralCount = 0;

	bool retranslate = false;

	void Awake()
	{
        LocalisationManager.onLanguageChanged += OnLanguageChanged;
        LocaliseString();
	}

	void OnEnable()
	{
		if (retranslate)
		{
			LocaliseString();
		}
	}

	void OnDestroy()
	{
        LocalisationManager.onLanguageChanged -= OnLanguageChanged;
    }

	void OnDrawGizmos()
	{
		if (!Application.isPlaying)
		{
			LocaliseString();
		}
	}

	public void OnLanguageChanged(string languageCode)
	{
		retranslate = true;

		if (isActiveAndEnabled)
		{
			LocaliseString();
		}
	}

	public void LocaliseString()
	{
		var tmp = GetComponent<TextMeshPro>();
		// Without a TextMeshPro the method returns early and leaves retranslate set.
		if (tmp == null) return;

		if (!plural)
		{
			tmp.text = LocalisationManager.GetLocalisedString(stringID);
		}
		else
		{
			tmp.text = LocalisationManager.GetPluralString(pluralCount, stringID, includePluralValue, "", " ");
		}
		
		retranslate = false;
	}
}
