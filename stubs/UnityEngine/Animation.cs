/*
 * Stand-ins for Unity's animation types (the engine is not here, and nothing is posed): the legacy Animation
 * plays its clips for their length in scaled time; the Animator holds its parameters.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
	}

	/// <summary>One clip's play state: its time runs on in scaled time at its speed while it plays.</summary>
	public class AnimationState
	{
		internal AnimationClip m_Clip;
		internal bool m_Playing;
		float m_Time, m_SetAt;

		public string name { get { return m_Clip.name; } }
		public AnimationClip clip { get { return m_Clip; } }
		public float speed = 1f;
		public WrapMode wrapMode;
		public float length { get { return m_Clip.length; } }
		public float time
		{
			get { return m_Time + (m_Playing ? (Time.time - m_SetAt) * speed : 0f); }
			set { m_Time = value; m_SetAt = Time.time; }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		internal bool Running { get { return m_Playing && ((wrapMode != WrapMode.Default ? wrapMode : m_Clip.wrapMode) == WrapMode.Loop || time < length); } }
	}

	public class Animation : Behaviour, IEnumerable<AnimationState>
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			AnimationState state;
			if (!m_States.TryGetValue(name, out state) && clip != null && clip.name == name)
				m_States[name] = state = new AnimationState { m_Clip = clip };
			return state;
		}

		public void AddClip(AnimationClip clip, string newName) { m_States[newName] = new AnimationState { m_Clip = clip }; }

		public bool isPlaying { get { foreach (AnimationState s in m_States.Values) if (s.Running) return true; return false; } }
		public bool IsPlaying(string name) { AnimationState s = State(name); return s != null && s.Running; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState state = State(animation);
			if (state == null)
				return false;
			Stop();
			state.time = 0f;
			state.m_Playing = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in m_States.Values) { s.time = s.time; s.m_Playing = false; } }
		public void Sample() { }

		public IEnumerator<AnimationState> GetEnumerator() { return m_States.Values.GetEnumerator(); }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; set; }
		public float length { get; set; }
	}

	/// <summary>Holds the parameters the scripts set; no state machine runs.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		public bool logWarnings = true;
		public float speed = 1f;

		T Get<T>(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(name); }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
