using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

// Extending the language class, allows for designers to edit the strings in the Unity Inspector.
// There is a decent amount of redundancy between all the language definition files

/// <summary>
/// You should have one of these definitions for every language defined in the language asset editor in LocalisationManager (e.g. LanguageEnglishUK.cs, LanguageItalian.cs)
/// </summary>
public class LanguageEnglishUS : Language {

	// Constructor data
	public LanguageEnglishUS() : base("ENG_", "EnglishUS") {}
}
