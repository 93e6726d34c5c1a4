/*
 * Serializable analytics settings: an FTUE step list plus a version string defaulting to "1".
 */
namespace Core.Json
{
	[System.Serializable]
	public class AnalyticsDataJson 
	{
		public FTUEConfig ftueConfig;
	}

	[System.Serializable]
	public class FTUEConfig
	{
		public string[] ftueSteps;
		public string ftueVersion = "1";
	}
}
