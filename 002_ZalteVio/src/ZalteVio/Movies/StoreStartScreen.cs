/*
 * On enable, activates the movie store and hides each lock whose PlayerPrefs id, or the unlock-all
 * id, holds a value above zero. Locks and LockIds are read as parallel arrays.
 */
using UnityEngine;
using Rapid;
using Rapid.Unity;

namespace ZalteVio.Movies {
	public class StoreStartScreen : MonoExtended {
		public MovieStore Store;
		public GameObject[] Locks;
		public string[] LockIds;
		public GameObject AllLock;
		public string UnlockAllId;

		public void OnEnable() {
			Store.SetActive(true);
			Store.AutoDisableOnRestored = false;
			bool all = PlayerPrefs.HasKey(UnlockAllId) && PlayerPrefs.GetInt(UnlockAllId) > 0;
			int unlocks = 0;
			for (int i=0; i<Locks.Length; i++) {
				GameObject go = Locks[i];
				if (go == null) {
					continue;
				}
				string id = LockIds[i];
				bool open = all || (PlayerPrefs.HasKey(id) && PlayerPrefs.GetInt(id) > 0);
				if (open) {
					unlocks++;
				}
				go.SetActive(!open);
			}
			// Null lock slots are skipped and never counted as open; with 4 locks, 3 open ones are
			// enough to hide AllLock.
			if (unlocks >= Locks.Length - 1) {
				AllLock.SetActive(false);
			}
		}
	}

}
