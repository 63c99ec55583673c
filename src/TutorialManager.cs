/*
 * Decides which tutorial page sets to show and records which were viewed, as save properties keyed
 * by "Tutorial-" plus the set name, where a non-zero value means viewed. A set is shown when it is
 * unviewed, its condition is met and its skip condition is not. At Start, sets already covered by
 * their skip condition are marked viewed, so they never appear later. Page set names act as
 * identifiers, so duplicate names share one saved key.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TutorialManager : Singleton<TutorialManager>
{
	[Serializable]
	public class Page
	{
		public string textureName;
		public string description;
		public string gamepadDescription;
		public TutorialButtonAction buttonAction;
		public string buttonText;

		public CommentMessage[] commentMessages;

		public string Description
		{
			get
			{
				// The gamepad text is used only on Android TV and only when it is non-empty;
				// otherwise the normal description is used.
				if (!string.IsNullOrEmpty(this.gamepadDescription) && PlatformUtils.IsAndroidTV())
				{
					return this.gamepadDescription;
				}

				return this.description;
			}
		}
	}

	[Serializable]
	public class PageSet
	{
		public string name;
		public TutorialCondition condition;
		public TutorialCondition skipCondition;

		public GUIScreen hubScreen;
		public Page[] pages;
	}

	public List<PageSet> pageSets;

	private const string PageSetKeyPrefix = "Tutorial-";

	public bool HasUnviewedPageSets()
	{
		return (pageSets.Find(p => ShouldShowPageSet(p)) != null);
	}

	public PageSet GetPageSet(string pageSetName)
	{
		// Returns the first set with that name, or null when none matches.
		return pageSets.Find(p => p.name == pageSetName);
	}

	public void UpdateSkippedPageSets()
	{
		foreach (PageSet pageSet in pageSets)
		{
			if (!HasPageSetBeenViewed(pageSet))
			{
				// Has the page set been skipped? If so, don't show it.
				if (pageSet.condition.IsMet() && pageSet.skipCondition.IsMet())
				{
					MarkPageSetViewed(pageSet);
				}
			}
		}
	}

	public bool ShouldShowPageSet(string pageSetName)
	{
		PageSet pageSet = GetPageSet(pageSetName);

		if (pageSet == null)
		{
			return false;
		}

		return ShouldShowPageSet(pageSet);
	}

	public List<PageSet> GetPageSetsToShow()
	{
		List<PageSet> pageSetsToShow = pageSets.FindAll(p => ShouldShowPageSet(p));
		return pageSetsToShow;
	}

	public List<PageSet> GetViewedPageSets()
	{
		return pageSets.FindAll(p => HasPageSetBeenViewed(p));
	}

	public void MarkPageSetViewed(PageSet pageSet)
	{
		// Stores 1, which is the only value that matters here because HasPageSetBeenViewed tests
		// for non-zero.
		SaveGameManager.SetProperty(GetPageSetKey(pageSet), 1);
	}

	public void ResetViewedPageSets()
	{
		foreach (PageSet pageSet in pageSets)
		{
			// Deleting the key makes GetProperty read it as unviewed, on the assumption that a
			// missing property reads as 0.
			SaveGameManager.DeleteProperty(GetPageSetKey(pageSet));
		}
	}

	private string GetPageSetKey(PageSet pageSet)
	{
		return PageSetKeyPrefix + pageSet.name;
	}

	private bool ShouldShowPageSet(PageSet pageSet)
	{
		// Only show a page set if it hasn't been viewed before and its condition is true.
		if (HasPageSetBeenViewed(pageSet))
		{
			return false;
		}

		if (pageSet.condition.IsMet() == false)
		{
			return false;
		}

		// Only show the page set if its skip condition is false.
		if (pageSet.skipCondition.IsMet())
		{
			return false;
		}

		return true;
	}

	private bool HasPageSetBeenViewed(PageSet pageSet)
	{
		int pageSetViewed = SaveGameManager.GetProperty(GetPageSetKey(pageSet));
		return (pageSetViewed != 0);
	}

	protected void Start()
	{
		this.UpdateSkippedPageSets();
	}
}
