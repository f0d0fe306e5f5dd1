/*
 * Caches int-to-string results per format string, so a repeated value reuses one string; for
 * example, 5 with "D2" is formatted once as "05".
 */
using System.Collections.Generic;

public static class ToStringExtensions
{
	private static Dictionary<string, Dictionary<int, string>> lookups = new Dictionary<string, Dictionary<int, string>>();

	public static string ToStringLookup(this int value, string format = "")
	{
		Dictionary<int, string> lookup;
		if (!lookups.TryGetValue(format, out lookup))
		{
			lookup = new Dictionary<int, string>();
			lookups.Add(format, lookup);
		}
		string text;
		if (!lookup.TryGetValue(value, out text))
		{
			text = value.ToString(format);
			lookup.Add(value, text);
		}
		return text;
	}
}
