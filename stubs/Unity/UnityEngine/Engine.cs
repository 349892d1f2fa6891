// Stand-in for the engine's player loop: the driver the Player and the tests call (not engine API),
// plus Time and the deferred Destroy.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<(Object obj, double at)> toDestroy = new List<(Object, double)>();
		internal static long fixedStep;
		static double fixedClock;
		internal static Thread frameThread;

		// set by Application.Quit
		public static bool QuitRequested { get; internal set; }

		// thread-safe: runs a on the frame thread at the start of the next Frame
		public static void Post(Action a)
		{
			if (a != null) posted.Enqueue(a);
		}

		// a GameObject that is an asset, not in the scene: its scripts get no lifecycle; Instantiate makes live copies
		public static GameObject CreatePrefab(string name) => new GameObject(name) { isAsset = true };

		// runs one frame on the calling thread
		public static void Frame(float deltaTime)
		{
			frameThread = Thread.CurrentThread;
			Time.Advance(deltaTime);
			for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--)
			{
				try { a(); }
				catch (Exception e) { Debug.LogException(e); }
			}
			RunStarts();
			float fdt = Time.fixedDeltaTime;
			if (fdt > 0f)
				while (fixedClock + fdt <= Time.t + 1e-6)
				{
					fixedClock += fdt;
					fixedStep++;
					Time.inFixed = true;
					try
					{
						Run(m => m.FixedUpdate);
						Scheduler.ResumeFixed();
					}
					finally { Time.inFixed = false; }
				}
			else fixedClock = Time.t;
			Run(m => m.Update);
			Scheduler.ResumeFrame();
			Scheduler.RunInvokes();
			Run(m => m.LateUpdate);
			// scripts on an enabled camera are told when it has rendered
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				var mb = behaviours[i];
				var m = mb.destroyed || !mb.started || !mb.m_enabled ? null : Lifecycle.Msgs(mb).OnPostRender;
				if (m != null && mb.m_go.activeInHierarchy && mb.m_go.GetComponent<Camera>() is Camera cam && cam.enabled)
					Lifecycle.Call(mb, m);
			}
			Scheduler.ResumeEndOfFrame();
			DestroyDue();
			objects.RemoveAll(o => o.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			Input.EndFrame();
		}

		// sends OnApplicationPause(paused) to the active scripts, as when the app goes to the background
		public static void Pause(bool paused)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.awoken && !mb.destroyed && mb.m_go.activeInHierarchy)
					Lifecycle.Call(mb, Lifecycle.Msgs(mb).OnApplicationPause, paused);
		}

		// the quit (and for tests a fresh start): destroys every object, writes the PlayerPrefs, clears queues,
		// registered resources, Time and Input
		public static void Reset()
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.m_transform.parentT == null)
				{
					try { Lifecycle.DestroyGameObject(go); }
					catch (Exception e) { Debug.LogException(e); }
				}
			objects.Clear();
			behaviours.Clear();
			while (posted.TryDequeue(out _)) { }
			toDestroy.Clear();
			Scheduler.Clear();
			Resources.Clear();
			Time.Reset();
			fixedStep = 0;
			fixedClock = 0;
			Input.Reset();
			PlayerPrefs.Unload();
			Screen.width = 1280;
			Screen.height = 720;
			QuitRequested = false;
		}

		internal static IEnumerable<GameObject> LiveObjects()
			=> objects.ToArray().Where(o => !o.destroyed && !o.IsAssetTree);

		static void RunStarts()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				var mb = behaviours[i];
				if (mb.started || !mb.awoken || mb.destroyed || !mb.m_enabled || !mb.m_go.activeInHierarchy) continue;
				mb.started = true;
				if (Lifecycle.Call(mb, Lifecycle.Msgs(mb).Start) is System.Collections.IEnumerator e) mb.StartCoroutine(e);
			}
		}

		static void Run(Func<Lifecycle.Messages, System.Reflection.MethodInfo> pick)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				var mb = behaviours[i];
				if (mb.destroyed || !mb.started || !mb.m_enabled) continue;
				var m = pick(Lifecycle.Msgs(mb));
				if (m != null && mb.m_go.activeInHierarchy) Lifecycle.Call(mb, m);
			}
		}

		internal static void ScheduleDestroy(Object o, float delay) => toDestroy.Add((o, Time.t + Math.Max(0f, delay)));

		static void DestroyDue()
		{
			var due = toDestroy.Where(d => d.at <= Time.t + 1e-6).ToList();
			toDestroy.RemoveAll(d => d.at <= Time.t + 1e-6);
			foreach (var d in due) DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go) Lifecycle.DestroyGameObject(go);
			else if (o is Component c) Lifecycle.DestroyComponent(c);
			else o.destroyed = true;
		}
	}

	public static class Time
	{
		internal static double t, ut;
		static float dt, udt;
		internal static bool inFixed;

		public static float time => (float)t;
		public static float deltaTime => inFixed ? fixedDeltaTime : dt;
		public static float unscaledTime => (float)ut;
		public static float unscaledDeltaTime => udt;
		public static float smoothDeltaTime => dt;
		public static float fixedTime => (float)t;
		public static float timeSinceLevelLoad => (float)t;
		// driven by the frames' deltaTime, not the wall clock, so a frame loop decides how time passes
		public static float realtimeSinceStartup => (float)ut;
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int captureFramerate { get; set; }

		internal static void Advance(float delta)
		{
			frameCount++;
			udt = Math.Max(0f, delta);
			ut += udt;
			dt = Math.Min(udt, maximumDeltaTime) * timeScale;
			t += dt;
		}

		internal static void Reset()
		{
			t = ut = 0;
			dt = udt = 0;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			maximumDeltaTime = 1f / 3f;
		}
	}
}
