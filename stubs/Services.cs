// Stand-in for Unity Ads (UnityEngine.Advertisements) and Unity Analytics (UnityEngine.Analytics): no service is contacted.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady() { return true; }
		public static void Show(string placementId, ShowOptions options)
		{
			Host.Log("Advertisement: " + (placementId ?? "video"));
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Host.Log("Analytics: " + customEventName);
			return AnalyticsResult.Ok;
		}
	}
}
