/*
 * Shows one language option, tied to a text asset whose name is the language code. The label is
 * the localised string for "ID_" plus that name, refreshed in Awake and in the editor's gizmo
 * pass. While enabled it listens for language changes and shows its selected or unselected object
 * depending on whether the current code matches. Pressing the button switches the language to its
 * asset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class LanguageButton : MonoBehaviour 
{
    public TextAsset language;
	public GameObject selected;
	public GameObject notSelected;

	public TextMeshPro buttonText;

    public void SetLanguage()
    {
        LocalisationManager.ChangeLanguage(language);
    }

    void Awake()
    {
        if (buttonText != null)
        {
            buttonText.SetText(LocalisationManager.GetLocalisedString("ID_" + language.name));
        }
    }

    void OnDrawGizmos()
    {
        if (buttonText != null)
        {
            buttonText.SetText(LocalisationManager.GetLocalisedString("ID_" + language.name));
        }
    }

	void OnEnable()
	{
		LocalisationManager.onLanguageChanged += OnLanguageChanged;

		OnLanguageChanged (LocalisationManager.GetCurrentLanguageCode());
	}

	void OnDisable()
	{
		LocalisationManager.onLanguageChanged -= OnLanguageChanged;

		// Runs after unsubscribing, so a disabled button still shows the right selection state for
		// the language in use when it was disabled.
		OnLanguageChanged (LocalisationManager.GetCurrentLanguageCode());
	}

	void OnLanguageChanged(string languageCode)
	{
		if (languageCode == language.name)
		{
			selected.SetActive (true);
			notSelected.SetActive (false);
		}
		else
		{
			selected.SetActive (false);
			notSelected.SetActive (true);
		}
	}
}
