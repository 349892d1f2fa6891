// Stand-in for the engine's coroutines, yield instructions and InvokeRepeating.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Scheduler.Wait wait;
		internal double resumeAt;
		internal long mark;
		internal List<Coroutine> waiters;
		internal Coroutine() { }
	}

	internal static class Scheduler
	{
		internal enum Wait { Running, Frame, Seconds, Fixed, EndOfFrame, Coroutine }

		static readonly List<Coroutine> live = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			live.Add(co);
			Step(co);
			return co;
		}

		// runs the coroutine up to its next yield and parks it according to what it yields
		static void Step(Coroutine co)
		{
			co.wait = Wait.Running;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e, co.owner);
					Finish(co);
					return;
				}
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;
				}
				co.mark = Time.frameCount;
				switch (top.Current)
				{
					case WaitForSeconds w:
						co.wait = Wait.Seconds;
						co.resumeAt = Time.t + w.m_Seconds;
						return;
					case WaitForFixedUpdate _:
						co.wait = Wait.Fixed;
						co.mark = Engine.fixedStep;
						return;
					case WaitForEndOfFrame _:
						co.wait = Wait.EndOfFrame;
						return;
					case Coroutine c:
						if (c.done) continue;
						co.wait = Wait.Coroutine;
						(c.waiters ??= new List<Coroutine>()).Add(co);
						return;
					case IEnumerator nested:
						co.stack.Push(nested);
						continue;
					default:
						co.wait = Wait.Frame;
						return;
				}
			}
		}

		static void Finish(Coroutine co)
		{
			if (co.done) return;
			co.done = true;
			live.Remove(co);
			if (co.waiters != null)
				foreach (var w in co.waiters.ToArray())
					if (!w.done && w.wait == Wait.Coroutine) Step(w);
		}

		internal static void Stop(Coroutine co) => Finish(co);
		internal static void StopWhere(Predicate<Coroutine> match)
		{
			foreach (var co in live.ToArray()) if (match(co)) Finish(co);
		}

		static void Resume(Predicate<Coroutine> due)
		{
			foreach (var co in live.ToArray())
			{
				if (co.done) continue;
				if (co.owner == null || co.owner.destroyed || !co.owner.m_go.activeInHierarchy) { Finish(co); continue; }
				if (due(co)) Step(co);
			}
		}
		internal static void ResumeFixed() => Resume(c => c.wait == Wait.Fixed && c.mark <= Engine.fixedStep);
		internal static void ResumeFrame() => Resume(c => c.mark < Time.frameCount
			&& (c.wait == Wait.Frame || (c.wait == Wait.Seconds && Time.t >= c.resumeAt)));
		internal static void ResumeEndOfFrame() => Resume(c => c.wait == Wait.EndOfFrame);

		sealed class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public double at;
			public float rate;
		}
		static readonly List<Invocation> invokes = new List<Invocation>();

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
			=> invokes.Add(new Invocation { owner = owner, method = method, at = Time.t + delay, rate = rate });
		internal static void CancelInvoke(MonoBehaviour owner, string method)
			=> invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));

		internal static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (Time.t < i.at || !invokes.Contains(i)) continue;
				if (i.rate > 0f) i.at += i.rate; else invokes.Remove(i);
				var m = Lifecycle.FindMethod(i.owner.GetType(), i.method, null, false);
				if (m == null || m.GetParameters().Length != 0)
					Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else Lifecycle.Call(i.owner, m);
			}
		}

		internal static void Clear()
		{
			live.Clear();
			invokes.Clear();
		}
	}
}
