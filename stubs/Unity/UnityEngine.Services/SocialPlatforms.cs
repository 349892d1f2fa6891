// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): the local user signs in, achievement progress is recorded.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static readonly LocalUser user = new LocalUser();

		public static ILocalUser localUser { get { return user; } }

		// Stand-in addition: every progress report received (achievement id, percent), in order.
		public static readonly List<KeyValuePair<string, double>> Reported = new List<KeyValuePair<string, double>>();

		public static IAchievement CreateAchievement() { return new Achievement(); }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			lock (Reported) Reported.Add(new KeyValuePair<string, double>(achievementID, progress));
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			if (callback != null) Engine.Post(() => callback(true));
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				if (callback != null) Engine.Post(() => callback(true));
			}
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }

			public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement
	{
		string id { get; set; }
		double percentCompleted { get; set; }
		void ReportProgress(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	// Stand-in for the Game Center platform: the game imports the namespace and uses nothing of it.
	public class GameCenterPlatform { }
}
