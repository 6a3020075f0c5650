/*
 * A story asset holding pages and per-language texts. Load picks the current language's text,
 * splits it into page texts and loads each page's image and speech from paths under RootPath;
 * Unload releases them.
 */
using UnityEngine;
using System;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Books
{
	public class Story : ScriptableObject
	{
		public Color MainColor;

		public string RootPath;
		public StoryPage[] Pages;

		public StoryText[] Texts;

		/// <summary>
		/// AmericanEnglish shares the English text. Returns null when no text matches the current
		/// language.
		/// </summary>
		public StoryText GetStoryText()
		{
			SystemLanguageExtended language = LanguageDatabase.CurrentLanguage == SystemLanguageExtended.AmericanEnglish ? SystemLanguageExtended.English : LanguageDatabase.CurrentLanguage;

			for (int i = 0; i < Texts.Length; i++)
			{
				StoryText text = Texts[i];

				if (text.LanguageExtended == language)
				{
					return text;
				}
			}

			return null;
		}

		public void Load()
		{
			StoryText text = GetStoryText();

			// Load requires a text for the current language. Sections are split on '#' and
			// trimmed, and section n becomes page n's text, so there must be at least Pages.Length
			// sections.
			string[] textDivs = text.Text.text.Split(new[] {'#'});

			for (int i = 0; i < textDivs.Length; i++)
			{
				textDivs[i] = textDivs[i].Trim();
			}

			bool isEnglishUS = LanguageDatabase.CurrentLanguage == SystemLanguageExtended.AmericanEnglish;
			string languageFolder = isEnglishUS ? SystemLanguageExtended.English.ToString() : LanguageDatabase.CurrentLanguage.ToString();

			int pageNumber = 1;

			foreach(StoryPage page in Pages)
			{
				// Under AmericanEnglish, page 3 loads RootPath + "page03" and RootPath +
				// "English/03".
				string number = pageNumber.ToString("00");
				page.Load(RootPath + "page" + number, RootPath + languageFolder + "/" + number);
				page.Text = textDivs[pageNumber - 1];
				pageNumber++;
			}
		}

		public void Unload()
		{
			foreach(StoryPage page in Pages)
			{
				page.Unload();
			}
		}
	}
}
