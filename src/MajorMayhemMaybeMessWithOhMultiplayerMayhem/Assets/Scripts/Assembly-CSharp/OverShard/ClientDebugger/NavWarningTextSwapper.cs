/*
 * Each time it is enabled, shows the next localised entry of strings and wraps back to the start;
 * strings must not be empty.
 */
using UnityEngine;
using TMPro;

public class NavWarningTextSwapper : MonoBehaviour
{
	private void OnEnable()
	{
		this.text.text = LocalisationManager.GetLocalisedString(this.strings[this.index]);
		this.index = ++this.index % this.strings.Length;
	}

	public string[] strings;

	public TextMeshPro text;

	private int index;
}
