// Stand-in for Unity Ads 1.x (UnityEngine.Advertisements): an ad is always ready and reports it was watched to the end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed = 0, Skipped = 1, Finished = 2 }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public enum DebugLevel { None = 0, Error = 1, Warning = 2, Info = 4, Debug = 8 }

		public static DebugLevel debugLevel { get; set; }
		public static bool allowPrecache { get; set; }
		public static bool isSupported { get { return true; } }
		public static bool isInitialized { get; private set; }
		// Stand-in addition: the zones shown, in order (null for the default zone).
		public static readonly System.Collections.Generic.List<string> Shown = new System.Collections.Generic.List<string>();

		public static void Initialize(string appId, bool testMode = false)
		{
			isInitialized = true;
		}

		public static bool IsReady() { return true; }
		public static bool IsReady(string zoneId) { return true; }

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			Shown.Add(zoneId);
			Engine.Post(() =>
			{
				if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
			});
		}
	}
}
