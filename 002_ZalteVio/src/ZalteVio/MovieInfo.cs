/*
 * Holds one movie's settings and works out whether it is stored locally, locked or playable. Its
 * persistent state lives in PlayerPrefs under the keys Id for an unlock, Id + "_size" for the
 * downloaded size and Id + "_streamed" for free streams used. UpdateState has to run before Locked
 * and Local hold current values.
 */
using System;
using UnityEngine;
using Rapid.Sprites;
using Rapid.Unity.Localization;

namespace ZalteVio
	{
		[Serializable]
		public class MovieInfo
		{
			public string	Id;
			public bool		Free;
			public bool		Local;
			public bool		Hidden;
			public bool		FreeStreaming;
			public bool		SortLate = false;
			public int		FreeStreamingAttempts = 3;

			/// <summary>
			/// A key counts only when its stored integer reaches count; a missing key counts as
			/// false.
			/// </summary>
			private static bool HasKey(string id, int count = 1)
			{
				return PlayerPrefs.HasKey(id) && PlayerPrefs.GetInt(id) >= count;
			}

			private static int GetKeyCount(string id)
			{
				return (PlayerPrefs.HasKey(id)) ? PlayerPrefs.GetInt(id) : 0;
			}

			public bool Locked
			{
				get;
				set;
			}

			public SpriteType Icon
			{
				get;
				set;
			}

			public bool Downloading
			{
				get;
				set;
			}

		    public string Title
		    {
		        get { return LanguageDatabase.GetText(Id); }
		    }

			public bool CanPlay
			{
				get
				{
					// Playable when unlocked, or when free and not limited to free streams, or
					// when the free streams are not yet used up; it must also not be downloading
					// or hidden.
					return (!Locked || (Free && (!FreeStreaming || !HasStreamedFree))) && !Downloading && !Hidden;
				}
			}

			public int FileSize
			{
				get
				{
					return PlayerPrefs.GetInt(Id+"_size");
				}
				set
				{
					PlayerPrefs.SetInt(Id+"_size", value);
				}
			}

			/// <summary>
			/// With FreeStreamingAttempts 3, a count of 2 reads false, and one more StreamedFree
			/// makes it true; setting it writes either the limit or 0.
			/// </summary>
			public bool HasStreamedFree
			{
				get { return HasKey(Id+"_streamed", FreeStreamingAttempts); }
				set {PlayerPrefs.SetInt(Id+"_streamed", value ? FreeStreamingAttempts : 0); }
			}

			public void StreamedFree()
			{
				var key   = Id+"_streamed";
				var count = GetKeyCount(key) + 1;
				PlayerPrefs.SetInt(key, count);
			}

			public void Initialize()
			{
				Icon = SpriteDatabase.Current.FindSprite(Id);
			}

			/// <summary>
			/// A file that is still downloading does not count as local, and a finished file whose
			/// length differs from the stored FileSize is deleted.
			/// </summary>
			public void UpdateState()
			{
				var path = MovieLinker.Instance.GetLocalPath(Id);
				Local = System.IO.File.Exists(path);
				if (Local)
				{
					if (Downloading)
					{
						Local = false;
					}
					else
					{
						var info = new System.IO.FileInfo(path);
						if (info.Length != FileSize)
						{
							Debug.LogWarning("Movie " + Id + " is incorrect size, deleting..");
							System.IO.File.Delete(path);
							Local = false;
						}
					}
				}

				// Free movies, local files and movies unlocked through Unlock, which stores 1
				// under Id, are the only ones left unlocked.
				Locked = !Free && !Local && !HasKey(Id);
			}

			public void Unlock()
			{
				Locked = false;
				PlayerPrefs.SetInt(Id, 1);
			}

			public void Delete()
			{
				if (Downloading) return;

				var path = MovieLinker.Instance.GetLocalPath(Id);
				if (System.IO.File.Exists(path))
				{
					System.IO.File.Delete(path);
					Local = false;
				}
			}

			public void OnDownloaded()
			{
				Local = true;
			}
		}
	}
