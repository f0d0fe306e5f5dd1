/*
 * Each time the object is enabled, it puts the localised string for the key in defaultText onto
 * versionText.
 */
using UnityEngine;
using TMPro;

public class PlayfabAccountDisplay : MonoBehaviour
{
	public TextMeshPro versionText;
	public string defaultText = "";

	private void OnEnable()
	{
		OnAccountInfoChanged();
	}

	private void OnAccountInfoChanged()
	{
		versionText.text = LocalisationManager.GetLocalisedString(defaultText);
	}
}
