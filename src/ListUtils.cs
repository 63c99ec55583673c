/*
 * Extension methods over IList<T> for shuffling, comparing, searching, counting, adding without
 * duplicates and removing by predicate, all walking the list by index. Searches return the first
 * match or null. The add and remove methods change the list they are called on rather than
 * building a new one.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public static class ListUtils 
{
	/// <summary>
	/// Fisher-Yates shuffle from the end. The int Random.Range excludes its max, so k falls in 0..n
	/// and an item may stay in place; a list of three swaps slot 2 with one of 0..2, then slot 1
	/// with 0 or 1.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list)  
	{
	    int n = list.Count;
	    while (n > 1) 
	    {
	        n--;
	        int k = (int) UnityEngine.Random.Range(0, n + 1);
	        T value = list[k];
	        list[k] = list[n];
	        list[n] = value;
	    }
	}

	/// <summary>
	/// The returned list contains all items contained in thisList that are not also contained in otherList.
	/// </summary>
	public static IList<T> Except<T>(this IList<T> thisList, IList<T> otherList) 
	{
		// Works on a copy, and Remove drops only the first equal item, so [a, a, b] except [a]
		// gives [a, b].
		List<T> retVal = new List<T>(thisList);
		int ii = 0, len = otherList.Count;
		for (; ii < len; ++ii)
		{
			retVal.Remove(otherList[ii]);
		}
		return retVal;
	}

	/// <summary>
	/// Evaluate every item in both lists and return true if they match, false otherwise.
	/// </summary>
	public static bool Matches<T>(this IList<T> thisList, IList<T> otherList) where T : class
	{
		if (thisList.Count != otherList.Count) return false;
		int ii = 0, len = thisList.Count;
		for (; ii < len; ++ii)
		{
			// With T constrained to class, != compares references, so equal but distinct objects
			// fail the match.
			if (thisList[ii] != otherList[ii]) return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true if the contents of the lists matches, but not necessarily in the same order.
	/// </summary>
	public static bool MatchesAnyOrder<T>(this IList<T> thisList, IList<T> otherList)  where T : class
	{
		// Containment is tested both ways, so the order of items does not matter.
		return thisList.Count == otherList.Count && thisList.ContainsAll(otherList) && otherList.ContainsAll(thisList);
	}
	
	public static T Find<T>(this IList<T> thisList, Predicate<T> func) where T : class
	{
		int ii = 0, len = thisList.Count;
		for (; ii < len; ++ii)
		{
			if (func(thisList[ii]))
				return thisList[ii];
		}
		return null;
	}
	
	public static T FindByType<T>(this IList<T> thisList, System.Type type) where T : class 
	{
		int ii = 0, len = thisList.Count;
		for (; ii < len; ++ii)
		{
			// Exact type match, so instances of subclasses of type are skipped.
			if (thisList[ii].GetType() == type)
				return thisList[ii];
		}
		return null;
	}
	
	public static T FindByName<T>(this IList<T> thisList, string name) where T : UnityEngine.Object
	{
		int ii = 0, len = thisList.Count;
		for (; ii < len; ++ii)
		{
			if (thisList[ii].name == name)
				return thisList[ii];
		}
		return null;
	}

	public static void ForEach<T>(this IList<T> thisList, Action<T> func) where T : class 
	{
		int ii = 0, len = thisList.Count;
		for (; ii < len; ++ii)
		{
			func(thisList[ii]);
		}
	}
	
	public static int Count<T>(this IList<T> thisList, Predicate<T> func) where T : class 
	{
		int count = 0;
		int ii = 0, len = thisList.Count;
		for (; ii < len; ++ii)
		{
			if (func(thisList[ii]))
				count++;
		}
		return count;
	}

	public static bool Contains<T>(this IList<T> thisList, T item) where T : class 
	{
		return thisList.Contains(item);
	}
	
	/// <summary>
	/// For each item in otherList, check if it exists in thisList. If not, then return false.
	/// Return true if match found for all items.
	/// </summary>
	public static bool ContainsAll<T>(this IList<T> thisList, IList<T> otherList) where T : class 
	{
		int ii = 0, len = otherList.Count;
		for (; ii < len; ++ii)
		{
			if (thisList.Contains(otherList[ii]) == false)
				return false;
		}
		return true;
	}


	/// <summary>
	/// For each item in otherList, check if it already exists in thisList. If it doesn't exist then add it to thisList.
	/// This is so we don't need to clear thisList before adding, thus avoiding allocation overhead.
	/// </summary>
	public static void AddRangeUnique<T>(this IList<T> thisList, IList<T> otherList) where T : class 
	{
		int ii = 0, len = otherList.Count;
		for (; ii < len; ++ii)
		{
			// Checked against the growing thisList, so repeats inside otherList are added once.
			if (thisList.Contains(otherList[ii]) == false)
				thisList.Add(otherList[ii]);
		}
	}
	
	/// <summary>
	/// Removes all items that match the predicate func, in place.
	/// </summary>
	public static void RemoveAllNoAlloc<T>(this IList<T> thisList, Predicate<T> func) where T : class 
	{
		int ii = 0;
		while (ii < thisList.Count)
		{
			if (func(thisList[ii]))
			{
				thisList.RemoveAt(ii);
				// The index stays put after RemoveAt because later items shift down into it, and
				// the kept items stay in order.
				continue;
			}
			ii++;
		}
	}

}
