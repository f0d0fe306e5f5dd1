/*
 * Checks that fonts can render every currency symbol in a text asset. Awake shows the raw symbol
 * list and then one line per symbol, such as "$9.99$". It collects the symbols missing from both
 * the TextMeshPro's font and currencyFont, turns the text red and logs them. Ticking refresh
 * reruns the check when gizmos draw.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CurrencySymbolsTest : MonoBehaviour {

	public bool refresh;
	public TextAsset currencySymbols;
	public TMP_FontAsset currencyFont;

	public string missing = "";

	void Awake () {

		var tmp = GetComponent<TextMeshPro>();
		string text = currencySymbols.text;

		string testValue = currencySymbols.text;

		for (int i = 0; i < testValue.Length; i++) 
		{
			text += "\n" + testValue[i] + "9.99" + testValue[i];
		}

		tmp.text = text;

		missing = "";

		for (int i = 0; i < testValue.Length; i++) 
		{
			if (!tmp.font.HasCharacter(testValue[i]) && !currencyFont.HasCharacter(testValue[i]))
			{
				missing += testValue[i];
			}
		}

		if (missing.Length > 0)
		{
			tmp.color = Color.red;
			Debug.LogError("Font: " + currencyFont.name + " is missing currency symbols: " + missing, currencyFont);
		}
		else
		{
			tmp.color = Color.white;
		}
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
