/*
 * Stand-in for Unity's coroutine scheduler, yield instructions and Invoke timers (the engine is not here):
 * EngineHost resumes each coroutine in the phase its yield asks for.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal object m_Wait;
		internal float m_ResumeTime;
		internal int m_StepFrame;
		internal bool m_Done;
		internal Coroutine m_Waiter;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	internal static class Coroutines
	{
		internal enum Phase { FixedUpdate, Update, EndOfFrame }

		sealed class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public float repeatRate;
		}

		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static readonly List<Timer> s_Timers = new List<Timer>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			s_Running.Add(c);
			Step(c);
			return c;
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
		static void Step(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			c.m_StepFrame = Time.frameCount;
			if (c.m_Done)
				return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object wait = c.m_Routine.Current;
			if (wait is WaitForSeconds)
				c.m_ResumeTime = Time.time + ((WaitForSeconds)wait).m_Seconds;
			else if (wait is IEnumerator)
				wait = Start(c.m_Owner, (IEnumerator)wait, null);
			Coroutine inner = wait as Coroutine;
			if (inner != null && !inner.m_Done)
				inner.m_Waiter = c;
			c.m_Wait = inner != null && inner.m_Done ? null : wait;
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Running.Remove(c);
			Coroutine waiter = c.m_Waiter;
			if (waiter != null && !waiter.m_Done && waiter.m_Wait == c && Alive(waiter))
				Step(waiter);
		}

		static bool Alive(Coroutine c) { return c.m_Owner && c.m_Owner.gameObject.activeInHierarchy; }

		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done)
					continue;
				if (!Alive(c))
				{
					c.m_Done = true;
					s_Running.Remove(c);
					continue;
				}
				object wait = c.m_Wait;
				bool ready;
				if (wait is WaitForFixedUpdate)
					ready = phase == Phase.FixedUpdate;
				else if (wait is WaitForEndOfFrame)
					ready = phase == Phase.EndOfFrame;
				else if (phase != Phase.Update)
					ready = false;
				else if (wait is WaitForSeconds)
					ready = Time.time >= c.m_ResumeTime;
				else if (wait is Coroutine)
					ready = ((Coroutine)wait).m_Done;
				else
					ready = c.m_StepFrame != Time.frameCount;
				if (ready)
					Step(c);
			}
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == (object)owner && match(c))
				{
					c.m_Done = true;
					s_Running.Remove(c);
				}
		}

		internal static void Clear()
		{
			s_Running.Clear();
			s_Timers.Clear();
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time, float repeatRate)
		{
			s_Timers.Add(new Timer { owner = owner, method = method, time = Time.time + time, repeatRate = repeatRate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
		}

		/// <summary>Calls the Invoke timers that are due (scaled time); repeating ones are set again.</summary>
		internal static void RunInvokes()
		{
			foreach (Timer t in s_Timers.ToArray())
			{
				if (!s_Timers.Contains(t) || Time.time < t.time)
					continue;
				if (t.repeatRate > 0f)
					t.time += t.repeatRate;
				else
					s_Timers.Remove(t);
				EngineHost.Call(t.owner, t.method, null, true);
			}
		}
	}
}
