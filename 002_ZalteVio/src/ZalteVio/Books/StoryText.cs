/*
 * Per-language entry of a story holding its language, text asset, font and speech volume scale;
 * matched on LanguageExtended.
 */
using System;
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Books
{
	[Serializable]
	public class StoryText
	{
		public SystemLanguage Language;
		public SystemLanguageExtended LanguageExtended;
		public TextAsset Text;
		public Font Font;

		public float SpeachVolumeScale = 1.0f;
	}
}
