/*
 * The tutorial pages: the page sets not yet viewed (or, with none new, every set viewed before),
 * one page at a time with its picture, text and page dots. Next and previous step through the
 * pages; closing (or going past the last page) marks the sets shown as viewed and returns to the
 * screen below. A page's action button goes to the hub screen it names.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIScreen_Tutorials : GUIScreen
{
	public const string HasShownIntroKey = "has_shown_intro";

	public UILabel descriptionLabel;
	public UITexture pageTexture;
	/// <summary> Resources folder of the page pictures. </summary>
	public string textureFolder = "Texture/";
	public GUIElementList pageDotList;
	public GUIButton nextButton;
	public GUIButton previousButton;
	public GUIButton actionButton;
	public UILabel actionButtonLabel;
	public GUIButton closeButton;

	private List<KeyValuePair<TutorialManager.PageSet, TutorialManager.Page>> m_pages = new List<KeyValuePair<TutorialManager.PageSet, TutorialManager.Page>>();
	private int m_pageIndex;
	private bool m_hasShownIntro;

	public bool HasNewTutorials { get { return TutorialManager.Instance.HasUnviewedPageSets(); } }

	/// <summary> The intro has been seen once (kept in PlayerPrefs). </summary>
	public bool HasShownIntro
	{
		get { return m_hasShownIntro; }
		set
		{
			m_hasShownIntro = value;
			PlayerPrefs.SetInt(HasShownIntroKey, value ? 1 : 0);
		}
	}

	public override bool OnBack()
	{
		Close();
		return true;
	}

	public override void OnOpening()
	{
		base.OnOpening();
		HasShownIntro = true;

		List<TutorialManager.PageSet> pageSets = TutorialManager.Instance.GetPageSetsToShow();
		if (pageSets.Count == 0)
			pageSets = TutorialManager.Instance.GetViewedPageSets();

		m_pages.Clear();
		foreach (TutorialManager.PageSet pageSet in pageSets)
		{
			foreach (TutorialManager.Page page in pageSet.pages)
				m_pages.Add(new KeyValuePair<TutorialManager.PageSet, TutorialManager.Page>(pageSet, page));
		}

		pageDotList.ClearElements();
		for (int i = 0; i < m_pages.Count; ++i)
		{
			pageDotList.AddElement<GUIElement_HubTutorialsPageDot>().button.Clicked = OnPageDotClicked;
		}
		pageDotList.UpdateElementPositions();
		ShowPage(0);
	}

	private void ShowPage(int index)
	{
		m_pageIndex = index;
		bool hasPage = index < m_pages.Count;
		previousButton.gameObject.SetActive(index > 0);
		nextButton.gameObject.SetActive(hasPage);
		if (!hasPage)
		{
			descriptionLabel.text = string.Empty;
			actionButton.gameObject.SetActive(false);
			return;
		}

		TutorialManager.Page page = m_pages[index].Value;
		GUIUtils.SetTerm(descriptionLabel, page.Description);
		pageTexture.mainTexture = Resources.Load<Texture>(textureFolder + page.textureName);
		bool hasAction = page.buttonAction != TutorialButtonAction.NoButton;
		actionButton.gameObject.SetActive(hasAction);
		if (hasAction)
			GUIUtils.SetTerm(actionButtonLabel, page.buttonText);
		for (int i = 0; i < pageDotList.ElementCount; ++i)
			pageDotList.GetElementAt<GUIElement_HubTutorialsPageDot>(i).IsSelected = i == index;
	}

	/// <summary> Marks every set shown as viewed. </summary>
	private void MarkViewed()
	{
		foreach (KeyValuePair<TutorialManager.PageSet, TutorialManager.Page> page in m_pages)
		{
			TutorialManager.Instance.MarkPageSetViewed(page.Key);
		}
		SaveGameManager.Save();
	}

	private void Close()
	{
		MarkViewed();
		if (!GUIScreenManager.PopScreen())
			GUIScreenManager.SetScreen<GUIScreen_Title>();
	}

	private void OnButtonClicked(GUIButton button)
	{
		if (button == nextButton)
		{
			if (m_pageIndex + 1 < m_pages.Count)
				ShowPage(m_pageIndex + 1);
			else
				Close();
		}
		else if (button == previousButton && m_pageIndex > 0)
		{
			ShowPage(m_pageIndex - 1);
		}
		else if (button == actionButton)
		{
			TutorialButtonAction action = m_pages[m_pageIndex].Value.buttonAction;
			Close();
			GUIScreen_HubScreenTransition transition = Get<GUIScreen_HubScreenTransition>();
			switch (action)
			{
			case TutorialButtonAction.ShowWorldMap: transition.TransitionTo(Get<GUIScreen_HubMainMissions>(), "map"); break;
			case TutorialButtonAction.ShowProfile: transition.TransitionTo(Get<GUIScreen_HubProfile>(), "profile"); break;
			case TutorialButtonAction.ShowShopBoosters: Get<GUIScreen_HubShop>().SetPruductTabs(false); transition.TransitionTo(Get<GUIScreen_HubShop>(), "shop"); break;
			case TutorialButtonAction.ShowPhotos: transition.TransitionTo(Get<GUIScreen_HubPhotos>(), "photos"); break;
			}
		}
		else if (button == closeButton)
		{
			Close();
		}
	}

	private void OnPageDotClicked(GUIButton button)
	{
		int index = pageDotList.FindElementIndex<GUIElement_HubTutorialsPageDot>(d => d.button == button);
		if (index >= 0)
			ShowPage(index);
	}

	protected override void Awake()
	{
		base.Awake();
		m_hasShownIntro = PlayerPrefs.GetInt(HasShownIntroKey) != 0;
		nextButton.Clicked += OnButtonClicked;
		previousButton.Clicked += OnButtonClicked;
		actionButton.Clicked += OnButtonClicked;
		closeButton.Clicked += OnButtonClicked;
	}
}
