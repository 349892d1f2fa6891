// Stand-in for the engine's Application, Debug, SystemInfo, Screen and PlayerPrefs (kept in a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsEditor = 7, IPhonePlayer = 8, Android = 11
	}

	public enum SystemLanguage
	{
		Belarusian, English, Russian, Ukrainian
	}

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		static string m_persistentDataPath;
		public static string persistentDataPath
		{
			// Unity fixes this folder per app and offers no setter; here a test can set it, and
			// when unset it is the working folder.
			get => m_persistentDataPath ?? Directory.GetCurrentDirectory();
			set => m_persistentDataPath = value;
		}
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Unity opens the address and ends the player; here OpenURL only logs the address, and
		/// Quit only sets a flag for the engine loop.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		public static void Quit() => Engine.QuitRequested = true;

		internal static void Raise(string condition, string stackTrace, LogType type)
		{
			logMessageReceivedThreaded?.Invoke(condition, stackTrace, type);
			if (logMessageReceived == null) return;
			if (Engine.frameThread == null || Engine.frameThread == Thread.CurrentThread)
				logMessageReceived?.Invoke(condition, stackTrace, type);
			else
				Engine.Post(() => logMessageReceived?.Invoke(condition, stackTrace, type));
		}
	}

	public static class Debug
	{
		static readonly object consoleLock = new object();

		static void Write(LogType type, string message, string stackTrace)
		{
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : type == LogType.Exception ? "EXCEPTION: " : "ERROR: ";
			lock (consoleLock) Console.WriteLine(prefix + message + (type == LogType.Exception ? "\n" + stackTrace : ""));
			try { Application.Raise(message, stackTrace, type); }
			catch (Exception e) { lock (consoleLock) Console.WriteLine("ERROR: a log handler threw: " + e); }
		}
		static string Trace() => new System.Diagnostics.StackTrace(2, false).ToString();
		static string Str(object o) => o == null ? "Null" : o.ToString();

		public static void Log(object message) => Write(LogType.Log, Str(message), "");
		public static void Log(object message, Object context) => Write(LogType.Log, Str(message), "");
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), "");
		public static void LogWarning(object message) => Write(LogType.Warning, Str(message), "");
		public static void LogError(object message) => Write(LogType.Error, Str(message), Trace());
		public static void LogException(Exception exception) => LogException(exception, null);
		public static void LogException(Exception exception, Object context)
			=> Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
	}

	// a stand-in device
	public static class SystemInfo
	{
		public static string deviceModel => "StandIn";
		public static string deviceName => "StandIn";
		public static string operatingSystem => "Android OS (stand-in)";
		public static string processorType => "StandIn CPU";
		public static int systemMemorySize => 2048;
		public static int graphicsDeviceID => 0;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Unity's screen width and height are read-only; here tests can set them, and they start
		/// at 1280 by 720.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320f;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	// kept in memory; Save() writes them to PlayerPrefs.json under Application.persistentDataPath, as does the quit (Engine.Reset)
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}
		static readonly object gate = new object();
		static Store store;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Store S
		{
			get
			{
				if (store != null) return store;
				var path = FilePath;
				store = File.Exists(path) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
				return store;
			}
		}
		internal static void Unload() { lock (gate) { if (store != null) Save(); store = null; } }

		static void Remove(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); }
		public static void SetInt(string key, int value) { lock (gate) { Remove(key); S.ints[key] = value; } }
		public static void SetFloat(string key, float value) { lock (gate) { Remove(key); S.floats[key] = value; } }
		public static void SetString(string key, string value) { lock (gate) { Remove(key); S.strings[key] = value ?? ""; } }
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) { lock (gate) return S.ints.TryGetValue(key, out var v) ? v : defaultValue; }
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float defaultValue) { lock (gate) return S.floats.TryGetValue(key, out var v) ? v : defaultValue; }
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) { lock (gate) return S.strings.TryGetValue(key, out var v) ? v : defaultValue; }
		public static bool HasKey(string key) { lock (gate) return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) Remove(key); }
		public static void DeleteAll() { lock (gate) store = new Store(); }
		public static void Save()
		{
			lock (gate)
			{
				Directory.CreateDirectory(Application.persistentDataPath);
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented));
			}
		}
	}
}
