/*
 * Tracks bronze, silver and gold prize counts in PlayerPrefs and shows them as rows of icons. The
 * static Reward methods raise a tier's count, and a tier already at MaxIcons also rewards the tier
 * below it. When enabled, the screen waits a tenth of a second, then refreshes the icons. When all
 * three tiers are full, it swaps the bonus box for the reward and calls CheckBonus.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;
using Rapid.Unity.Localization;

namespace ZalteVio.Movies {

	public class PrizeScreen : MonoExtended {
		public const int MaxIcons = 10;

		public const string BronzeKey = "Bronze";
		public const string SilverKey = "Silver";
		public const string GoldKey = "Gold";
		public const string BonusId = "Bonus_The_Airplane";

		public Rapid.Sprites.SpriteEdit[] BronzeIcons;
		public Rapid.Sprites.SpriteEdit[] SilverIcons;
		public Rapid.Sprites.SpriteEdit[] GoldIcons;

		public string BronzeBlankSprite;
		public string BronzeSprite;
		public string SilverBlankSprite;
		public string SilverSprite;
		public string GoldBlankSprite;
		public string GoldSprite;
		public GameObject BonusBox;
		public GameObject BonusReward;

		/// <summary>
		/// Gold keeps counting past MaxIcons: with 10 gold stored, one call runs RewardSilver and
		/// sets gold to 11; a full silver tier then cascades on to bronze.
		/// </summary>
		public static void RewardGold() {
			int current = GetCount(GoldKey);
			if (current >= MaxIcons) {
				RewardSilver();
			}
			SetCount(GoldKey, current + 1);
		}

		public static void RewardSilver() {
			int current = GetCount(SilverKey);
			if (current >= MaxIcons) {
				RewardBronze();
			}
			SetCount(SilverKey, current + 1);
		}

		public static void RewardBronze() {
			SetCount(BronzeKey, GetCount(BronzeKey) + 1);
		}

		public static void CheckBonus() {
			// A stored bonus flag above zero means the bonus was already granted, so the popup and
			// sound play only once.
			if (PlayerPrefs.HasKey(BonusId) && PlayerPrefs.GetInt(BonusId) > 0) {
				return;
			}
			int b = GetCount(BronzeKey);
			int s = GetCount(SilverKey);
			int g = GetCount(GoldKey);
			bool bonus = (b >= MaxIcons && s >= MaxIcons && g >= MaxIcons);
			if (bonus) {
				Debug.Log("Received bonus!");
				PlayerPrefs.SetInt(BonusId, 1);
				PopupDialog.ShowPopup(LanguageDatabase.GetText("BonusUnlocked"), 3, false);
				AudioEffectCollector.Current.FindCollection("train_cross_3").Play();
			}
		}

		/// <summary>
		/// Missing keys count as zero, so with nothing saved every icon shows its blank sprite.
		/// </summary>
		static int GetCount(string id) {
			return (PlayerPrefs.HasKey(id)) ? PlayerPrefs.GetInt(id) : 0;
		}

		static void SetCount(string id, int count) {
			PlayerPrefs.SetInt(id, count);
		}

		void OnEnable() {
			StartCoroutine(RunUpdate());
		}

		System.Collections.IEnumerator RunUpdate() {
			yield return new WaitForSeconds(0.1f);
			UpdatePrizes();
		}

		void UpdatePrizes() {
			int b = GetCount(BronzeKey);
			int s = GetCount(SilverKey);
			int g = GetCount(GoldKey);
			// Each icon array needs at least MaxIcons entries; counts above MaxIcons simply fill
			// every icon.
			for (int i = 0; i < MaxIcons; i++) {
				BronzeIcons[i].SetType(i < b ? BronzeSprite : BronzeBlankSprite);
			}
			for (int i = 0; i < MaxIcons; i++) {
				SilverIcons[i].SetType(i < s ? SilverSprite : SilverBlankSprite);
			}
			for (int i = 0; i < MaxIcons; i++) {
				GoldIcons[i].SetType(i < g ? GoldSprite : GoldBlankSprite);
			}
			bool bonus = (b >= MaxIcons && s >= MaxIcons && g >= MaxIcons);
			BonusBox.SetActive(!bonus);
			BonusReward.SetActive(bonus);
			if (bonus) {
				CheckBonus();
			}
		}
	}

}
