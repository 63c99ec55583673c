/*
 * Stand-in for NGUI's EventDelegate (the UI library is not in the repository): a callback kept in a
 * list that an NGUI component runs when its event happens.
 */
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_callback;

	public EventDelegate(Callback callback)
	{
		m_callback = callback;
	}

	/// <summary>
	/// Adds the callback unless the list already holds it.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		EventDelegate existing = list.Find(d => d.m_callback == callback);
		if (existing != null)
		{
			return existing;
		}
		EventDelegate added = new EventDelegate(callback);
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		return list.RemoveAll(d => d.m_callback == callback) > 0;
	}

	/// <summary>
	/// Runs every callback of the list; a callback may change the list meanwhile.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
		{
			d.Execute();
		}
	}

	public bool Execute()
	{
		if (m_callback == null)
		{
			return false;
		}
		m_callback();
		return true;
	}
}
