/*
 * Stand-in for the GoKit tween library (not in the repository): the settings of one tween (the
 * properties it moves, ease, delay, iterations and callbacks) and of a chain (its clock). A
 * property is found on the target by name, property or field, as GoKit does; its start is read
 * when the tween starts and the end is the value given, or start + value when relative.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class GoTweenConfig
{
	internal readonly List<GoTweenProperty> m_properties = new List<GoTweenProperty>();
	internal float m_delay;
	internal int m_iterations = 1;
	internal GoLoopType m_loopType;
	internal GoEaseType m_easeType = GoEaseType.Linear;
	internal Action<AbstractGoTween> m_onComplete;
	internal Action<AbstractGoTween> m_onIterationStart;

	public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Add("position", endValue, isRelative); }
	public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Add("localPosition", endValue, isRelative); }
	public GoTweenConfig scale(Vector3 endValue, bool isRelative = false) { return Add("localScale", endValue, isRelative); }
	public GoTweenConfig scale(float endValue, bool isRelative = false) { return Add("localScale", Vector3.one * endValue, isRelative); }
	public GoTweenConfig rotation(Vector3 endValue, bool isRelative = false) { return Add("eulerAngles", endValue, isRelative); }
	public GoTweenConfig rotation(Quaternion endValue, bool isRelative = false) { return Add("rotation", endValue, isRelative); }
	public GoTweenConfig localRotation(Vector3 endValue, bool isRelative = false) { return Add("localEulerAngles", endValue, isRelative); }
	public GoTweenConfig localRotation(Quaternion endValue, bool isRelative = false) { return Add("localRotation", endValue, isRelative); }
	public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
	public GoTweenConfig intProp(string propertyName, int endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }
	public GoTweenConfig colorProp(string propertyName, Color endValue, bool isRelative = false) { return Add(propertyName, endValue, isRelative); }

	public GoTweenConfig setEaseType(GoEaseType easeType)
	{
		m_easeType = easeType;
		return this;
	}

	public GoTweenConfig setDelay(float seconds)
	{
		m_delay = seconds;
		return this;
	}

	/// <summary>
	/// Runs the tween this many times (-1 for ever); PingPong plays every other run backwards.
	/// </summary>
	public GoTweenConfig setIterations(int iterations, GoLoopType loopType)
	{
		m_iterations = iterations;
		m_loopType = loopType;
		return this;
	}

	public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	public GoTweenConfig onIterationStart(Action<AbstractGoTween> onIterationStart)
	{
		m_onIterationStart = onIterationStart;
		return this;
	}

	private GoTweenConfig Add(string propertyName, object endValue, bool isRelative)
	{
		m_properties.Add(new GoTweenProperty(propertyName, endValue, isRelative));
		return this;
	}
}

public class GoTweenCollectionConfig
{
	internal GoUpdateType m_updateType = GoUpdateType.Unscaled;

	public GoTweenCollectionConfig setUpdateType(GoUpdateType updateType)
	{
		m_updateType = updateType;
		return this;
	}
}

/// <summary>
/// One named value of a target moved from its start to its end value.
/// </summary>
internal class GoTweenProperty
{
	private readonly string m_name;
	private readonly object m_value;
	private readonly bool m_isRelative;
	private object m_target;
	private PropertyInfo m_property;
	private FieldInfo m_field;
	private object m_start;
	private object m_end;

	public GoTweenProperty(string name, object value, bool isRelative)
	{
		m_name = name;
		m_value = value;
		m_isRelative = isRelative;
	}

	/// <summary>
	/// Reads the start value; a "from" tween runs from the given value to the current one instead.
	/// </summary>
	public void Prepare(object target, bool isFrom)
	{
		m_target = target;
		for (Type type = target.GetType(); type != null && m_property == null && m_field == null; type = type.BaseType)
		{
			const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
			m_property = type.GetProperty(m_name, flags);
			m_field = m_property == null ? type.GetField(m_name, flags) : null;
		}
		if (m_property == null && m_field == null)
		{
			Debug.LogWarning("GoTween: " + target.GetType().Name + " has no property or field " + m_name);
			return;
		}

		object current = m_property != null ? m_property.GetValue(target) : m_field.GetValue(target);
		object given = m_isRelative ? Offset(current, m_value) : m_value;
		m_start = isFrom ? given : current;
		m_end = isFrom ? current : given;
	}

	/// <summary>
	/// Sets the value at an eased ratio between start (0) and end (1); eases may overshoot.
	/// </summary>
	public void Apply(float ratio)
	{
		object value;
		if (m_start == null)
		{
			return;
		}
		if (m_start is float)
		{
			value = Mathf.LerpUnclamped((float)m_start, (float)m_end, ratio);
		}
		else if (m_start is int)
		{
			value = Mathf.RoundToInt(Mathf.LerpUnclamped((int)m_start, (int)m_end, ratio));
		}
		else if (m_start is Vector3)
		{
			value = Vector3.LerpUnclamped((Vector3)m_start, (Vector3)m_end, ratio);
		}
		else if (m_start is Color)
		{
			value = Color.LerpUnclamped((Color)m_start, (Color)m_end, ratio);
		}
		else
		{
			value = Quaternion.SlerpUnclamped((Quaternion)m_start, (Quaternion)m_end, ratio);
		}

		if (m_property != null)
		{
			m_property.SetValue(m_target, value);
		}
		else
		{
			m_field.SetValue(m_target, value);
		}
	}

	private static object Offset(object current, object offset)
	{
		if (current is float)
		{
			return (float)current + (float)offset;
		}
		if (current is int)
		{
			return (int)current + (int)offset;
		}
		if (current is Vector3)
		{
			return (Vector3)current + (Vector3)offset;
		}
		if (current is Color)
		{
			return (Color)current + (Color)offset;
		}
		return (Quaternion)current * (Quaternion)offset;
	}
}
