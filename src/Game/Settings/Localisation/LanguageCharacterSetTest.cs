/*
 * Holds a localisation manager, an alphabet to test, target fonts and a missing-character list.
 * Ticking refresh clears the flag and reruns Awake during gizmo drawing.
 */
using UnityEngine;
using TMPro;

public class LanguageCharacterSetTest : MonoBehaviour 
{
	public LocalisationManager localisationManager;
    public LocalisationManager.AlphabetType testAlphabet;

	public bool refresh;
	public TextMeshPro[] fonts;

	public string[] missingCharacters;

	void Awake () 
	{

	}
	
	void OnDrawGizmos()
	{
		if (refresh)
		{
			refresh = false;

			Awake();
		}
	}
}
