/*
 * Swaps the replacement fonts of a fixed set of shared UIFont references to suit the current
 * localization language. Awake records each reference's existing replacement as a default. Start
 * forces the language to Chinese (PRC) and applies that language's fonts. SetLanguage reapplies
 * the fonts and raises LanguageChanged when the language changes, and OnDestroy puts the recorded
 * defaults back. The numbersbmp slot is never read or written.
 */
using System;
using I2.Loc;
using UnityEngine;

public class LocManager : Singleton<LocManager>
{
	[Serializable]
	public class FontSet
	{
		public UIFont title;

		public UIFont header;

		public UIFont general;

		public UIFont button;

		public UIFont name;

		public UIFont numbers;

		public UIFont numbersbmp;
	}

	[Serializable]
	public class LanguageFontData
	{
		public string languageName;

		public FontSet fontOverrides;
	}

	public FontSet fontReferences;

	public LanguageFontData[] fontMap;

	/// <summary>
	/// Replacements captured in Awake; SetUpLanguageFonts falls back to these per slot and
	/// OnDestroy restores them.
	/// </summary>
	private FontSet m_fontDefaults = new FontSet();

	public static Action LanguageChanged;

	public bool IsCurrentLanguage(string languageName)
	{
		return LanguageSource.AreTheSameLanguage(LocalizationManager.CurrentLanguage, languageName);
	}

	public void SetLanguage(string languageName)
	{
		string currentLanguage = LocalizationManager.CurrentLanguage;
		LocalizationManager.CurrentLanguage = languageName;
		// Compares against the value read back from LocalizationManager, so setting the current
		// language again neither reloads fonts nor fires LanguageChanged.
		if (LocalizationManager.CurrentLanguage != currentLanguage)
		{
			SetUpLanguageFonts();
			if (LanguageChanged != null)
			{
				LanguageChanged();
			}
		}
	}

	private void InitFont(UIFont fontRef, ref UIFont fontDefault)
	{
		fontDefault = fontRef.replacement;
	}

	protected override void Awake()
	{
		base.Awake();
		InitFont(fontReferences.title, ref m_fontDefaults.title);
		InitFont(fontReferences.header, ref m_fontDefaults.header);
		InitFont(fontReferences.general, ref m_fontDefaults.general);
		InitFont(fontReferences.button, ref m_fontDefaults.button);
		InitFont(fontReferences.name, ref m_fontDefaults.name);
		InitFont(fontReferences.numbers, ref m_fontDefaults.numbers);
	}

	private void Start()
	{
		// Assigned directly rather than through SetLanguage, so LanguageChanged is not raised at
		// startup.
		LocalizationManager.CurrentLanguage = "Chinese (PRC)";
		SetUpLanguageFonts();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		fontReferences.title.replacement = m_fontDefaults.title;
		fontReferences.header.replacement = m_fontDefaults.header;
		fontReferences.general.replacement = m_fontDefaults.general;
		fontReferences.button.replacement = m_fontDefaults.button;
		fontReferences.name.replacement = m_fontDefaults.name;
		fontReferences.numbers.replacement = m_fontDefaults.numbers;
	}

	private void SetUpLanguageFonts()
	{
		string languageName = LocalizationManager.CurrentLanguage;
		// Tries an exact case-insensitive name match first, so "chinese (prc)" matches "Chinese
		// (PRC)". The looser AreTheSameLanguage test runs only if no entry matches, so an exact
		// entry wins over a related one.
		LanguageFontData languageFontData = ListUtils.Find(fontMap, (LanguageFontData elem) => string.Equals(elem.languageName, languageName, StringComparison.OrdinalIgnoreCase));
		if (languageFontData == null)
		{
			languageFontData = ListUtils.Find(fontMap, (LanguageFontData elem) => LanguageSource.AreTheSameLanguage(elem.languageName, languageName));
		}
		// With no matching entry, the replacements keep whatever they were set to before.
		if (languageFontData != null)
		{
			// Unity's object truth test treats an unassigned override as false, so that slot uses
			// the default captured in Awake.
			fontReferences.title.replacement = (languageFontData.fontOverrides.title ? languageFontData.fontOverrides.title : m_fontDefaults.title);
			fontReferences.header.replacement = (languageFontData.fontOverrides.header ? languageFontData.fontOverrides.header : m_fontDefaults.header);
			fontReferences.general.replacement = (languageFontData.fontOverrides.general ? languageFontData.fontOverrides.general : m_fontDefaults.general);
			fontReferences.button.replacement = (languageFontData.fontOverrides.button ? languageFontData.fontOverrides.button : m_fontDefaults.button);
			fontReferences.name.replacement = (languageFontData.fontOverrides.name ? languageFontData.fontOverrides.name : m_fontDefaults.name);
			fontReferences.numbers.replacement = (languageFontData.fontOverrides.numbers ? languageFontData.fontOverrides.numbers : m_fontDefaults.numbers);
		}
	}
}
