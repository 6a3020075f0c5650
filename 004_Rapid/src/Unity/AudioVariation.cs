/*
 * Keeps a pool of AudioEffect voices for one AudioClip and plays them with the configured volume,
 * pitch, pan and priority. Initialize must run first: it builds the list and pre-creates voices.
 * Every Play, PlayLooped and GetSpawn call goes through Get, which reuses a voice round-robin via
 * GetNext and only grows the pool with CreateNew while under _maxNum. The one-shot Play overloads
 * also enforce _minTimeBetween using the shared _lastTimePlayed. WriteBytes and ReadBytes store
 * the settings in a fixed field order, tagged with BinVersion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Rapid.Unity
{
	[Serializable]
	public sealed class AudioVariation
	{
		/// <summary>
		/// Written first by WriteBytes; ReadBytes parses the rest of the record only when the
		/// stored value equals this.
		/// </summary>
		private const int BinVersion = 1;

		[SerializeField]
		private AudioClip	   		_clip;
		/// <summary>
		/// Upper bound on pooled voices; 0 means Get never refuses to create a new voice.
		/// </summary>
		[SerializeField]
		private int			   	 	_maxNum					= 0;
		/// <summary>
		/// Number of voices created up front by Initialize, limited there by _maxNum and by 512.
		/// </summary>
		[SerializeField]
		private int					_allocate				= 0;
		/// <summary>
		/// Bit flags read and written through the OverwriteFirstPlayed, BypassEffects and
		/// BypassListenerEffects properties.
		/// </summary>
		[SerializeField]
		private AudioVariationOptions	_options				= AudioVariationOptions.Default;
		[SerializeField]
		private bool				_overwriteFirstPlayed	= true;
		[SerializeField]
		private int					_priority				= 128;
		[SerializeField]
		private AudioVolumeScaleMode	_scaleMode			= AudioVolumeScaleMode.Linear;
		[SerializeField]
		private float		 		_defaultVolume			= 1;
		[SerializeField]
		private float		 		_randomVolumeMin		= 1;
		[SerializeField]
		private float		 		_randomVolumeMax		= 1;
		/// <summary>
		/// Not serialized, so it is recomputed from the min and max in Initialize and in each min
		/// or max setter.
		/// </summary>
		private bool				_useRandomVolume		= false;
		[SerializeField]
		private float		 		_randomPitchMin			= 1;
		[SerializeField]
		private float		 		_randomPitchMax			= 1;
		
		private bool				_useRandomPitch			= false;
			
		[SerializeField]
		private float		 		_defaultPanLevel		= 1;
		/// <summary>
		/// Seconds of real time that must pass between one-shot plays; 0 or less turns the check
		/// off.
		/// </summary>
		[SerializeField]
		private float		 		_minTimeBetween			= 0.0f;
		/// <summary>
		/// Slot handed out most recently; GetNext starts its search one past it.
		/// </summary>
		private int					_lastIndex				= 0;
		private AudioSource		 	_audioSettings			= null;
		private double				_lastTimePlayed			= -1;
		/// <summary>
		/// Null until Initialize and emptied by Shutdown; nearly every method needs it to be
		/// non-null.
		/// </summary>
		private List<AudioEffect>	_handles				= null;

		// Properties
		public bool					IsInitialized			{ get { return _handles != null && _handles.Count > 0; } }
		/// <summary>
		/// Empty when no clip is assigned.
		/// </summary>
		public string				Id						{ get { return _clip != null ? _clip.name : ""; } }
		/// <summary>
		/// Changing the clip pushes it to every existing voice through UpdateInstances.
		/// </summary>
		public AudioClip        	Clip                    { get { return _clip; }
															  set { if (value == _clip) return;
																	_clip = value;
																	UpdateInstances(); } }
		public int					MaxNum					{ get { return _maxNum; }
															  set { _maxNum = value; } }
		public int					AllocateNum				{ get { return _allocate; }
															  set { _allocate = value; } }
		public bool					OverwriteFirstPlayed	{ get { return Mask.GetFlags((int)_options, (int)AudioVariationOptions.OverwriteFirstPlayed); }
															  set { _options = (AudioVariationOptions)Mask.SetFlags((int)_options, (int)AudioVariationOptions.OverwriteFirstPlayed, value); }
															}
		public bool					BypassEffects			{ get { return Mask.GetFlags((int)_options, (int)AudioVariationOptions.BypassEffects); }
															  set { _options = (AudioVariationOptions)Mask.SetFlags((int)_options, (int)AudioVariationOptions.BypassEffects, value); }
															}
		public bool					BypassListenerEffects	{ get { return Mask.GetFlags((int)_options, (int)AudioVariationOptions.BypassListenerEffects); }
															  set { _options = (AudioVariationOptions)Mask.SetFlags((int)_options, (int)AudioVariationOptions.BypassListenerEffects, value); }
															}
		public int 					Priority				{ get { return _priority; }
															  set { if (value == _priority) return;
																	_priority = value;
																	UpdateInstances(); }
															}
		public AudioVolumeScaleMode	ScaleMode				{ get { return _scaleMode; }
															  set { _scaleMode = value; }
															}
		public float				MasterVolume			{ get { return _defaultVolume; }
															  set { _defaultVolume = value; }
															}
		public float				RandomVolumeMin         { get { return _randomVolumeMin; }
                                                              set { _randomVolumeMin = value;
																	_useRandomVolume = _randomVolumeMin < _randomVolumeMax; }
                                                            }
		public float				RandomVolumeMax         { get { return _randomVolumeMax; }
                                                              set { _randomVolumeMax = value;
																	_useRandomVolume = _randomVolumeMin < _randomVolumeMax; }
                                                            }
		public float				DefaultPanLevel			{ get { return _defaultPanLevel; }
															  set { if (Mathr.Approximately(value, _defaultPanLevel)) return;
																	_defaultPanLevel = value;
																	UpdateInstances(); }
															}
		public float				MinTimeBetween          { get { return _minTimeBetween; }
                                                              set { _minTimeBetween = value; }
                                                            }
		public float				RandomPitchMin          { get { return _randomPitchMin; }
                                                              set { _randomPitchMin = value;
																	_useRandomPitch = _randomPitchMin < _randomPitchMax; }
                                                            }
		public float				RandomPitchMax          { get { return _randomPitchMax; }
                                                              set { _randomPitchMax = value;
																	_useRandomPitch = _randomPitchMin < _randomPitchMax; }
                                                            }
		/// <summary>
		/// In the editor this is recomputed on each read, so serialized min and max values changed
		/// without the setters still take effect.
		/// </summary>
		public bool					UseRandomVolume			{ get { if (Application.isEditor) { _useRandomVolume = _randomVolumeMin < _randomVolumeMax; } return _useRandomVolume; } }
		public bool					UseRandomPitch			{ get { if (Application.isEditor) { _useRandomPitch = _randomPitchMin < _randomPitchMax; } return _useRandomPitch; } }
		/// <summary>
		/// Reads _handles directly, so it needs Initialize to have run.
		/// </summary>
		public int			  	  	InstanceCount			{ get { return _handles.Count; } }

		/// <summary>
		/// Example: with _minTimeBetween 0.1 and a play at 2.00 s, a call at 2.05 s is refused. A
		/// call at 2.11 s goes ahead.
		/// </summary>
		private bool				 SkiptimeNotPassed		{ get { return _minTimeBetween > 0 && RTime.RealTimeSinceStartup - _lastTimePlayed <= _minTimeBetween; } }

		// Methods

		public void UpdateInstances()
		{
			if (_handles == null)
				return;

			bool b	  = BypassEffects;
			bool lb	  = BypassListenerEffects;

			for (int i = 0; i < _handles.Count; ++i)
			{
				AudioSource source     = _handles[i].audio;
				source.clip				 = _clip;
				source.panLevel		 	 = _defaultPanLevel;
				source.priority		 	 = _priority;
				source.bypassEffects	 = b;
				source.bypassListenerEffects = lb;
			}
		}

        /// <summary>
        /// The template AudioSource is stored before Shutdown runs, and Shutdown does not touch it.
        /// CreateNew then clones this source for each new voice.
        /// </summary>
        public void Initialize(AudioSource audioSettings)
        {
			_audioSettings	= audioSettings;
			Shutdown();
			// List capacity is derived from the smaller of _allocate and _maxNum and is never
			// below 2.
			_handles = _handles ?? new List<AudioEffect>(Mathr.Max(2, Mathr.ClosestNextPowerOfTwo(Mathr.Min(_allocate, _maxNum))));

			_useRandomVolume = _randomVolumeMin < _randomVolumeMax;
			_useRandomPitch  = _randomPitchMin < _randomPitchMax;
			_lastTimePlayed	 = -1;

            if (_allocate > 0)
            {
                // Example: with _allocate 10 and _maxNum 4, four voices are created here.
                int num = Mathr.Clamp(_allocate, 1, Mathr.Min(_maxNum, 512));

                for (int i = 0; i < num; ++i)
                    CreateNew();
            }
        }

        /// <summary>
        /// Destroys every voice GameObject and empties the list but keeps it allocated, so
        /// Initialize can refill it.
        /// </summary>
        public void Shutdown()
        {
            if (_handles == null) return;

            bool e = Application.isEditor;

            for (int i = 0; i < _handles.Count; ++i)
            {
                if (_handles[i] == null) continue;

                // The editor uses DestroyImmediate, because Object.Destroy cannot be used outside
                // play mode.
                if (e)
                     Object.DestroyImmediate(_handles[i].gameObject);
                else Object.Destroy(_handles[i].gameObject);
            }

            _handles.Clear();
        }

        /// <summary>
        /// Sets the same volume on all voices from MasterVolume times vol, converted by the scale
        /// mode. Sound-effects volume and random volume are not applied here.
        /// </summary>
        public void SetInstancesVolume(float vol)
        {
			if (_handles == null) return;

			for (int i = 0; i < _handles.Count; ++i)
				_handles[i].audio.volume = AudioMath.ToVolume(_scaleMode, _defaultVolume * vol);
        }

        public void SetInstancesPanLevel(float level)
        {
			if (_handles == null) return;

			for (int i = 0; i < _handles.Count; ++i)
				_handles[i].audio.panLevel = level;
		}

		public void Pause(bool p)
        {
			if (_handles == null) return;

			for (int i = 0; i < _handles.Count; ++i)
				_handles[i].Pause(p);
		}

		/// <summary>
		/// Combines the global sound-effects volume with MasterVolume, optionally scaled by a
		/// random factor. Example: sfx 0.5, master 0.8 and a random range of 0.9 to 1.1 give 0.36
		/// to 0.44.
		/// </summary>
		private float GetVolumeScale()
        {
			float sfxVol = AudioEffectCollector.Current.SoundEffectsVolume.Volume;
			return sfxVol * (_useRandomVolume ? UnityEngine.Random.Range(_randomVolumeMin, _randomVolumeMax) * _defaultVolume : _defaultVolume);
        }

		/// <summary>
		/// Returns 1 when the pitch range is empty, so a caller's pitchScale passes through
		/// unchanged.
		/// </summary>
		public float GetPitchScale()
		{
			if (UseRandomPitch)
			     return GetRandomPitch();
			else return 1f;
		}

		public float GetRandomPitch()
		{
			return UnityEngine.Random.Range(_randomPitchMin, _randomPitchMax);
		}

		/// <summary>
		/// Each one-shot overload follows the same steps: rate check, take a voice, stamp the time,
		/// place it, set pitch, then play. A refused or failed call leaves _lastTimePlayed
		/// untouched.
		/// </summary>
		public void Play(Vector3 pos, float vol)
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			// The time is stamped only after a voice was obtained, so a full pool does not restart
			// the _minTimeBetween window.
			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = pos;
			s.audio.pitch		 	 = GetPitchScale();
			s.Play(vol * GetVolumeScale());
		}

		public void Play(Vector3 pos, float vol, float pitchScale)
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = pos;
			s.audio.pitch		 	 = pitchScale * GetPitchScale();
			s.Play(vol * GetVolumeScale());
		}

		public void Play(Vector3 pos, float vol, float pitchScale, float delay)
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = pos;
			s.audio.pitch		 	 = pitchScale * GetPitchScale();
			s.Play(vol * GetVolumeScale(), delay);
		}

		public void Play(Vector3 pos)
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = pos;
			s.audio.pitch		 	 = GetPitchScale();
			s.Play(GetVolumeScale());
		}

		/// <summary>
		/// Overloads without a position put the voice at local zero.
		/// </summary>
		public void Play(float vol)
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = Vector3.zero;
			s.audio.pitch			 = GetPitchScale();
			s.Play(vol * GetVolumeScale());
		}

		public void Play(float vol, float pitchScale)
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = Vector3.zero;
			s.audio.pitch		 	 = pitchScale * GetPitchScale();
			s.Play(vol * GetVolumeScale());
		}

		public void Play()
		{
			if (SkiptimeNotPassed) return;

			AudioEffect s = Get();
			if (s == null)
				return;

			_lastTimePlayed			 = RTime.RealTimeSinceStartup;
			s.transform.localPosition = Vector3.zero;
			s.audio.pitch		 	 = GetPitchScale();
			s.Play(GetVolumeScale());
		}

		/// <summary>
		/// Looped plays skip the _minTimeBetween check and do not update _lastTimePlayed. The
		/// returned voice lets the caller stop it later.
		/// </summary>
		public AudioEffect PlayLooped(Vector3 localPos)
		{
			AudioEffect s = Get();
			if (s == null)
				return null;

			s.transform.localPosition = localPos;
			s.audio.pitch		 	 = GetPitchScale();
			s.PlayLooped(GetVolumeScale());
			return s;
		}

		public AudioEffect PlayLooped(Vector3 localPos, float delay)
		{
			AudioEffect s = Get();
			if (s == null)
				return null;

			s.transform.localPosition = localPos;
			s.audio.pitch		 	 = GetPitchScale();
			s.PlayLooped(GetVolumeScale(), delay);
			return s;
		}

		public AudioEffect PlayLooped(Transform parent, Vector3 localPos)
		{
			AudioEffect s = Get();
			if (s == null)
				return null;

			// The voice is reparented but stays in _handles, so Shutdown still destroys it under
			// its new parent.
			s.transform.parent		 	= parent;
			s.transform.localPosition	= localPos;
			s.audio.pitch		 	 	= GetPitchScale();
			s.PlayLooped(GetVolumeScale());
			return s;
		}

		public AudioEffect PlayLooped(Transform parent, Vector3 localPos, float delay)
		{
			AudioEffect s = Get();
			if (s == null)
				return null;

			s.transform.parent		 	= parent;
			s.transform.localPosition	= localPos;
			s.audio.pitch		 	 	= GetPitchScale();
			s.PlayLooped(GetVolumeScale(), delay);
			return s;
		}

		/// <summary>
		/// Prepares a voice without playing it. The product of the volume factors is written
		/// straight to AudioSource.volume, with no scale-mode conversion.
		/// </summary>
		public AudioEffect GetSpawn()
		{
			AudioEffect s = Get();

            if (s != null)
            {
				AudioSource a = s.audio;

				a.pitch	 = GetPitchScale();
				a.volume = GetVolumeScale();
			}

			return s;
		}

		public AudioEffect GetSpawn(float vol, float pitchScale)
		{
			AudioEffect s = Get();

			if (s != null)
			{
				AudioSource a = s.audio;

				a.pitch  = pitchScale * GetPitchScale();
				a.volume = vol * GetVolumeScale();
			}

			return s;
		}

		/// <summary>
		/// No bounds check; an index outside the pool makes the List indexer throw.
		/// </summary>
		public AudioEffect Get(int index)
		{
			return _handles[index];
		}

		/// <summary>
		/// A new voice is created only when no slot is available and the pool is below _maxNum, or
		/// when _maxNum is 0.
		/// </summary>
		public AudioEffect Get()
		{
			AudioEffect a = GetNext();

            if (a != null)
				return a;
	        else if (_maxNum > 0 && _handles.Count >= _maxNum)
				return null;
			else return CreateNew();
		}

		/// <summary>
		/// Needs a non-null _clip, because its name is part of the GameObject name.
		/// </summary>
		internal AudioEffect CreateNew()
		{
			GameObject obj = null;
			string     hid = "Sound_" + _clip.name + "_" + (_handles.Count + 1);

			if (_audioSettings != null)
			{
				// Cloning the template carries over its AudioSource settings. The fields set below
				// then override clip, volume, pan and priority.
				obj = (GameObject)Object.Instantiate(_audioSettings.gameObject, Vector3.zero, Quaternion.identity);
				obj.name = hid;
			}
			else
			{
				obj = new GameObject(hid);
			}

			AudioSource a = obj.GetComponent<AudioSource>();
			if (a == null)
				a = obj.AddComponent<AudioSource>();
			a.clip		  = _clip;
			// The voice starts silent and stopped until AudioEffect.Play supplies a volume.
			a.volume	  = 0;
			a.panLevel	  = _defaultPanLevel;
			a.priority    = _priority;
			a.Stop();

			AudioEffect s = obj.GetOrAddComponent<AudioEffect>();
			// The voice receives the variation's scale mode, which it needs to convert the volumes
			// later passed to it.
			s._scaleMode  = _scaleMode;

			_handles.Add(s);

			// Pointing _lastIndex at the new last slot makes the next GetNext search wrap around
			// and start at slot 0.
			_lastIndex	  = _handles.Count - 1;
			return s;
		}

		private AudioEffect GetLastPlayed()
		{
			return _handles[_lastIndex];
		}

		/// <summary>
		/// Returns null on an empty pool, or when every checked slot is busy and overwriting is not
		/// allowed.
		/// </summary>
		private AudioEffect GetNext()
		{
			int size  = _handles.Count;
			if (size <= 0)
				return null;

			// The search is round-robin: it starts one past the last slot handed out, wraps to
			// zero, and stops after x checks. With 4 voices and a last slot of 1, it checks slots
			// 2, 3, 0 and 1.
			if (_lastIndex > size)
				_lastIndex = size;

			// Example: if _maxNum was lowered to 4 after six voices were made, only 4 slots are
			// checked.
			int x	  = _maxNum > 0 ? Mathr.Clamp(size, 1, _maxNum) : size;
			int cx	  = 0;
			int index = _lastIndex + 1;

			AudioEffect a = null;

			while (cx < x)
			{
				if (index >= size) index = 0;
				a = _handles[index];
				
				// When OverwriteFirstPlayed is set and the pool is not under _maxNum, the first slot
				// checked is taken even if it is still playing, so the voice handed out longest
				// ago is cut off. Otherwise only a free voice is returned.
				if (a.IsFree || (OverwriteFirstPlayed && size >= _maxNum))
				{
					_lastIndex = index;
					return a;
				}
				++cx;
				++index;
			}

			return null;
		}

		/// <summary>
		/// The field order here must match ReadBytes exactly, since neither side writes any field
		/// tags.
		/// </summary>
		public void WriteBytes(BinaryWriter writer)
        {
			writer.Write(BinVersion);
			writer.Write(_maxNum);
			writer.Write(_allocate);
			writer.Write((int)_options);
			writer.Write(_minTimeBetween);
			writer.Write((byte)_scaleMode);
			writer.Write(_defaultVolume);
			writer.Write(_randomVolumeMin);
			writer.Write(_randomVolumeMax);
			writer.Write(_randomPitchMin);
			writer.Write(_randomPitchMax);
			writer.Write(_defaultPanLevel);
			writer.Write(_priority);

			// An empty string is written when there is no template, so the record always holds
			// this string field.
			if (_audioSettings != null)
				 writer.Write(_audioSettings.name);
			else writer.Write("");

			// The clip is stored as a reference through ResourceDatabase, together with its name
			// when one exists.
			ResourceDatabase.Current.WriteReferenceBytes(writer, _clip, _clip != null ? _clip.name : null);
		}

		/// <summary>
		/// Settings are restored without touching live voices. The random flags are recomputed only
		/// when Initialize runs.
		/// </summary>
		public void ReadBytes(BinaryReader reader)
        {
			int version	 = reader.ReadInt32();

			// For any other version only the version int is read, and every field keeps its
			// current value.
			switch (version)
            {
				case BinVersion:
					_maxNum					= reader.ReadInt32();
					_allocate				= reader.ReadInt32();
					_options			    = (AudioVariationOptions)reader.ReadInt32();
					_minTimeBetween			= reader.ReadSingle();
					_scaleMode				= (AudioVolumeScaleMode)reader.ReadByte();
					_defaultVolume			= reader.ReadSingle();
					_randomVolumeMin		= reader.ReadSingle();
					_randomVolumeMax		= reader.ReadSingle();
					_randomPitchMin			= reader.ReadSingle();
					_randomPitchMax			= reader.ReadSingle();
					_defaultPanLevel		= reader.ReadSingle();
					_priority				= reader.ReadInt32();

					// The template name is read back so the reader reaches the clip reference. It
					// is not applied to _audioSettings.
					string s				= reader.ReadString();
					// FindBestSimilar is passed to the lookup. The `as` cast leaves _clip null if
					// the result is not an AudioClip.
					_clip					= ResourceDatabase.Current.ReadReference(reader, ResourceRequestResult.FindBestSimilar) as AudioClip;
					break;
			}
        }
	}
}
