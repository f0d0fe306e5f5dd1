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

	public static int CompareVersions(string version1, string version2, int versionDepth = -1)
	{
		string[] array = version1.Split('.');
		string[] array2 = version2.Split('.');
		bool flag = false;
		int num = array.Length;
		for (int num2 = array.Length - 1; num2 >= 0; num2--)
		{
			array[num2] = array[num2].TrimStart(trimStartChars).TrimEnd(trimEndChars);
			if (num2 > 0 && !flag && string.IsNullOrEmpty(array[num2]))
			{
				num--;
				continue;
			}
			flag = true;
		}
		flag = false;
		int num3 = array2.Length;
		for (int num4 = array2.Length - 1; num4 >= 0; num4--)
		{
			array2[num4] = array2[num4].TrimStart(trimStartChars).TrimEnd(trimEndChars);
			if (num4 > 0 && !flag && string.IsNullOrEmpty(array2[num4]))
			{
				num3--;
				continue;
			}
			flag = true;
		}
		int num5 = Mathf.Max(num, num3) - 1;
		if (versionDepth == -1)
		{
			versionDepth = num5;
		}
		else
		{
			versionDepth = Mathf.Min(versionDepth, num5);
		}
		for (int i = 0; i < array.Length && i <= versionDepth; i++)
		{
			if (array2.Length <= i)
			{
				return 1;
			}
			int num6 = Mathf.Max(array[i].Length, array2[i].Length);
			for (int j = array[i].Length; j < num6; j++)
			{
				array[i] = "0" + array[i];
			}
			for (int k = array2[i].Length; k < num6; k++)
			{
				array2[i] = "0" + array2[i];
			}
			int num7 = array[i].CompareTo(array2[i]);
			if (num7 != 0)
			{
				return num7;
			}
		}
		if (versionDepth + 1 > array.Length)
		{
			return -1;
		}
		return 0;
	}
}
