/*
 * Drives a side-scrolling backdrop. A sky quad and a road quad scroll by UV offset, and a ring of
 * background quads is repositioned each step. Props spawn at SpawnPosition and move left until
 * they pass its mirror point. Each level selects a GameBackgroundSet; its images are loaded into
 * the background quads and its prop set feeds the spawner. AdvanceX computes ScrollAmount, which
 * ScrollObjects can take to move props at the same pace, and LoadGame must have loaded textures
 * and set _backgrounds before any of them run.
 */
using UnityEngine;
using System;
using Rapid;
using Rapid.Sprites;
using Rapid.Unity;
using Rapid.Input;
using System.Collections.Generic;

using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace ZalteVio.Movies
{
	public class GameScrollingBase : MiniGame
	{
        /// <summary>
        /// Scales the scroll distance into sky UV units, so the sky drifts far slower than the
        /// road.
        /// </summary>
        const float SkySpeed = .0003f;

        public TextureResourced SkyBackground;
        public RepeatingUVQuad SkyBackgroundQuad;

		public RepeatingUVQuad Road;
		public TextureResourced RoadRes;
		public string[] RoadsPaths;
		public List<RepeatingUVQuad> Backgrounds;
		public List<GameBackgroundSet> BackgroundSets;
		public List<GamePropSet> PropSets;
		
		public Vector3 SpawnPosition;
		public float PropSpawnFreq = .35f;
		public float PropSpeedScale = 1.5f;

        public RepeatingUVQuad ExtraScrolling;
        public float ExtraScrollingSpeed = .01f;
		
		/// <summary>
		/// Props spawned by AdvanceSpawners that are still on screen; ScrollObjects and
		/// ClearObjects despawn them.
		/// </summary>
		readonly List<IPooled> _objects = new List<IPooled>();
		
		/// <summary>
		/// Number of background quads in use for the current set; ClearBackgrounds sets it to 0.
		/// </summary>
		int _backgrounds;
		/// <summary>
		/// Slot the background ring starts from. A value of -1 means no backgrounds are loaded, and
		/// ResetGame reloads whenever this is not 0.
		/// </summary>
		int _bgIndex = -1;
		/// <summary>
		/// Index of the road texture currently loaded; -1 forces the next LoadBackgrounds to load
		/// one.
		/// </summary>
		int _roadIndex = -1;
		float _scrollPos;
		/// <summary>
		/// Velocity passed to the previous AdvanceX call, used to average the step.
		/// </summary>
		float _oldVel;
		float _propTimer;

        public Point2 SkyInset;

        public readonly Point2 DefaultSkyInset = new Point2(0, 120);

		protected int _currentLevel;
		protected int _setIndex;
		protected float _currentSpeed;
		protected float _scrollAmount;
		
		public int LevelIndex
		{
			get
			{
				return _currentLevel;
			}
		}
		
		public bool ReachedLastLevel
		{
			get
			{
				return _setIndex + 1 >= BackgroundSets.Count;
			}
		}
		
		public int SetIndex
		{
			get
			{
				return _setIndex;
			}
		}
		
		public float CurrentSpeed
		{
			get
			{
				return _currentSpeed;
			}
			set
			{
				_currentSpeed = value;
			}
		}
		
		public float ScrollAmount
		{
			get
			{
				return _scrollAmount;
			}
		}

		public GameBackgroundSet CurrentBackgroundSet
		{
			get
			{
				return BackgroundSets[_setIndex];
			}
		}
		
		public GamePropSet CurrentPropSet
		{
			get
			{
				return BackgroundSets[_setIndex].Props;
			}
		}


        protected float WidthX
        {
            get
            {
                return Backgrounds[0].Width;
            }
        }

        protected float BoundsX
        {
            get
            {
                // With n quads in use, this is the width of n-2 of them.
                return Backgrounds[0].Width * (_backgrounds - 2);
            }
        }
		
		public override void InitializeGame()
		{
			for(int i = 0;i < PropSets.Count;i++)
			{
				PropSets[i].Initialize();
			}
			
			for(int i = 0;i < BackgroundSets.Count;i++)
			{
				BackgroundSets[i].Initialize(PropSets);
			}

            SkyInset = DefaultSkyInset;
		}
		
		public override void ResetGame()
		{
			// Backgrounds are reloaded unless _bgIndex is already 0. That covers both the first
			// load (-1) and a ring that has scrolled to another slot.
			bool init = _bgIndex != 0;
			
			ClearObjects();
			
			// Only an already loaded set has scenery to hide.
			if(_bgIndex >= 0)
			{
				CurrentBackgroundSet.SetActive(false);
			}
			
			_scrollPos = 0.0f;
			_bgIndex = 0;
			_currentLevel = 0;
			
			if(init)
			{
				LoadBackgrounds();
			}
			
			CurrentBackgroundSet.SetActive(true);
		}
		
		public void ResetLevels()
		{
			_currentLevel = 0;
		}
		
		public override void LoadGame()
		{
            SkyBackground.LoadResource();
            SkyBackgroundQuad.InitializeUVs();
            // Stretches the sky quad over the camera view, inset by SkyInset. SkyInset gets its
            // default in InitializeGame, so InitializeGame must run first.
            AppUtils.CoverScreen(SkyBackgroundQuad, SkyInset, Camera.main);
            SkyBackground.SetActive(true);

            if (!ResourceDatabase.Current.LoadSpriteAtlas("Game5"))
            {
                Debug.LogError("Couldn't find sheet Game5");
            }

            _setIndex = 0;

            // Both are set to -1 so ResetGame loads the backgrounds and LoadBackgrounds loads the
            // road.
            _bgIndex = -1;
            _roadIndex = -1;
            ResetGame();

            // A tiny step places the background quads through UpdateBGs and primes _oldVel before
            // the first real frame.
            AdvanceX(0.001f, 0.0001f);

            foreach (RepeatingUVQuad bg in Backgrounds)
            {
                bg.InitializeUVs();
            }
		}
		
		public override void QuitGame()
		{
            base.QuitGame();

            ResourceDatabase.Current.UnloadSpriteAtlas("Game5", false);

			ClearBackgrounds();
			// Marks the backgrounds as unloaded so the next ResetGame reloads them.
			_bgIndex = -1;

            SkyBackgroundQuad.UVOffset = Vector2.zero;
            SkyBackground.UnloadResource();
            SkyBackground.SetActive(false);

			RoadRes.UnloadResource();
			ClearObjects();
		}
		
		// Use this for initialization
		void Start ()
		{
			InitializeGame();
			SetActive(false);
		}

        public override void SetActive(bool active)
		{
            base.SetActive(active);

			if(!active)
			{
				ExtraScrolling.SetActive(false);
			}
		}
		
		public override void ClearGame()
		{
		}
		
		public override void Continue()
		{
		}
		
		public override void NextLevel()
		{
			CurrentBackgroundSet.SetActive(false);
			
            _currentLevel ++;
            
			// After the last set, the cycle restarts at the first set while _currentLevel keeps
			// counting up.
			if((++_setIndex) >= BackgroundSets.Count)
			{
				_setIndex = 0;
			}
			
			LoadBackgrounds();
			CurrentBackgroundSet.SetActive(true);
		}
		
		public virtual void AdvanceSpawners(float rd)
		{			
			_propTimer += PropSpawnFreq * rd;
			
			// Each spawn subtracts a random 0.5 to 1.5, so gaps vary. With PropSpawnFreq 0.35 and
			// rd of 1 per call, a spawn comes about every three calls, and a large rd can spawn
			// several props in one call.
			while(_propTimer >= 1.0f)
			{
				_propTimer -= Random.Range(0.5f, 1.5f);
				_objects.Add(CurrentPropSet.SpawnRandomProp(SpawnPosition));
			}
		}
		
		public bool SeekSpeed(float targetSpeed, float stepAmount)
		{
			return Mathr.SeekLinear(ref _currentSpeed, targetSpeed, stepAmount);
		}
		
		public bool AdvanceX(float velx, float d)
		{
			// Scroll background and road
			_scrollAmount = (velx + _oldVel) * 0.5f * d;
			// ScrollAmount averages this velocity and the previous one over d. For example, velx
			// 200, old 100 and d 0.02 give 3, and the ring shifts left by that amount.
			_scrollPos -= _scrollAmount;

            Vector2 skyTiling = SkyBackgroundQuad.UVOffset;
            skyTiling.x += _scrollAmount * SkySpeed;
            SkyBackgroundQuad.UVOffset = skyTiling;

            Vector2 tiling = Road.UVOffset;
            // Divides by the road texture width in pixels, so scrolling one texture width shifts
            // the UV by exactly 1.
            tiling.x += _scrollAmount / Road.renderer.sharedMaterial.mainTexture.width;
            Road.UVOffset = tiling;
			
			if(Mathr.Abs(_scrollPos) > WidthX)
			{
				// Once the ring has moved a full quad width, it shifts back by one width and the
				// start slot rotates down one, wrapping to the last quad.
				_scrollPos -= Mathr.Sign(_scrollPos) * WidthX;
				
				if((--_bgIndex) < 0)
				{
					_bgIndex = _backgrounds - 1;
				}
			}

            if (ExtraScrolling.Active)
            {
                Vector2 tiling2 = ExtraScrolling.UVOffset;
                tiling2.x += _scrollAmount * ExtraScrollingSpeed / ExtraScrolling.renderer.sharedMaterial.mainTexture.width;
                ExtraScrolling.UVOffset = tiling2;
            }
			
			UpdateBGs();
			
			// True when the velocity changed since the previous call.
			bool result = !Mathr.Approximately(velx, _oldVel);
			_oldVel = velx;
			
			return result;
		}
		
		public void ScrollObjects(float xamount)
		{
			for(int i = 0;i < _objects.Count;i++)
			{
				IPooled pooled = _objects[i];
				Vector3 oldPos = pooled.transform.localPosition;
				oldPos.x -= xamount * PropSpeedScale;
				
				// Props are removed once they pass -SpawnPosition.x, the mirror of the point where
				// they spawn.
				if(oldPos.x < - SpawnPosition.x)
				{
					pooled.DeSpawn();
					// The i-- keeps the loop from skipping the entry that shifts into the removed
					// slot.
					_objects.RemoveAt(i--);
				}
				else
				{
					pooled.transform.localPosition = oldPos;
				}
			}
		}
		
		void UpdateBGs()
		{
			int bgIter = _bgIndex;
			
			for(int i = 0;i < _backgrounds;i++)
			{
				RepeatingUVQuad quad = Backgrounds[i];
				Vector3 pos = quad.transform.localPosition;
				// Quad i goes to slot bgIter. For example, with 3 quads and _bgIndex 1, quads 0, 1
				// and 2 sit at _scrollPos, _scrollPos + W and _scrollPos - W.
				pos.x = _scrollPos + WidthX * WrapBackgroundIndex(bgIter) - WidthX;
				quad.transform.localPosition = pos;
				
				if((++bgIter) >= _backgrounds)
				{
					bgIter = 0;
				}
			}
		}
		
		int WrapBackgroundIndex(int index)
		{
			return index % _backgrounds;
		}
		
		public virtual void ClearObjects()
		{
			for(int i = 0;i < _objects.Count;i++)
			{
				IPooled pooled = _objects[i];
				pooled.DeSpawn();
			}
			
			_objects.Clear();
		}
		
		protected void LoadBackgrounds()
		{
			ClearBackgrounds();
			_backgrounds = 0;
			
			// The Backgrounds list needs at least as many quads as the set's Backgrounds count.
			while(_backgrounds < CurrentBackgroundSet.Backgrounds)
			{
				RepeatingUVQuad quad = Backgrounds[_backgrounds];
				Material material = quad.renderer.material;
				
				if(material.mainTexture != null)
				{
					Object.Destroy(material.mainTexture);
				}
				
				material.mainTexture = CurrentBackgroundSet.LoadBackground(_backgrounds);
				// The quad's height follows the loaded texture's pixel height.
				quad.Height = material.mainTexture.height;
				
				quad.SetActive(true);
				_backgrounds ++;
			}
			
			int newRoadIndex = CurrentBackgroundSet.RoadIndex;
			
			// The road is reloaded only when the new set uses a different road.
			if(_roadIndex != newRoadIndex)
			{
				_roadIndex = newRoadIndex;
				RoadRes.LoadResource(RoadsPaths[_roadIndex]);
				Road.InitializeUVs();
			}
			
			// Lets Unity release assets that are no longer referenced after the swap.
			Resources.UnloadUnusedAssets();
		}
		
		public void ClearBackgrounds()
		{
			foreach(RepeatingUVQuad bg in Backgrounds)
			{
				Material mat = bg.renderer.material;
				Texture tex = mat.mainTexture;
				// The texture is detached and the quad hidden before the texture is destroyed, so
				// no renderer keeps a destroyed texture.
				bg.renderer.material.mainTexture = null;
				bg.SetActive(false);

				if(tex != null)
				{
					Object.Destroy(tex);
				}
			}
			
			_backgrounds = 0;
		}
	}
}
