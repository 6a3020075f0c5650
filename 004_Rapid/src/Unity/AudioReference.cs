/*
 * Wraps an audio collection behind a string Id, so it can be saved as XML or binary and turned
 * back into a live handle later. The handle comes from a given resource package or the current
 * ResourceDatabase through Initialize, TryInitialize or Deserialized, or it is passed straight to
 * the constructor. Play and Spawn calls forward to the collection and do nothing until a handle is
 * set. GetEffect resolves the handle on first use. The lifetime and prefab properties read
 * directly from the handle, so they need it to be set first.
 */
using System;
using UnityEngine;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Xml;

namespace Rapid.Unity
{
    [Serializable]
    public class AudioReference : IEffectSpawner<AudioEffect>, IBinarySerializable, IResource, IObjectReference
    {
        /// <summary>
        /// Reported by ObjectType, so the type given is AudioEffect, not the collection type held
        /// in Object.
        /// </summary>
        private static Type EffectAudioType = typeof(AudioEffect);

        /// <summary>
        /// Written first by WriteBytes; ReadBytes only reads the Id when the stored version equals
        /// this value.
        /// </summary>
        private const int BinVersion = 1;

        /// <summary>
        /// Key of the collection and the only state kept by both the XML and binary forms.
        /// </summary>
        public string Id;

        #region Wrapper

        string IResource.Id
        {
            get
            {
                return Id;
            }
        }

        [SerializeIgnore]
        public AudioEffectCollection CollectionHandle
        {
            get;
            protected set;
        }

        [SerializeIgnore]
        public bool IsInitialized
        {
            get;
            protected set;
        }
        #endregion

        /// <summary>
        /// These properties dereference CollectionHandle with no check, so they throw a
        /// NullReferenceException until a handle is resolved.
        /// </summary>
        public float MinLifeTime
        {
            get
            {
                return CollectionHandle.MinLifeTime;
            }
        }
        public float MaxLifeTime
        {
            get
            {
                return CollectionHandle.MaxLifeTime;
            }
        }
        public float AvarageLifeTime
        {
            get
            {
                return CollectionHandle.AvarageLifeTime;
            }
        }

        public bool OneShot
        {
            get
            {
                return true;
            }
        }

        public GameObject Prefab
        {
            get
            {
                return CollectionHandle.Prefab;
            }
        }

        public int Instances
        {
            get
            {
                return CollectionHandle.Instances;
            }
        }

        public GameObject GetInstance(int index)
        {
            return CollectionHandle.GetInstance(index);
        }

        #region IObjectReference
        string IObjectReference.Id
        {
            get { return Id; }
        }

        [SerializeIgnore]
        public object Object
        {
            get
            {
                return CollectionHandle;
            }
            set
            {
                CollectionHandle = (AudioCollection)value;
            }
        }

        public Type ObjectType
        {
            get
            {
                return EffectAudioType;
            }
        }
        #endregion

        /// <summary>
        /// Set once resolution inside CheckInitialized fails, and nothing in this class clears it,
        /// so GetEffect returns null from then on.
        /// </summary>
        bool _failedInit = false;
        public AudioReference()
        {
        }
        /// <summary>
        /// A non-null handle marks the reference initialized and copies its Name into Id. A null
        /// handle leaves it uninitialized with an empty Id.
        /// </summary>
        public AudioReference(AudioCollection handle)
        {
            CollectionHandle = handle;
            IsInitialized = handle != null;
            Id = IsInitialized ? handle.Name : "";
        }
        /// <summary>
        /// Stores only the Id; the handle is looked up later by Initialize, TryInitialize or
        /// GetEffect.
        /// </summary>
        public AudioReference(string id)
        {
            Id = id;
        }


        /// <summary>
        /// Initialize returns true whenever IsInitialized is already set, even after a failed
        /// lookup, so the handle is checked again after the call. Example: Initialize ran with an
        /// unknown Id, leaving IsInitialized true and the handle null; here Initialize(null)
        /// returns true, CollectionHandle is still null, and _failedInit becomes true.
        /// </summary>
        bool CheckInitialized()
        {
            if (_failedInit)
                return false;

            if (CollectionHandle == null)
            {
                _failedInit = !Initialize(null) || CollectionHandle == null;
            }

            return !_failedInit;
        }

        /// <summary>
        /// Call to refresh the handle.
        /// If <paramref name="pkg"/> is null, ResourceDatabase will be used.
        /// </summary>
        public void CacheHandle(IResourcePackage pkg)
        {
            // Without an Id, the current handle is left as it is.
            if (string.IsNullOrEmpty(Id))
                return;

            if (pkg == null)
            {
                CollectionHandle = ResourceDatabase.Current.TryFindAudioEffect(Id);
            }
            else
            {
                // The as-cast gives null when the found resource is not an AudioCollection, so a
                // wrong type looks the same as a missing one.
                CollectionHandle = pkg.TryFindResource(Id) as AudioCollection;
            }
        }
        /// <summary>
        /// IsInitialized is set before the lookup, so a failed lookup is not retried: later calls
        /// return true at once while the handle stays null. A sender that is not an
        /// IResourcePackage falls back to the ResourceDatabase.
        /// </summary>
        public bool Initialize(object sender = null)
        {
            if (IsInitialized)
                return true;

            IsInitialized = true;

            CacheHandle(sender as IResourcePackage);

            if (CollectionHandle == null)
            {
                if (string.IsNullOrEmpty(Id))
                {

                }
                else Debug.LogWarning("AudioReference \"" + Id + "\" failed to initialize properly!");
                return false;
            }

            return true;
        }
        /// <summary>
        /// Unlike Initialize, this marks the reference initialized only when a handle was found, so
        /// a failed attempt can be repeated.
        /// </summary>
        public bool TryInitialize(object sender = null)
        {
            if (IsInitialized)
                return true;

            CacheHandle(sender as IResourcePackage);
            IsInitialized = (CollectionHandle != null);
            return IsInitialized;
        }
        public override string ToString()
        {
            return Id;
        }

        #region IEffectReference
        public IEffect IGetEffect()
        {
            return GetEffect();
        }
        public AudioEffect GetEffect()
        {
            if (!CheckInitialized())
                return null;

            // Create new effect but allow the AudioEffect class be initialized by the collection,
            // so it can set various parameters accordingly to the collection
            return CollectionHandle.Get().GetSpawn();
        }
        #endregion


        #region XmlRead/Write
        public XmlNode ToXml()
        {
            // The element name is the runtime type's full name, for example
            // Rapid.Unity.AudioReference.
            XmlNode node = new XmlNode(this.GetType().ToString());
            node.CreateAttribute("Id", Id);

            return node;
        }

        public void FromXml(XmlNode node)
        {
            Id = node.GetAttribute("Id").Value;
        }
        #endregion

        /// <summary>
        /// Only the Id was stored, so the handle is looked up again in the ResourceDatabase.
        /// </summary>
        public void Deserialized()
        {
            Initialize(null);
        }

        #region BinaryRead/Write
        public void ReadBytes(System.IO.BinaryReader reader)
        {
            // The layout is an Int32 version followed by the Id string. For any other version only
            // the Int32 is consumed, and Id keeps its previous value.
            int version = reader.ReadInt32();

            switch (version)
            {
                case BinVersion:
                    Id = reader.ReadString();
                    // Clearing the flag lets the next Initialize call look up the newly read Id.
                    IsInitialized = false;
                    break;
            }
        }

        public void WriteBytes(System.IO.BinaryWriter writer)
        {
            writer.Write((int)BinVersion);
            // BinaryWriter.Write(string) throws ArgumentNullException on null, so Id must be set;
            // the parameterless constructor leaves it null.
            writer.Write(Id);
        }
        #endregion


        /// <summary>
        /// Each Play overload forwards only when a handle is present and never resolves one itself,
        /// so the reference must be initialized first or the call is silently dropped.
        /// </summary>
        public void Play(Vector3 pos)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(pos);
        }
        public void Play(Vector3 pos, float vol)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(pos, vol);
        }
        public void Play(Vector3 pos, float vol, float pitchScale, float delay)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(pos, vol, pitchScale, delay);
        }
        public void Play(float vol, float pitchScale)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(vol, pitchScale);
        }
        public void Play(float vol)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(vol);
        }
        public void Play()
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play();
        }

        public float CalculateLifeTime(float distance)
        {
            return 0;
        }
        /// <summary>
        /// Spawn overloads play at the position only; rotation, direction and distance do not reach
        /// the collection. When a delay is given, volume and pitch scale are fixed at 1.
        /// </summary>
        public void Spawn(Vector3 position)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position);
        }
        public void Spawn(Vector3 position, Quaternion rotation)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position);
        }
        public void Spawn(Vector3 position, Vector3 direction, float distance)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position);
        }
        public void Spawn(Vector3 position, Vector3 direction, float distance, float delay)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position, 1f, 1f, delay);
        }
        /// <summary>
        /// Intensity is passed on as the volume argument.
        /// </summary>
        public void SpawnIntensity(Vector3 position, float intensity)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position, intensity);
        }
        public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position, intensity);
        }
        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position, 1f, 1f, delay);
        }
        /// <summary>
        /// Intensity becomes the volume, and the pitch scale stays at 1.
        /// </summary>
        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
        {
            if (CollectionHandle == null)
                return;

            CollectionHandle.Play(position, intensity, 1f, delay);
        }
        /// <summary>
        /// The duration is not used; this plays once at the position through Play(Vector3), which
        /// has the same null-handle guard.
        /// </summary>
        public void SpawnDuration(Vector3 position, float duration)
        {
            Play(position);
        }
    }
}
