/*
 * Holds one puzzle's pieces, the paths of its background and outline textures, and its honk sound.
 * Init gathers the child pieces and clones each one as an outline copy linked through HidenPiece.
 * Reset reloads the honk clip and shows every piece, and deactivating unloads the clip again.
 */
using System.Collections.Generic;
using Rapid.Unity;
using Rapid.Unity.Gui;
using Rapid.Collections;
using UnityEngine;

namespace ZalteVio.Movies
{
	public class Game1PuzzleContainer : MonoExtended
	{
		public string BackgroundPath;
		public string OutlinePath;
		/// <summary>
		/// Filled lazily by Awake or Reset, whichever runs first.
		/// </summary>
		internal List<Game1PuzzlePiece> Pieces;
		private List<GameObject> _hidePieces;
		public Renderer AnyPiece;
		public AudioSource Honk;
		public string AudioClipResource;
		public AudioReference HonkInternal;

		protected override void Awake()
		{
			base.Awake();
			if (Pieces == null)
				Init();
		}

		private void OnApplicationQuit()
		{
			Honk.clip = null;
		}

		private void Init()
		{
			// The list is built before cloning, so the clones, which also carry Game1PuzzlePiece,
			// are not included.
			Pieces = new List<Game1PuzzlePiece>(gameObject.GetComponentsInChildren<Game1PuzzlePiece>());
			_hidePieces = new List<GameObject>(Pieces.Count + 1);
			for (int i = 0; i < Pieces.Count; i++)
			{
				var piece = Pieces[i];
				var o = (GameObject)Instantiate(piece.gameObject);
				o.transform.parent = piece.transform.parent;
				// The copy sits at local (0, 0, 1) under the same parent, i.e. one unit along z
				// from the pieces' home position.
				o.transform.localPosition = Vector3.forward;
				o.transform.localRotation = piece.transform.localRotation;
				_hidePieces.Add(o);
				piece.HidenPiece = o;
			}
		}

		public override void SetActive(bool active)
		{
			if (active)
			{
				
			}
			else
			{
				if (Honk.clip != null)
					Resources.UnloadAsset(Honk.clip);
				Honk.clip = null;
			}

			base.SetActive(active);
		}

		public void Close()
		{
			SetActive(false);
		}

		public void SetTexture(Texture tex, Material outline)
		{
			AnyPiece.sharedMaterial.mainTexture = tex;
			foreach (GameObject o in _hidePieces)
			{
				o.GetComponent<Renderer>().material = outline;
			}
		}

		public void DoTheHonk()
		{
			// Loads the clip lazily if deactivation unloaded it; without a clip, HonkInternal is
			// initialized and played on each call.
			if (Honk.clip == null && !string.IsNullOrEmpty(AudioClipResource))
			{
				Honk.clip = Resources.Load(AudioClipResource) as AudioClip;
			}
			
			if (Honk.clip != null)
			{
				Honk.Play();
			}
			else 
			{
				HonkInternal.Initialize();
				HonkInternal.Play();
			}
		}

		public void Reset()
		{
			if (!string.IsNullOrEmpty(AudioClipResource))
			{
				// Reloaded on every reset because SetActive(false) unloads it.
				Honk.clip = Resources.Load(AudioClipResource) as AudioClip;
			}

			if (Pieces == null)
				Init();
			foreach (Game1PuzzlePiece piece in Pieces)
			{
				piece.Show();
			}
		}

		public void ShufflePices(Vector2 min, Vector2 max, RandomizerLottery<Color> randomizer)
		{
			foreach (Game1PuzzlePiece piece in Pieces)
			{
				// Sets world position with z forced to 0, away from the local origin that counts
				// as home.
				piece.transform.position = new Vector3(UnityEngine.Random.Range(min.x, max.x), UnityEngine.Random.Range(min.y, max.y), 0f);
				piece.SetColor(randomizer.GetRandom());
			}
		}
	}
}
