/*
 * Stand-in for the GoKit tween library (not in the repository): Go holds the running tweens and
 * steps them from a hidden object's Update, each by the scaled or the unscaled frame time as its
 * update type says. Tweens whose target was destroyed are dropped, and so are completed ones that
 * auto-remove.
 */
using System.Collections.Generic;
using UnityEngine;

public class Go : MonoBehaviour
{
	private static Go s_instance;
	private static readonly List<AbstractGoTween> s_tweens = new List<AbstractGoTween>();

	/// <summary>
	/// Tweens the target's properties from their current values to the config's.
	/// </summary>
	public static GoTween to(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config);
		addTween(tween);
		return tween;
	}

	/// <summary>
	/// Tweens the target's properties from the config's values to their current ones.
	/// </summary>
	public static GoTween from(object target, float duration, GoTweenConfig config)
	{
		GoTween tween = new GoTween(target, duration, config, true);
		addTween(tween);
		return tween;
	}

	public static void addTween(AbstractGoTween tween)
	{
		if (s_instance == null)
		{
			GameObject runner = new GameObject("GoKit");
			DontDestroyOnLoad(runner);
			s_instance = runner.AddComponent<Go>();
		}
		if (!s_tweens.Contains(tween))
		{
			s_tweens.Add(tween);
		}
	}

	public static bool removeTween(AbstractGoTween tween)
	{
		return s_tweens.Remove(tween);
	}

	/// <summary>
	/// Destroys every tween, or chain holding a tween, of this target.
	/// </summary>
	public static void killAllTweensWithTarget(object target)
	{
		foreach (AbstractGoTween tween in s_tweens.ToArray())
		{
			if (tween.containsTarget(target))
			{
				tween.destroy();
			}
		}
	}

	private void Update()
	{
		foreach (AbstractGoTween tween in s_tweens.ToArray())
		{
			if (!tween.isValid())
			{
				tween.destroy();
				continue;
			}
			tween.update(tween.updateType == GoUpdateType.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
			if (tween.state == GoTweenState.Complete && tween.autoRemoveOnComplete)
			{
				removeTween(tween);
			}
		}
	}

	private void OnDestroy()
	{
		if (s_instance == this)
		{
			s_instance = null;
			s_tweens.Clear();
		}
	}
}
