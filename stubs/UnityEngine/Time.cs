/*
 * Stand-in for UnityEngine.Time (the engine is not here): every value is driven by EngineHost.RunFrame at its
 * fixed frame time, so runs and tests repeat exactly (realtimeSinceStartup too follows the frames, not the clock).
 */
using System;

namespace UnityEngine
{
	public static class Time
	{
		static double s_Time, s_UnscaledTime, s_Realtime, s_FixedTime;
		static float s_DeltaTime, s_UnscaledDeltaTime;
		static float s_TimeScale = 1f, s_FixedDeltaTime = 0.02f;
		static int s_FrameCount;
		static bool s_InFixedStep;

		public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }
		public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }
		public static float unscaledTime { get { return (float)s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)s_Realtime; } }
		public static float fixedTime { get { return (float)s_FixedTime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = Math.Max(0.0001f, value); } }

		internal static void HostReset()
		{
			s_Time = s_UnscaledTime = s_Realtime = s_FixedTime = 0.0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_TimeScale = 1f;
			s_FixedDeltaTime = 0.02f;
			s_FrameCount = 0;
			s_InFixedStep = false;
		}

		internal static void HostBeginFrame(float frameTime)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = frameTime;
			s_UnscaledTime += frameTime;
			s_Realtime += frameTime;
			s_DeltaTime = frameTime * s_TimeScale;
			s_Time += s_DeltaTime;
		}

		/// <summary>Starts the next fixed step when scaled time has moved a fixed step past the last one.</summary>
		internal static bool HostBeginFixedStep()
		{
			if (s_FixedTime + s_FixedDeltaTime > s_Time + 1e-6)
				return false;
			s_FixedTime += s_FixedDeltaTime;
			s_InFixedStep = true;
			return true;
		}

		internal static void HostEndFixedStep() { s_InFixedStep = false; }
	}
}
