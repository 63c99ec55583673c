/*
 * Stand-in for I2 Localization's LocalizationManager and LanguageSource: one term table loaded
 * from a plain tab-separated data file (I2Languages.tsv, shipped with the game's code: a header
 * "Term<TAB>Language name[code]..." and one row per term), the current language and lookups.
 * A stand-in: the real library reads its sources from the editor's assets.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace I2.Loc
{
	public class LanguageSource
	{
		public const string DataFileName = "I2Languages.tsv";

		internal List<string> m_languageNames = new List<string>();
		internal List<string> m_languageCodes = new List<string>();
		internal Dictionary<string, string[]> m_terms = new Dictionary<string, string[]>();

		/// <summary>
		/// Two names are the same language when they match once any region in brackets is left out,
		/// so "Chinese (PRC)" and "Chinese" are the same language.
		/// </summary>
		public static bool AreTheSameLanguage(string language1, string language2)
		{
			return string.Equals(BaseName(language1), BaseName(language2), StringComparison.OrdinalIgnoreCase);
		}

		static string BaseName(string language)
		{
			if (language == null)
			{
				return string.Empty;
			}
			int bracket = language.IndexOf('(');
			return (bracket >= 0 ? language.Substring(0, bracket) : language).Trim();
		}

		internal static LanguageSource Load()
		{
			LanguageSource source = new LanguageSource();
			string text = ReadDataText();
			if (text == null)
			{
				return source;
			}
			string[] lines = text.Replace("\r", string.Empty).Split('\n');
			string[] header = lines[0].Split('\t');
			for (int i = 1; i < header.Length; ++i)
			{
				string name = header[i];
				string code = string.Empty;
				int open = name.IndexOf('[');
				if (open >= 0)
				{
					code = name.Substring(open + 1).TrimEnd(']');
					name = name.Substring(0, open);
				}
				source.m_languageNames.Add(name.Trim());
				source.m_languageCodes.Add(code.Trim());
			}
			for (int l = 1; l < lines.Length; ++l)
			{
				string[] fields = lines[l].Split('\t');
				if (fields.Length < 2 || fields[0].Length == 0)
				{
					continue;
				}
				string[] translations = new string[source.m_languageNames.Count];
				for (int i = 0; i < translations.Length; ++i)
				{
					translations[i] = i + 1 < fields.Length ? fields[i + 1] : string.Empty;
				}
				source.m_terms[fields[0]] = translations;
			}
			return source;
		}

		static string ReadDataText()
		{
			string path = Path.Combine(AppContext.BaseDirectory, DataFileName);
			if (File.Exists(path))
			{
				return File.ReadAllText(path);
			}
			using (Stream stream = typeof(LanguageSource).Assembly.GetManifestResourceStream(DataFileName))
			{
				if (stream == null)
				{
					return null;
				}
				using (StreamReader reader = new StreamReader(stream))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}

	public static class LocalizationManager
	{
		static LanguageSource s_source = null;
		static int s_languageIndex = 0;

		static LanguageSource Source
		{
			get
			{
				if (s_source == null)
				{
					s_source = LanguageSource.Load();
				}
				return s_source;
			}
		}

		/// <summary>
		/// Setting a name the source does not hold leaves the language as it was; a name of the
		/// same language (another region) selects the source's one.
		/// </summary>
		public static string CurrentLanguage
		{
			get { return s_languageIndex < Source.m_languageNames.Count ? Source.m_languageNames[s_languageIndex] : string.Empty; }
			set
			{
				int index = Source.m_languageNames.FindIndex(n => string.Equals(n, value, StringComparison.OrdinalIgnoreCase));
				if (index < 0)
				{
					index = Source.m_languageNames.FindIndex(n => LanguageSource.AreTheSameLanguage(n, value));
				}
				if (index >= 0)
				{
					s_languageIndex = index;
				}
			}
		}

		public static string CurrentLanguageCode
		{
			get { return s_languageIndex < Source.m_languageCodes.Count ? Source.m_languageCodes[s_languageIndex] : string.Empty; }
		}

		public static bool TryGetTermTranslation(string term, out string translation, bool fixForRTL)
		{
			string[] translations;
			if (term != null && Source.m_terms.TryGetValue(term, out translations) && s_languageIndex < translations.Length)
			{
				translation = translations[s_languageIndex];
				return true;
			}
			translation = null;
			return false;
		}
	}
}
