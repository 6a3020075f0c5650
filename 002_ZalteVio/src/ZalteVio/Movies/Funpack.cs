using UnityEngine;
using System;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Movies
{
	[Serializable]
	public class Funpack
	{
		/// <summary>
		/// Packs at this index and above are titled as a bundle instead of a numbered pack.
		/// </summary>
		private const int BundledFunpackIndex = 6;

		// ID for the store
		public string StoreId;
		public string AndroidSkuId;

		public string GameSprite;

		/// <summary>
		/// The title of the asste
		/// </summary>
		public string GameTitle;
		public string TextId = string.Empty;

		public string[] MovieIds;
		public string[] UnlockIds;

		public string Title { get; set; }

		public int Index;
		public bool IsBundle;

		public static TextEntry GetTitle(int index, out bool isBundle)
		{
			isBundle = index >= BundledFunpackIndex;
			return isBundle ? LanguageDatabase.GetEntry("Bundle") : LanguageDatabase.GetEntry("Funpack");
		}

		public TextEntry GetDescription()
		{
			return LanguageDatabase.GetEntry(TextId);
		}

		/// <summary>
		/// Checks if the funpack has been unlocked
		/// </summary>
		/// <value><c>true</c> if this instance is purchased; otherwise, <c>false</c>.</value>
		public bool IsPurchased
		{
			get
			{
				// Purchases live only in PlayerPrefs under the store id; a missing key or a value
				// of zero counts as not bought.
				return PlayerPrefs.HasKey(StoreId) && PlayerPrefs.GetInt(StoreId)>0;
			}
		}

		/// <summary>
		/// Unlocking works by writing each movie and unlock id as its own PlayerPrefs key, which is
		/// what the game menu reads.
		/// </summary>
		public void OnPurchased()
		{
			PlayerPrefs.SetInt(StoreId, 1);

			// Next, set everything in this funpack to this prefences
			foreach(string preferenceToSet in MovieIds)
			{
				PlayerPrefs.SetInt(preferenceToSet, 1);
			}

			foreach(string preferenceToSet in UnlockIds)
			{
				PlayerPrefs.SetInt(preferenceToSet, 1);
			}
		}
	}
}
