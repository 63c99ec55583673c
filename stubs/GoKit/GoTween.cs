/*
 * Stand-in for the GoKit tween library (not in the repository): a tween runs for its delay, then
 * its iterations of duration seconds each (PingPong plays the odd ones backwards), firing
 * onIterationStart as each iteration begins and onComplete at the end. A GoTween moves its
 * target's properties with the ease; a GoTweenChain runs its tweens and delays one after another.
 * Go steps the tweens it holds every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public abstract class AbstractGoTween
{
	/// <summary>
	/// Drops the tween from Go once it has completed.
	/// </summary>
	public bool autoRemoveOnComplete = true;

	protected float m_duration;
	protected float m_delay;
	protected int m_iterations = 1;
	protected GoLoopType m_loopType;
	protected Action<AbstractGoTween> m_onComplete;
	protected Action<AbstractGoTween> m_onIterationStart;
	private bool m_begun;
	private int m_iterationsStarted;

	public GoTweenState state { get; protected set; }
	/// <summary>
	/// Real time unless said otherwise: the GUI times its transitions in unscaled time and tweens
	/// them while the game is paused.
	/// </summary>
	public GoUpdateType updateType { get; protected set; } = GoUpdateType.Unscaled;
	public float totalElapsedTime { get; private set; }
	public int completedIterations { get; private set; }

	/// <summary>
	/// Delay plus every iteration; endless for -1 iterations.
	/// </summary>
	public float totalDuration
	{
		get { return m_iterations < 0 ? float.PositiveInfinity : m_delay + m_duration * m_iterations; }
	}

	public void play()
	{
		if (state == GoTweenState.Paused)
		{
			state = GoTweenState.Running;
		}
	}

	public void destroy()
	{
		state = GoTweenState.Destroyed;
		Go.removeTween(this);
	}

	public AbstractGoTween setOnCompleteHandler(Action<AbstractGoTween> onComplete)
	{
		m_onComplete = onComplete;
		return this;
	}

	/// <summary>
	/// For a coroutine to yield on: ends once the tween has completed or been destroyed.
	/// </summary>
	public IEnumerator waitForCompletion()
	{
		while (state != GoTweenState.Complete && state != GoTweenState.Destroyed)
		{
			yield return null;
		}
	}

	internal abstract bool containsTarget(object target);

	/// <summary>
	/// False once a target engine object has been destroyed.
	/// </summary>
	internal abstract bool isValid();

	/// <summary>
	/// Sets the tween at this time within one iteration (0 to duration).
	/// </summary>
	protected abstract void sample(float time);

	/// <summary>
	/// Called once, when the delay has passed and the first iteration starts.
	/// </summary>
	protected virtual void begin()
	{
	}

	internal void update(float deltaTime)
	{
		if (state == GoTweenState.Running)
		{
			goTo(totalElapsedTime + deltaTime);
		}
	}

	/// <summary>
	/// Moves the tween to this time since it was started, delay included.
	/// </summary>
	internal void goTo(float time)
	{
		totalElapsedTime = time;
		float t = time - m_delay;
		if (t < 0f || state == GoTweenState.Complete)
		{
			return;
		}
		if (!m_begun)
		{
			m_begun = true;
			begin();
		}

		bool done = m_iterations >= 0 && (m_duration <= 0f || t >= m_duration * m_iterations);
		int iteration = done ? Math.Max(m_iterations - 1, 0) : (int)(t / m_duration);
		while (m_iterationsStarted <= iteration)
		{
			completedIterations = m_iterationsStarted++;
			if (m_onIterationStart != null)
			{
				m_onIterationStart(this);
			}
		}
		completedIterations = done ? m_iterations : iteration;

		float within = done ? m_duration : t - iteration * m_duration;
		bool backwards = m_loopType == GoLoopType.PingPong && iteration % 2 == 1;
		sample(backwards ? m_duration - within : within);

		if (done)
		{
			state = GoTweenState.Complete;
			if (m_onComplete != null)
			{
				m_onComplete(this);
			}
		}
	}
}

public class GoTween : AbstractGoTween
{
	private readonly object m_target;
	private readonly GoTweenConfig m_config;
	private readonly bool m_isFrom;
	private readonly GoTweenUtils.EaseFunc m_ease;

	public GoTween(object target, float duration, GoTweenConfig config) : this(target, duration, config, false)
	{
	}

	internal GoTween(object target, float duration, GoTweenConfig config, bool isFrom)
	{
		m_target = target;
		m_config = config;
		m_isFrom = isFrom;
		m_duration = duration;
		m_delay = config.m_delay;
		m_iterations = config.m_iterations;
		m_loopType = config.m_loopType;
		m_onComplete = config.m_onComplete;
		m_onIterationStart = config.m_onIterationStart;
		m_ease = GoTweenUtils.easeFunctionForType(config.m_easeType);
	}

	public object target
	{
		get { return m_target; }
	}

	internal override bool containsTarget(object target)
	{
		return Equals(m_target, target);
	}

	internal override bool isValid()
	{
		UnityEngine.Object engineObject = m_target as UnityEngine.Object;
		return (object)engineObject == null || engineObject;
	}

	protected override void begin()
	{
		foreach (GoTweenProperty property in m_config.m_properties)
		{
			property.Prepare(m_target, m_isFrom);
		}
	}

	protected override void sample(float time)
	{
		float ratio = m_ease(time, 0f, 1f, m_duration);
		foreach (GoTweenProperty property in m_config.m_properties)
		{
			property.Apply(ratio);
		}
	}
}

public class GoTweenChain : AbstractGoTween
{
	/// <summary>
	/// A step of the chain: a tween, or a delay when tween is null.
	/// </summary>
	private struct Item
	{
		public AbstractGoTween tween;
		public float start;
	}

	private readonly List<Item> m_items = new List<Item>();

	public GoTweenChain() : this(new GoTweenCollectionConfig())
	{
	}

	/// <summary>
	/// A new chain starts running at once.
	/// </summary>
	public GoTweenChain(GoTweenCollectionConfig config)
	{
		updateType = config.m_updateType;
		Go.addTween(this);
	}

	public GoTweenChain append(AbstractGoTween tween)
	{
		m_items.Add(new Item { tween = tween, start = m_duration });
		m_duration += tween.totalDuration;
		return this;
	}

	public GoTweenChain appendDelay(float delay)
	{
		m_items.Add(new Item { start = m_duration });
		m_duration += delay;
		return this;
	}

	internal override bool containsTarget(object target)
	{
		return m_items.Exists(item => item.tween != null && item.tween.containsTarget(target));
	}

	internal override bool isValid()
	{
		return m_items.TrueForAll(item => item.tween == null || item.tween.isValid());
	}

	protected override void sample(float time)
	{
		foreach (Item item in m_items)
		{
			if (time < item.start)
			{
				break;
			}
			if (item.tween != null && item.tween.state == GoTweenState.Running)
			{
				item.tween.goTo(time - item.start);
			}
		}
	}
}
