using System.Reflection;

public static class AnalyticsManager
{
	static int appBuildDate;

	// The build date as yyyyMMdd, recorded in the game assembly when it is built.
	public static int AppBuildDate
	{
		get
		{
			if (appBuildDate == 0)
			{
				foreach (AssemblyMetadataAttribute data in typeof(AnalyticsManager).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>())
				{
					if (data.Key == "BuildDate")
					{
						appBuildDate = int.Parse(data.Value);
					}
				}
			}
			return appBuildDate;
		}
	}
}
