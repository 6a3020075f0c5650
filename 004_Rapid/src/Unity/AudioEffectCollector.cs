/*
 * Registers audio collections in a list and maps each collection's object name to its list index,
 * so lookups and the Play overloads go from name to index to collection. Awake runs Initialize,
 * which makes this instance the static Current and prepares the list and index. ShutDown, called
 * on destroy and on quit, clears them. Start loads the saved enabled flag and effects volume, then
 * pushes that volume to every collection. OnEnable pushes it again once Start has run. The enabled
 * flag is static and pauses the global AudioListener, so it is shared by all instances.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Rapid.Xml;
using Rapid.IO;

namespace Rapid.Unity
{
    [AddComponentMenu("Rapid/Managers/Audio Effect Collector")]
    public class AudioEffectCollector : MonoBehaviour
    {
        /// <summary>
        /// Applies only to collections registered with an empty Id in AddCollection; other failures
        /// just return null or -1.
        /// </summary>
        public bool ThrowErrors = false;
        public bool PrintWarnings = true;
        bool _started = false;
        private Dictionary<string, int> _soundTypesDict;
        public List<AudioCollection> SoundCollections;
        public VolumeGroup SoundEffectsVolume;

        /// <summary>
        /// Set by Initialize and cleared by ShutDown; it is internal so that ResourceCollector's
        /// disposal can also clear it.
        /// </summary>
        internal static AudioEffectCollector _current = null;
        public static AudioEffectCollector Current { get { return _current; } }

        /// <summary>
        /// Static, so the flag outlives any one collector and every instance reads the same value.
        /// </summary>
        static bool Internal_AudioEnabledState = true;
        public static bool AudioEnabledState
        {
            get { return Internal_AudioEnabledState; }
            internal set { Internal_AudioEnabledState = value; }
        }

        public bool AudioEnabled
        {
            get { return AudioEnabledState; }
            set
            {
                AudioEnabledState = value;
                // AudioListener.pause halts all audio in the scene, not just these collections.
                AudioListener.pause = !AudioEnabledState;
            }
        }

        public void SavePrefs()
        {
            PlayerPrefs.SetInt("AudioEnabled", AudioEnabledState ? 1 : 0);
        }

        public void LoadPrefs()
        {
            // With no saved key the default is 1, so audio starts enabled; any positive stored
            // value counts as enabled.
            AudioEnabled = PlayerPrefs.GetInt("AudioEnabled", 1) > 0 ? true : false;
            SoundEffectsVolume.LoadPref();
        }

        public void Clear()
        {
            // Clearing the name index along with the list keeps stored indices from pointing at
            // removed entries.
            _soundTypesDict.Clear();

            if (SoundCollections == null)
                SoundCollections = new List<AudioCollection>();
            else
                SoundCollections.Clear();
        }

        /// <summary>
        /// Set and Add fill only the list, not the name index, so GetIndex, GetSound and the Play
        /// overloads find only collections registered through AddCollection.
        /// </summary>
        public void Set(IEnumerable<AudioCollection> colls)
        {
            Clear();
            SoundCollections.AddRange(colls);
        }

        public void Add(IEnumerable<AudioCollection> colls)
        {
            SoundCollections.AddRange(colls);
        }

        protected virtual void Awake()
        {
            // The index is created here with room for 2048 names, before Initialize runs, so the
            // null check in Initialize keeps this instance rather than making a smaller one.
            _soundTypesDict = new Dictionary<string, int>(2048);
            Initialize();
        }

        void Start()
        {
            // Falls back to a fixed preference key when none is configured, so LoadPref has a key
            // to read.
            SoundEffectsVolume.PrefId = string.IsNullOrEmpty(SoundEffectsVolume.PrefId) ? "SoundEffectsVolume" : SoundEffectsVolume.PrefId;
            LoadPrefs();

            // The volume is applied only after the preferences are loaded, so collections get the
            // saved value instead of the inspector value.
            SetSoundEffectsVolume(SoundEffectsVolume.Volume);

            _started = true;
        }

        void OnEnable()
        {
            // Before Start has run the preferences are not loaded yet, so the first enable skips
            // this and Start applies the volume instead.
            if (_started)
                SetSoundEffectsVolume(SoundEffectsVolume.Volume);
        }

        void OnApplicationQuit()
        {
            ShutDown();
        }

        void OnDestroy()
        {
            ShutDown();
        }

        protected void OnPause(bool p)
        {
            for (int i = 0; i < this.SoundCollections.Count; i++)
                SoundCollections[i].Pause(p);
        }

        public void ShutDown()
        {
            // The index is nulled here, so name lookups cannot be used again until Initialize
            // runs.
            _current = null;
            _soundTypesDict = null;

            for (int i = 0; i < this.SoundCollections.Count; i++)
                SoundCollections[i].ShutDown();
        }

        public void Initialize()
        {
            _current = this;
            // Initialize forces audio on; the saved flag is restored afterwards by LoadPrefs in
            // Start.
            AudioEnabledState = true;

            _soundTypesDict = _soundTypesDict ?? new Dictionary<string, int>(256);
            _soundTypesDict.Clear();

            SoundCollections = SoundCollections ?? new List<AudioCollection>(256);
        }

        public void AddCollection(AudioCollection collection)
        {
            // An empty Id only throws or warns; when neither happens, registration continues,
            // because the index uses the object name rather than Id.
            if (string.IsNullOrEmpty(collection.Id))
            {
                if (ThrowErrors)
                    throw new Exception("Audio type null / empty ID string");

                if (PrintWarnings)
                    Debug.LogWarning("Audio type null / empty ID string");
            }

            if (!collection.IsInitialized)
                collection.Initialize();

            // A duplicate name is skipped with a warning, but the collection has already been
            // initialized above.
            if (_soundTypesDict.ContainsKey(collection.name))
            {
                if (PrintWarnings)
                    Debug.LogWarning("Audio type " + collection.name + " duplicate!");
            }
            else
            {
                // The count is read before Add, so it equals the new element's position: with
                // three collections registered, the new one gets index 3.
                int index = SoundCollections.Count;

                SoundCollections.Add(collection);

                _soundTypesDict.Add(collection.name, index);
            }
        }

        public int GetIndex(string type)
        {
            // Expects a non-null name; an empty name or one that was never registered gives -1.
            if (type.Length <= 0)
                return -1;

            if (!_soundTypesDict.ContainsKey(type))
            {
                return -1;
            }

            return _soundTypesDict[type];
        }

        public AudioCollection GetCollection(int index)
        {
            return SoundCollections[index];
        }

        public AudioCollection TryGetCollection(int index)
        {
            if (index < 0 || index >= SoundCollections.Count)
                return null;
            return SoundCollections[index];
        }

        public AudioCollection FindCollection(string id)
        {
            int index = GetIndex(id);

            // FindCollection throws for an unknown name, while TryFindCollection returns null
            // instead.
            if (index < 0)
                throw new Exception("No collection found \"" + id + "\"");

            return TryGetCollection(index);
        }

        public AudioCollection TryFindCollection(string id)
        {
            int index = GetIndex(id);

            if (index < 0)
                return null;

            return TryGetCollection(index);
        }

        public AudioEffect GetSound(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;

            if (!_soundTypesDict.ContainsKey(id))
            { 
                return null;
            }

            AudioCollection coll = SoundCollections[_soundTypesDict[id]];

            if (coll == null)
                return null;

            return coll.GetRandom().Get();
        }

        public void Play(string type, Vector3 pos, float vol)
        {
            // Each Play overload silently ignores an empty or unregistered name; the overloads
            // without a volume pass 1.0.
            if (string.IsNullOrEmpty(type))
                return;

            if (!_soundTypesDict.ContainsKey(type))
            { 
                return;
            }

            AudioCollection coll = SoundCollections[_soundTypesDict[type]];
            coll.Play(pos, vol);
        }

        public void Play(string type, Vector3 pos)
        {
            if (string.IsNullOrEmpty(type))
                return;

            if (!_soundTypesDict.ContainsKey(type))
            {
                return;
            }

            SoundCollections[_soundTypesDict[type]].Play(pos, 1.0f);
        }

        public void Play(string type, Vector2 pos, float vol)
        {
            if (string.IsNullOrEmpty(type))
                return;

            if (!_soundTypesDict.ContainsKey(type))
            {
                return;
            }

            SoundCollections[_soundTypesDict[type]].Play(pos, vol);
        }

        public void Play(string type, Vector2 pos)
        {
            if (string.IsNullOrEmpty(type))
                return;

            if (!_soundTypesDict.ContainsKey(type))
            {
                return;
            }

            SoundCollections[_soundTypesDict[type]].Play(pos, 1.0f);
        }

        public void Play(string type, float vol)
        {
            if (string.IsNullOrEmpty(type))
                return;

            if (!_soundTypesDict.ContainsKey(type))
            {
                return;
            }

            SoundCollections[_soundTypesDict[type]].Play(vol);
        }

        public void SetSoundEffectsVolume(float volume)
        {
            // The value is clamped first, for example 1.4 becomes 1. It is then read back from
            // SoundEffectsVolume, so the collections receive whatever value that object actually
            // stored.
            volume = Mathr.Clamp01(volume);

            SoundEffectsVolume.Volume = volume;
            volume = SoundEffectsVolume.Volume;

            if (SoundCollections == null)
                return;

            for (int i = 0; i < SoundCollections.Count; i++)
            {
                AudioCollection item = SoundCollections[i];

                item.SetVolume(volume);
            }
        }

        #region Serialization

        public XmlNode ToXml()
        {
            XmlNode node = new XmlNode("AudioCollections");

            return node;
        }

        public void FromXml(XmlNode node)
        {
        }
        #endregion
    }
}
