// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): an ad is always ready and reports it was watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished = 2 }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public enum DebugLevel { Info = 4 }

		public static DebugLevel debugLevel { get; set; }
		public static bool allowPrecache { get; set; }

		public static void Initialize(string appId, bool testMode = false)
		{
		}

		public static bool IsReady() { return true; }
		public static bool IsReady(string zoneId) { return true; }

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Engine.Post(() =>
			{
				if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
			});
		}
	}
}
