/*
 * Pairs a language name with a debug prefix; the constructor replaces both defaults.
 */
using UnityEngine;

public class Language 
{
	public string debugString = "DEF_";
	public string languageName = "Default";
	public Language(string debug, string name)
	{
		debugString = debug;
		languageName = name;
	}

}
