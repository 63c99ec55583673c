/*
 * Stand-in for the GoKit tween library (not in the repository): the ease, loop, update and state
 * kinds the game names, and the ease equations. Every ease is f(t, b, c, d): elapsed time t,
 * start b, change c, duration d. Punch and ElasticPunch start and end at b and shake towards b + c
 * in between, so a punch returns to where it began.
 */
using System;
using UnityEngine;

public enum GoEaseType
{
	Linear,
	SineOut,
	SineInOut,
	QuadIn,
	QuadOut,
	QuadInOut,
	CubicIn,
	CubicOut,
	CubicInOut,
	InOutCubic,
	QuartIn,
	QuartOut,
	QuintIn,
	QuintOut,
	BackIn,
	BackOut,
	BounceOut,
	ElasticEaseOut,
	Punch,
	ElasticPunch,
}

public enum GoLoopType
{
	RestartFromBeginning,
	PingPong,
}

/// <summary>
/// Which clock drives a tween: the game's scaled frame time or real (unscaled) time.
/// </summary>
public enum GoUpdateType
{
	Update,
	Unscaled,
}

public enum GoTweenState
{
	Running,
	Paused,
	Complete,
	Destroyed,
}

public static class GoTweenUtils
{
	public delegate float EaseFunc(float t, float b, float c, float d);

	private const float BackOvershoot = 1.70158f;

	public static EaseFunc easeFunctionForType(GoEaseType easeType)
	{
		switch (easeType)
		{
		case GoEaseType.SineOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * Mathf.Sin(t / d * Mathf.PI * 0.5f) + b;
		case GoEaseType.SineInOut: return (t, b, c, d) => Guard(t, b, c, d) ?? -c * 0.5f * (Mathf.Cos(Mathf.PI * t / d) - 1f) + b;
		case GoEaseType.QuadIn: return (t, b, c, d) => Guard(t, b, c, d) ?? c * Power(t / d, 2) + b;
		case GoEaseType.QuadOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * (1f - Power(1f - t / d, 2)) + b;
		case GoEaseType.QuadInOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * InOut(t / d, 2) + b;
		case GoEaseType.CubicIn: return (t, b, c, d) => Guard(t, b, c, d) ?? c * Power(t / d, 3) + b;
		case GoEaseType.CubicOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * (1f - Power(1f - t / d, 3)) + b;
		case GoEaseType.CubicInOut:
		case GoEaseType.InOutCubic: return (t, b, c, d) => Guard(t, b, c, d) ?? c * InOut(t / d, 3) + b;
		case GoEaseType.QuartIn: return (t, b, c, d) => Guard(t, b, c, d) ?? c * Power(t / d, 4) + b;
		case GoEaseType.QuartOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * (1f - Power(1f - t / d, 4)) + b;
		case GoEaseType.QuintIn: return (t, b, c, d) => Guard(t, b, c, d) ?? c * Power(t / d, 5) + b;
		case GoEaseType.QuintOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * (1f - Power(1f - t / d, 5)) + b;
		case GoEaseType.BackIn: return (t, b, c, d) => Guard(t, b, c, d) ?? c * BackIn(t / d) + b;
		case GoEaseType.BackOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * (1f - BackIn(1f - t / d)) + b;
		case GoEaseType.BounceOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * BounceOut(t / d) + b;
		case GoEaseType.ElasticEaseOut: return (t, b, c, d) => Guard(t, b, c, d) ?? c * (1f + Decay(t / d, 0.3f)) + b;
		case GoEaseType.Punch: return (t, b, c, d) => (d <= 0f || t <= 0f || t >= d) ? b : c * Shake(t / d, 0.3f) + b;
		case GoEaseType.ElasticPunch: return (t, b, c, d) => (d <= 0f || t <= 0f || t >= d) ? b : c * Shake(t / d, 0.2f) + b;
		default: return (t, b, c, d) => Guard(t, b, c, d) ?? c * t / d + b;
		}
	}

	/// <summary>
	/// Ends and zero durations: the start before time begins, the end value once it is over.
	/// </summary>
	private static float? Guard(float t, float b, float c, float d)
	{
		if (d <= 0f || t >= d)
		{
			return b + c;
		}
		if (t <= 0f)
		{
			return b;
		}
		return null;
	}

	private static float Power(float x, int n)
	{
		return (float)Math.Pow(x, n);
	}

	/// <summary>
	/// Accelerates over the first half and mirrors it over the second.
	/// </summary>
	private static float InOut(float r, int n)
	{
		return r < 0.5f ? 0.5f * Power(2f * r, n) : 1f - 0.5f * Power(2f - 2f * r, n);
	}

	private static float BackIn(float r)
	{
		return r * r * ((BackOvershoot + 1f) * r - BackOvershoot);
	}

	/// <summary>
	/// A ball dropped at 1 landing at 1 and bouncing three times, each bounce lower.
	/// </summary>
	private static float BounceOut(float r)
	{
		const float k = 7.5625f;
		if (r < 1f / 2.75f)
		{
			return k * r * r;
		}
		if (r < 2f / 2.75f)
		{
			r -= 1.5f / 2.75f;
			return k * r * r + 0.75f;
		}
		if (r < 2.5f / 2.75f)
		{
			r -= 2.25f / 2.75f;
			return k * r * r + 0.9375f;
		}
		r -= 2.625f / 2.75f;
		return k * r * r + 0.984375f;
	}

	/// <summary>
	/// A sine wave of the given period (in fractions of the duration) that starts at -1 and decays
	/// exponentially to about zero by the end.
	/// </summary>
	private static float Decay(float r, float period)
	{
		return Mathf.Pow(2f, -10f * r) * Mathf.Sin((r - period * 0.25f) * (2f * Mathf.PI) / period);
	}

	/// <summary>
	/// The same decaying wave started at zero, so a punch leaves its start smoothly and settles back.
	/// </summary>
	private static float Shake(float r, float period)
	{
		return Mathf.Pow(2f, -10f * r) * Mathf.Sin(r * (2f * Mathf.PI) / period);
	}
}
