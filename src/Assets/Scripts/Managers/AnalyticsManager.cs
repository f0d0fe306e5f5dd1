using System;
using System.IO;

public static class AnalyticsManager
{
	static int appBuildDate;

	// The build date as yyyyMMdd, taken from the game assembly's build time.
	public static int AppBuildDate
	{
		get
		{
			if (appBuildDate == 0)
			{
				DateTime built = File.GetLastWriteTimeUtc(typeof(AnalyticsManager).Assembly.Location);
				appBuildDate = built.Year * 10000 + built.Month * 100 + built.Day;
			}
			return appBuildDate;
		}
	}
}
