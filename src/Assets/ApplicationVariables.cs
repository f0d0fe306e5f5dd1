/*
 * Compares dot-separated version strings part by part and answers whether the running build's
 * version is at least a given one. CompareVersions normalises both strings, limits how many parts
 * take part, then compares the parts from left to right. IsBuildNewerOrEqual and
 * CompareMajorVersions are thin wrappers around it.
 */
using UnityEngine;

public class ApplicationVariables : ScriptableObject
{
	public static string version = "1.0.0";

	public int buildDateInt;

	private static char[] trimStartChars = new char[2] { '0', ' ' };

	private static char[] trimEndChars = new char[1] { ' ' };

	public static string LongVersion => "v" + version + "." + AnalyticsManager.AppBuildDate;

	public static bool IsBuildNewerOrEqual(string comparison, int versionDepth = -1)
	{
		return CompareVersions(version, comparison, versionDepth) >= 0;
	}

	public static int CompareMajorVersions(string version1, string version2)
	{
		return CompareVersions(version1, version2, 0);
	}

	/// <summary>
	/// The result is only meaningful by sign: positive when version1 is newer, negative when it is
	/// older and zero when the two are equal up to the chosen depth.
	/// </summary>
	public static int CompareVersions(string version1, string version2, int versionDepth = -1)
	{
		string[] parts1 = version1.Split('.');
		string[] parts2 = version2.Split('.');
		bool seenNonEmpty = false;
		int partCount1 = parts1.Length;
		// Walks from the last part so that trailing empty parts are left out of the count. For
		// "1.2." the count is 2, because the empty third part is dropped. Index 0 always counts.
		for (int partIndex = parts1.Length - 1; partIndex >= 0; partIndex--)
		{
			parts1[partIndex] = parts1[partIndex].TrimStart(trimStartChars).TrimEnd(trimEndChars);
			if (partIndex > 0 && !seenNonEmpty && string.IsNullOrEmpty(parts1[partIndex]))
			{
				partCount1--;
				continue;
			}
			seenNonEmpty = true;
		}
		seenNonEmpty = false;
		int partCount2 = parts2.Length;
		for (int partIndex = parts2.Length - 1; partIndex >= 0; partIndex--)
		{
			parts2[partIndex] = parts2[partIndex].TrimStart(trimStartChars).TrimEnd(trimEndChars);
			if (partIndex > 0 && !seenNonEmpty && string.IsNullOrEmpty(parts2[partIndex]))
			{
				partCount2--;
				continue;
			}
			seenNonEmpty = true;
		}
		// A depth of -1 means compare every counted part. A larger depth is clamped to the longer
		// version.
		int maxDepth = Mathf.Max(partCount1, partCount2) - 1;
		if (versionDepth == -1)
		{
			versionDepth = maxDepth;
		}
		else
		{
			versionDepth = Mathf.Min(versionDepth, maxDepth);
		}
		for (int i = 0; i < parts1.Length && i <= versionDepth; i++)
		{
			// The second version has run out of parts while the first still has one, so the first
			// is newer.
			if (parts2.Length <= i)
			{
				return 1;
			}
			// Left-padding with zeros makes the ordinal-length string comparison behave
			// numerically for digit parts: "10" against "9" becomes "10" against "09", which is
			// positive.
			int paddedLength = Mathf.Max(parts1[i].Length, parts2[i].Length);
			for (int j = parts1[i].Length; j < paddedLength; j++)
			{
				parts1[i] = "0" + parts1[i];
			}
			for (int k = parts2[i].Length; k < paddedLength; k++)
			{
				parts2[i] = "0" + parts2[i];
			}
			int partComparison = parts1[i].CompareTo(parts2[i]);
			if (partComparison != 0)
			{
				return partComparison;
			}
		}
		// The first version ran out of parts before the depth was reached, so it counts as older.
		if (versionDepth + 1 > parts1.Length)
		{
			return -1;
		}
		return 0;
	}
}
