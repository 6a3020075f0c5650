using System;
using System.IO;

using UnityEngine;

using Rapid.IO;
using Rapid.Xml;

namespace Rapid.Unity
{
	/// <summary>
	/// Wrapper and interface for referencing individual effect properties when
	/// building with the VFX editor.
	/// </summary>
	[Serializable]
	public class SubEffect : IObjectReference, IXmlSerializable, IBinarySerializable
	{
		/// <summary>
		/// Written first by WriteBytes; ReadBytes reads fields only for versions it knows and
		/// leaves them unchanged otherwise.
		/// </summary>
		const int BinVersion = 1;
		
		// Position offset
		[Serialize(SerializeFlags.OverrideAttribute)]
		public Vector3 Offset = Vector3.zero;
		
		// Rotation offset
		[Serialize(SerializeFlags.OverrideAttribute)]
		public Quaternion RotationOffset = Quaternion.identity;

		private IEffectSpawner _handle;
		
		// Id, str/int Descriptor
		[Serialize]
		public string Id;
		
		public IEffectSpawner Effect
		{
			get { return _handle; }
			set
			{
				_handle = value;
				// Setting the effect keeps Id in step with it; null leaves the old Id.
				if(_handle != null) Id = _handle.Id;
			}
		}
		
		string IObjectReference.Id { get { return Id; } }

		[SerializeIgnore]
		public object Object
		{
			get { return Effect; }
			set
			{
				// Any value that is not an IEffectSpawner throws an InvalidCastException here.
				Effect = value != null ? (IEffectSpawner)value : null;
				if(Effect != null) Id = Effect.Id;
			}
		}
		
		public Type ObjectType
		{
			get { return ResourcePackage.EffectType; }
		}
		
		public bool IsInitialized
		{
			get { return (Effect != null); }
		}
		
		public GameObject Prefab
		{
			// Prefab, Instances and GetInstance need an effect set, unlike the Spawn calls, which
			// do nothing without one.
			get { return _handle.Prefab; }
		}
		
		public int Instances
		{
			get { return _handle.Instances; }
		}
		
		public GameObject GetInstance(int index)
		{
			return _handle.GetInstance(index);
		}
		
		public void Spawn(Vector3 position)
		{
			// Only the position and rotation overloads apply the stored offsets; the intensity,
			// delayed and duration forwards pass values unchanged.
			if(_handle != null) _handle.Spawn(position + Offset);
		}

		public void Spawn(Vector3 position, Quaternion rotation)
		{
			// The offset is applied in the caller's rotation frame by multiplying on the right.
			if(_handle != null) _handle.Spawn(position + Offset, rotation * RotationOffset);
		}
		
		public void SpawnIntensity(Vector3 position, float intensity)
		{
			if(_handle != null) _handle.SpawnIntensity(position, intensity);
		}
		
		public void SpawnIntensity(Vector3 position, Quaternion rotation, float intensity)
		{
			if(_handle != null) _handle.SpawnIntensity(position, rotation, intensity);
		}
		
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
		{
			if(_handle != null) _handle.SpawnDelayed(position, rotation, delay);
		}
		
		public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
		{
			if(_handle != null) _handle.SpawnDelayed(position, rotation, delay, intensity);
		}
		
		public void SpawnDuration(Vector3 position, float duration)
		{
			if(_handle != null) _handle.SpawnDuration(position, duration);
		}
		
		// ------------------------------------------------
		// Loaders
		// ------------------------------------------------
		// Intended to be used as a referenced child
		// and initialize by the parent, in which case
		// parent will likely be passed as a listener
		public bool Initialize(object sender) { return Initialize(sender as IResourcePackage); }
		
		public bool Initialize(IResourcePackage package)
		{
			// With no Id there is nothing to look up; success depends only on whether an effect is
			// already set.
			if(string.IsNullOrEmpty(Id))
				return (Effect != null);
			
			if(package == null)
			{
				// We look for it globally when we have no package to track down
				_handle = ResourceDatabase.Current.TryFindEffect(Id);
				
				if(_handle == null)
					throw new Exception("Couldn't find sub effect \"" + Id + "\".");

				return true;
			}
			
			_handle = package.IEffects == null ? null : package.IEffects.TryFind(Id);
			
			// if we can't find it in the package, look in the global database as a fallback
			if(_handle == null)
			{
				_handle = ResourceDatabase.Current.TryFindEffect(Id);
				
				if(_handle == null)
					throw new Exception("Couldn't find sub effect \"" + Id + "\" in package \"" + package.PackageName + "\" or globally.");
			}
			
			// This assignment keeps the handle found above, and
			// also sets Id.
			Effect = _handle;
			
			return true;
		}
		
		public bool TryInitialize(IResourcePackage package)
		{
			// Only look up the effect, if we have an id to work with
			if(string.IsNullOrEmpty(Id))
				return (Effect != null);
			
			if(package == null)
			{
				_handle = ResourceDatabase.Current.TryFindEffect(Id);
				
				if(_handle == null)
					Debug.LogWarning("Couldn't find sub effect \"" + Id + "\".");
			}
			else
			{
				_handle = package.IEffects == null ? null : package.IEffects.TryFind(Id);
				// if we can't find it in the package, look in the global database as a fallback
				if(_handle == null)
				{
					_handle = ResourceDatabase.Current.TryFindEffect(Id);
					
					if(_handle == null)
						Debug.LogWarning("Couldn't find sub effect \"" + Id + "\" in package \"" + package.PackageName + "\" or globally.");
				}
			}
			
			return (_handle != null);
		}
		
		// ------------------------------------------------
		// Xml
		// ------------------------------------------------
		public XmlNode ToXml()
		{
			var e = new XmlNode("Effect");
			// Falls back to the effect's Id when Id is empty, and to an empty string when there is
			// neither.
			e.CreateAttribute("Id", string.IsNullOrEmpty(Id) ? (Effect != null ? Effect.Id : "") : Id);
			e.CreateAttribute("Offset", Offset);
			e.CreateAttribute("RotationOffset", RotationOffset);
			
			return e;
		}
		
		// Acts as loader too
		public void FromXml(XmlNode node)
		{
			Id = node.GetAttribute("Id").Value;
			
			var offset = node.TryGetAttribute("Offset");
			// Missing offsets default to zero and the identity rotation.
			Offset = (offset != null) ? UnityXml.GetVector3(offset) : Vector3.zero;
			
			var rot = node.TryGetAttribute("RotationOffset");
			RotationOffset = (rot != null) ? UnityXml.GetQuaternion(rot) : Quaternion.identity;
			
			// Lookup instance.
			// if we can't find the effect this can throw an exception
			Initialize(default(IResourcePackage));
		}
		
		// ------------------------------------------------
		// Binary
		// ------------------------------------------------
		public void Deserialized()
		{
			Initialize(default(IResourcePackage));
		}
		
		public void WriteBytes(BinaryWriter writer)
		{
			writer.Write(BinVersion);
			// Field order must match ReadBytes case 1.
			writer.Write(Id);
			UnityBinarySerialization.Write(writer, Offset);
			UnityBinarySerialization.Write(writer, RotationOffset);
		}
		
		public void ReadBytes(BinaryReader reader)
		{
			int binVer = reader.ReadInt32();
			switch(binVer)
			{
			case 1:
				Id = reader.ReadString();
				Offset = UnityBinarySerialization.ReadVector3(reader);
				RotationOffset = UnityBinarySerialization.ReadQuaternion(reader);
				
				break;
			}
		}
	}
}
