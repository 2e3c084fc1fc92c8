// Stand-in for the Unity engine: coroutines, yield instructions and AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	// Something a coroutine can wait on until it is finished (WWW, AsyncOperation, Coroutine).
	internal interface IWaitable { bool Finished { get; } }

	public class AsyncOperation : YieldInstruction, IWaitable
	{
		internal volatile bool m_isDone;
		/// <summary>
		/// The engine code shown sets progress only when a queued scene load completes, and it goes
		/// straight to 1 together with isDone. Unity reports intermediate progress values while an
		/// asynchronous load runs.
		/// </summary>
		internal float m_progress;
		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_progress; } }
		bool IWaitable.Finished { get { return m_isDone; } }
	}

	public sealed class Coroutine : YieldInstruction, IWaitable
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		// What the coroutine waits for.
		internal Scheduler.Phase phase;
		internal int sinceFrame;
		internal double until;
		internal IWaitable waitFor;
		bool IWaitable.Finished { get { return done; } }
	}

	internal static class Scheduler
	{
		internal enum Phase { Normal, Fixed, EndOfFrame }
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!ReferenceEquals(owner.m_go, null) && !owner.m_go.template && !owner.m_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			running.Add(co);
			Step(co);   // the first step runs at once, as in Unity
			return co;
		}

		internal static IEnumerator ByName(MonoBehaviour owner, string name, object arg)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(flags | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) continue;
					int n = m.GetParameters().Length;
					if (n > 1 || (n == 0 && arg != null)) continue;
					try { return (IEnumerator)m.Invoke(owner, n == 0 ? null : new object[] { arg }); }
					catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
				}
			}
			Debug.LogError("Coroutine '" + name + "' couldn't be started!");
			return null;
		}

		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Coroutine co in running.ToArray()) if (co.owner == (object)owner && co.methodName == name) co.done = true;
			running.RemoveAll(c => c.done);
		}
		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in running.ToArray()) if (co.owner == (object)owner && co.routine == routine) co.done = true;
			running.RemoveAll(c => c.done);
		}
		internal static void Stop(MonoBehaviour owner, Coroutine co)
		{
			if (co == null) return;
			co.done = true;
			running.Remove(co);
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in running.ToArray()) if (co.owner == (object)owner) co.done = true;
			running.RemoveAll(c => c.done);
		}
		internal static void Clear()
		{
			foreach (Coroutine co in running) co.done = true;
			running.Clear();
		}

		// Resumes every coroutine (started before this call) whose wait in this phase is over.
		internal static void Resume(Phase phase)
		{
			foreach (Coroutine co in running.ToArray())
			{
				if (co.done || co.phase != phase) continue;
				if (phase == Phase.Normal)
				{
					if (co.waitFor != null) { if (!co.waitFor.Finished) continue; }
					else if (Engine.frameCount <= co.sinceFrame || Time.s_time < co.until) continue;
				}
				Step(co);
			}
			running.RemoveAll(c => c.done);
		}

		// A finished coroutine lets the ones that yielded it go on at once.
		static void Finish(Coroutine co)
		{
			co.done = true;
			foreach (Coroutine w in running.ToArray())
				if (!w.done && w.waitFor == (IWaitable)co) Step(w);
		}

		// Runs the coroutine to its next yield and records what it waits for.
		static void Step(Coroutine co)
		{
			while (true)
			{
				if (co.done) return;
				if (!ReferenceEquals(co.owner.m_go, null) && co.owner.destroyed) { co.done = true; return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					co.done = true;
					return;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { Finish(co); return; }
					continue;   // the outer routine goes on at once
				}
				object y = top.Current;
				co.phase = Phase.Normal;
				co.waitFor = null;
				co.until = 0;
				co.sinceFrame = Engine.frameCount;
				if (y is WaitForSeconds) co.until = Time.s_time + ((WaitForSeconds)y).m_Seconds;
				else if (y is WaitForFixedUpdate) co.phase = Phase.Fixed;
				else if (y is WaitForEndOfFrame) co.phase = Phase.EndOfFrame;
				else if (y is IWaitable) co.waitFor = (IWaitable)y;
				else if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }   // nested routine
				return;
			}
		}
	}
}
