/*
 * Attribute carrying one label string for a property drawer to show.
 */
using UnityEngine;

public class ButtonAttribute : PropertyAttribute
{
	public string text; // button label
	
	public ButtonAttribute(string newText)
	{
		text = newText;
	}
}
