/*
 * Groups alternative audio clips, called variations, into one playable effect: each play asks Get
 * to choose a variation by PlayMode, then forwards position, volume, pitch and delay to it.
 * _lastPlayed and _playCounter are shared by the selection methods, so list order and no-repeat
 * choices depend on earlier calls. The IEffectSpawner methods map spawn requests onto Play, and
 * the intensity versions turn intensity into volume and pitch. Initialize hands AudioSettings to
 * every variation, and ShutDown runs on disable and destroy. ReadBytes and WriteBytes store the
 * settings and variations in a versioned binary layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Xml;

namespace Rapid.Unity
{
	public class AudioEffectCollection : ScriptableObject, IEffectSpawner<AudioEffect>, IBinarySerializable, IResource
	{
		/// <summary>
		/// Written first by WriteBytes; ReadBytes only understands version 1 and reads nothing
		/// further for any other value.
		/// </summary>
		private const int BinVersion = 1;

		public List<AudioVariation> Variations;
		public AudioSource AudioSettings;
		public AudioPlayMode PlayMode = AudioPlayMode.LoopList;
		public bool IgnorePause = false;

		[Flags]
		public enum AudioEffectCollectionFlags
		{
			None = 0,
			IgnorePause = 1,
			Default = None,
		}

		/// <summary>
		/// This flag set goes into the binary format; the separate IgnorePause bool does not.
		/// </summary>
		public AudioEffectCollectionFlags Options = AudioEffectCollectionFlags.None;

		/// <summary>
		/// Ranges used by SpawnIntensity; with the defaults the pitch range is the single value 1.
		/// </summary>
		public float IntensityToPitchMin = 1.0f;
		public float IntensityToPitchMax = 1.0f;
		public float IntensityToVolumeMin = 0.0f;
		public float IntensityToVolumeMax = 1.0f;
		/// <summary>
		/// When true, SpawnIntensity saturates intensity into 0..1 before using it.
		/// </summary>
		public bool ClampIntensity = true;
		
		/// <summary>
		/// Index of the last chosen variation; GetNextInList and both random modes read and update
		/// it.
		/// </summary>
		private int _lastPlayed = 0;
		private int _playCounter = 0;

		private float _countK = 1.0f;
		
		public bool IsInitialized {
			// Decided by the first variation only; an empty list reports false.
			get { return Variations.Count > 0 ? Variations[0].IsInitialized : false; }
		}

		public String Name
		{ 
			get { return name; }
		}

		public String Id {
			get { return name; }
		}

		public GameObject Prefab {
			get { return null; }
		}

		/// <summary>
		/// Mean clip length over all variations.
		/// </summary>
		public float AvarageLifeTime {
			get { 
				float total = 0.0f;
				for(int i = 0; i < Variations.Count; i++) total += Variations[i].Clip.length;
				return total/Variations.Count;
			}
		}

		public int Instances {
			get { 
				int count = 0;
				for(int i = 0; i < Variations.Count; i++) {
					AudioVariation av = Variations[i];
					count += av.InstanceCount;
				}
				return count; 
			}
		}

		public bool OneShot {
			get { return true; }
		}

		public float MinLifeTime {
			get {
				// Starts from the first clip so the minimum is a real clip length; an empty list
				// gives 0.
				float min = Variations.Count > 0 ? Variations[0].Clip.length : 0.0f;
				for(int i = 0; i < Variations.Count; i++) {
					min = Mathf.Min(min, Variations[i].Clip.length);
				}
				return min;
			}
		}

		public float MaxLifeTime {
			get {
				float max = 0.0f;
				for(int i = 0; i < Variations.Count; i++) {
					max = Mathf.Max(max, Variations[i].Clip.length);
				}
				return max;
			}
		}

		public float LifeTime {
			get { 
				return AvarageLifeTime;
			}
		}

		public int LastPlayed {
			get { return _lastPlayed; }
		}

		public int PlayCount {
			get { return _playCounter; }
		}

		public bool IgnorePauseV {
			get {
				return Mask.GetFlags ((int)Options, (int)AudioEffectCollectionFlags.IgnorePause);
			}
			set {
				Options = (AudioEffectCollectionFlags)Mask.SetFlags ((int)Options, (int)AudioEffectCollectionFlags.IgnorePause, value);
			}
		}

		public void ShutDown() {
			_playCounter = 0;
			for(int i = 0; i < Variations.Count; i++) Variations[i].Shutdown();
		}

		public void OnDisable() {
			ShutDown();
		}

		public void OnDestroy() {
			ShutDown();
		}

		/// <summary>
		/// The index runs across all variations' instances in list order: with instance counts 3
		/// and 2, index 4 is instance 1 of the second variation, and anything past the total
		/// returns null.
		/// </summary>
		public GameObject GetInstance(int index) {
			for(int v = 0, lv = Variations.Count; v < lv; v++) {
				AudioVariation variation = Variations[v];
				if(index < variation.InstanceCount) {
					return variation.Get(index).gameObject;
				}
				index -= variation.InstanceCount;
			}
			return null;
		}

		public IEffect IGetEffect() {
			return Get().GetSpawn();
		}

		public AudioEffect GetEffect() {
			return Get().GetSpawn();
		}

		public AudioVariation Get() {
			// With one variation every mode returns it, still counting a play.
			if(Variations.Count <= 1) {
				_playCounter++;
				return Variations[0];
			}
			
			switch(PlayMode) {
				case AudioPlayMode.Random:
					return GetRandom();
				case AudioPlayMode.RadomButNotSame:
					return GetRandomButNotSame();
			}
			
			// LoopList and any mode not listed above, including IntensityToVariation in this
			// overload, step through the list.
			return GetNextInList();
		}

		public AudioVariation Get(float intensity) {
			if(Variations.Count <= 1) {
				_playCounter++;
				return Variations[0];
			}
			
			switch(PlayMode) {
				case AudioPlayMode.Random:
					return GetRandom();
				case AudioPlayMode.RadomButNotSame:
					return GetRandomButNotSame();
				case AudioPlayMode.IntensityToVariation:
					return GetVariationFromIntensity(intensity);
			}
			
			return GetNextInList();
		}

		/// <summary>
		/// Maps intensity onto list indices: with 4 variations, 0.6 gives 1.8, rounded to 2, and
		/// out-of-range values clamp to the first or last. It leaves _lastPlayed and _playCounter
		/// unchanged.
		/// </summary>
		public AudioVariation GetVariationFromIntensity(float intensity) {
			int last = (Variations.Count - 1);
			float unit = intensity * last;
			int index = Mathf.Clamp(Mathr.RoundInt(unit), 0 , last);
			return Variations[index];
		}

		public AudioVariation GetNextInList() {
			_playCounter++;
			// Advances before reading, so from the initial 0 the first call returns index 1; with
			// 3 variations, 2 wraps to 0.
			_lastPlayed++;
			if(_lastPlayed >= Variations.Count) _lastPlayed = 0;
			return Variations[_lastPlayed];
		}

		public AudioVariation GetRandom() {
			_playCounter++;
			int count = Variations.Count;
			if(count <= 1) return Variations[0];
			else {
				int index = UnityEngine.Random.Range(0, count);
				_lastPlayed = index;
				return Variations[index]; 
			}		
		}

		public AudioVariation GetRandomButNotSame() {
			_playCounter++;
			int count = Variations.Count;
			if(count <= 1) return Variations[0];
			else {
				// Picks among count-1 slots and steps over the last index: with 4 variations and
				// last 1, picks 0, 1, 2 map to 0, 2, 3, so the same variation never plays twice in
				// a row.
				int index = UnityEngine.Random.Range(0, count - 1);
				if(index >= _lastPlayed) index++;

				_lastPlayed = index;
				return Variations[index];  
			}		
		}

		public void Initialize() {
			_playCounter = 0;
			// Each variation gets the shared AudioSettings source.
			for(int i = 0; i < Variations.Count; i++) Variations[i].Initialize(AudioSettings);
		}

		public void SetVolume(float vol) {
			if(Variations == null) return;
			for(int i = 0; i < Variations.Count; i++) {
				AudioVariation var = Variations[i];
				if(var == null) continue;
				var.SetInstancesVolume(vol);
			}
		}

		public void Pause(bool p) {
			// Both the public IgnorePause field and the IgnorePause flag in Options are checked.
			if(IgnorePause || IgnorePauseV) return;
			for(int i = 0; i < Variations.Count; i++) Variations[i].Pause(p);
		}

		public void Play(Vector3 pos) {
			Get().Play(pos);
		}

		public void Play(Vector3 pos, float vol) {
			Get().Play(pos, vol);
		}

		public void Play(Vector3 pos, float vol, float pitchScale) {
			Get().Play(pos, vol, pitchScale);
		}

		public void Play(Vector3 pos, float vol, float pitchScale, float delay) {
			Get().Play(pos, vol, pitchScale, delay);
		}

		public void Play(float vol, float pitchScale) {
			Get().Play(vol, pitchScale);
		}

		public void Play(float vol) {
			Get().Play(vol);
		}

		public void Play() {
			Get().Play();
		}

		/// <summary>
		/// Audio effects report no distance-based lifetime.
		/// </summary>
		public float CalculateLifeTime(float distance) { // IEffectSpawner implementation
			return 0.0f;
		}
		
		public void Spawn(Vector3 position) {
			Play(position);
		}
		/// <summary>
		/// Rotation, direction and distance are not used; only the position reaches Play.
		/// </summary>
		public void Spawn(Vector3 position, Quaternion rotation){
			Play(position);
		}
		public void Spawn(Vector3 position, Vector3 direction, float distance) {
			Play(position);
		}

		public void Spawn(Vector3 position, Vector3 direction, float distance, float delay) {	
			Play(position, 1.0f, 1.0f, delay);
		}
		
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay) {		
			Play(position, 1.0f, 1.0f, delay);
		}
		
		/// <summary>
		/// Intensity is passed straight through as volume here, without the IntensityTo ranges.
		/// </summary>
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity) {		
			Play(position, intensity, 1.0f, delay);
		}

		public void SpawnDuration(Vector3 position, float duration){
			Play(position);
		}

		/// <summary>
		/// Mathr.Lerp takes intensity first, then the two range ends.
		/// </summary>
		private void GetIntensityScales(float intensity, out float vol, out float pitch) {
			vol = Mathr.Lerp(intensity, IntensityToVolumeMin, IntensityToVolumeMax);
			pitch = Mathr.Lerp(intensity, IntensityToPitchMin, IntensityToPitchMax);
		}

		public void SpawnIntensity(Vector3 position, float intensity) {
			if(ClampIntensity) intensity = Mathr.Saturate(intensity);
			float vol = 0.0f;
			float pitch = 0.0f;
			GetIntensityScales(intensity, out vol, out pitch);
			// The variation depends on intensity only in IntensityToVariation mode; the other
			// modes ignore it.
			Get(intensity).Play(position,vol, pitch);
		}

		public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity) {
			if(ClampIntensity) intensity = Mathr.Saturate(intensity);
			float vol = 0.0f;
			float pitch = 0.0f;
			GetIntensityScales(intensity, out vol, out pitch);
			Get(intensity).Play(position,vol, pitch);
		}

		public void Deserialized() {
		}

		public XmlNode ToXml() {
			return null;
		}

		public void FromXml(XmlNode node) {
		}

		/// <summary>
		/// Fields are read in the same order WriteBytes writes them.
		/// </summary>
		public void ReadBytes(BinaryReader reader) {
			int version = reader.ReadInt32();
			switch(version) {
			case 1:
				name = reader.ReadString();
				PlayMode = (AudioPlayMode)reader.ReadInt32();
				Options = (AudioEffectCollectionFlags)reader.ReadInt32();

				IntensityToPitchMin = reader.ReadSingle();
				IntensityToPitchMax = reader.ReadSingle();
				IntensityToVolumeMin = reader.ReadSingle();
				IntensityToVolumeMax = reader.ReadSingle();
				ClampIntensity = reader.ReadBoolean();

				int count = reader.ReadInt32();
				// An existing list is kept and appended to, not cleared.
				if(Variations == null) Variations = new List<AudioVariation>(count);

				for(int i = 0; i < count; i++) {
					AudioVariation var = new AudioVariation();
					var.ReadBytes(reader);
					Variations.Add(var);
				}

				break;
			}
		}

		public void WriteBytes(BinaryWriter writer) {
			writer.Write(BinVersion);
			
			writer.Write(name);
			writer.Write((int)PlayMode);
			writer.Write((int)Options);

			writer.Write(IntensityToPitchMin);
			writer.Write(IntensityToPitchMax);
			writer.Write(IntensityToVolumeMin);
			writer.Write(IntensityToVolumeMax);
			writer.Write(ClampIntensity);

			// Null entries are removed from the live list before counting, so the count written
			// matches the entries that follow.
			Variations.RemoveAll(v => v == null);
			writer.Write(Variations.Count);
			for(int i = 0; i < Variations.Count; i++) {
				Variations[i].WriteBytes(writer);
			}
		}
	}
}
