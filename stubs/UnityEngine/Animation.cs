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
		internal Animation m_Owner;
		internal bool m_Playing;
		float m_Time, m_SetAt;

		public AnimationClip clip { get { return m_Clip; } }
		public float speed = 1f;
		public WrapMode wrapMode;
		public bool enabled { get { return m_Playing; } set { time = time; m_Playing = value; } }
		public float length { get { return m_Clip.length; } }
		public float time
		{
			get { return m_Time + (m_Playing ? (Time.time - m_SetAt) * speed : 0f); }
			set { m_Time = value; m_SetAt = Time.time; }
		}
		public float normalizedTime { get { return length > 0f ? time / length : 1f; } set { time = value * length; } }
		internal bool Running { get { return m_Playing && (Wrap == WrapMode.Loop || Wrap == WrapMode.PingPong || Wrap == WrapMode.ClampForever || time < length); } }
		WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : m_Clip.wrapMode != WrapMode.Default ? m_Clip.wrapMode : m_Owner.wrapMode; } }
	}

	/// <summary>The clips it can play are its default clip and those the scene added with AddClip.</summary>
	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public WrapMode wrapMode;
		Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] { get { return State(name); } }

		AnimationState State(string name)
		{
			AnimationState state;
			if (!m_States.TryGetValue(name, out state) && clip != null && clip.name == name)
				m_States[name] = state = new AnimationState { m_Clip = clip, m_Owner = this };
			return state;
		}

		public AnimationClip GetClip(string name) { AnimationState s = State(name); return s != null ? s.clip : null; }
		public void AddClip(AnimationClip clip, string newName) { m_States[newName] = new AnimationState { m_Clip = clip, m_Owner = this }; }

		public bool isPlaying { get { foreach (AnimationState s in m_States.Values) if (s.Running) return true; return false; } }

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
		/// <summary>Nothing is posed (no skeleton is drawn).</summary>
		public void Sample() { }
	}

	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; set; }
		public float length { get; set; }
	}

	/// <summary>Holds the parameters the scripts set; no state machine runs.</summary>
	public class Animator : Behaviour
	{
		Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		public bool logWarnings = true;

		T Get<T>(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is T ? (T)v : default(T); }

		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public int GetInteger(string name) { return Get<int>(name); }
		public void SetTrigger(string name) { m_Parameters[name] = true; }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}
}
