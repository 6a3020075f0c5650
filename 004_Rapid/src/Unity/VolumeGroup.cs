using System;
using UnityEngine;

namespace Rapid.Unity
{
	/// <summary>
	/// A volume between 0 and 1 kept in PlayerPrefs under PrefId.
	/// </summary>
	[Serializable]
	public class VolumeGroup
	{
		public string PrefId = "";

		[SerializeField]
		private float _volume = 1f;

		/// <summary>
		/// Clamped to 0..1 and saved under PrefId when one is set.
		/// </summary>
		public float Volume
		{
			get { return _volume; }
			set
			{
				_volume = Mathr.Clamp01(value);
				if (!string.IsNullOrEmpty(PrefId)) PlayerPrefs.SetFloat(PrefId, _volume);
			}
		}

		/// <summary>
		/// Reads the saved volume; without one the current volume stays.
		/// </summary>
		public void LoadPref()
		{
			_volume = Mathr.Clamp01(PlayerPrefs.GetFloat(PrefId, _volume));
		}
	}
}
