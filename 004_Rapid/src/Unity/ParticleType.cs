/*
 * Wraps a particle system reference that is persisted only as its Id string and resolved later
 * from the current resource database. Constructors, FromXml and ReadBytes set Id, and Initialize
 * or TryInitialize then look up the matching particle system. Deserialized calls Initialize once
 * loading finishes. After that, the emit, spawn and lifetime members forward to the wrapped
 * system, and most emit and spawn calls do nothing while it is still unresolved. Assigning a
 * system through Object or ParticleSystem copies its Id back, so the serialized form stays in
 * step.
 */
using System;
using UnityEngine;


namespace Rapid.Unity
{
	[Serializable]
    public class ParticleType : IEffectSpawner, IObjectReference
	{
		/// <summary>
		/// Shared by all instances and reported through ObjectType.
		/// </summary>
		private static System.Type EffectParticleType = typeof(IParticleSystem);
		protected IParticleSystem _particles = null;

		public string Id;
		bool bg;

		[Rapid.IO.SerializeIgnore]
		public string Name {
			get {return Id;}
			set {Id = value;}
		}
		[Rapid.IO.SerializeIgnore]
		public bool IsInitialized 	{
			get{return bg;}
			protected set{bg = value;}
		}
		[Rapid.IO.SerializeIgnore]
		public object Object {
			get{return _particles;}
			set{
				// The cast throws for a value that is not an IParticleSystem, and assigning null
				// clears Id to an empty string.
				_particles = (IParticleSystem)value;
				Id = _particles!=null?_particles.Id:"";
			}
		}

		[Rapid.IO.SerializeIgnore]
        public IParticleSystem ParticleSystem  {
            get
            {
                // The first read resolves the system through Initialize, which throws if Id is
                // empty or unknown. The Emit and Spawn members never do this and just skip while
                // unresolved.
                if (_particles == null) Initialize(null);
                return _particles;
            }
            set
            {
                _particles = value;
                Id = _particles != null ? _particles.Id : "";
            }
        }

		#region EffectType
		/// <summary>
		/// These lifetime members read the wrapped system without a null check, so it must be
		/// resolved first.
		/// </summary>
		public float MinLifeTime { get { return _particles.MinLifeTime; } }
		public float MaxLifeTime { get { return _particles.MaxLifeTime; } }
		/// <summary>
		/// Midpoint of the lifetime range: with min 2 and max 4 this gives 2 + (4 - 2) * 0.5 = 3.
		/// </summary>
		public float AvarageLifeTime { get { return _particles.MinLifeTime+(_particles.MaxLifeTime-_particles.MinLifeTime)*0.5f; } }
		public bool OneShot { get { return true; } }
		#endregion
		
		public System.Type ObjectType { get { return EffectParticleType; } }
		public GameObject Prefab 	{ get{return _particles.Prefab;} }
		public int Instances { get { return 1; } }
		
		/// <summary>
		/// The index is ignored and instance 0 is always returned, matching Instances reporting 1.
		/// </summary>
		public GameObject GetInstance(int index) { return _particles.GetInstance(0); }
		
		public ParticleType() 
		{
			IsInitialized = false;
		}
		public ParticleType(IParticleSystem instance)
        {
            IsInitialized = false;
            _particles= instance;
            // A null instance leaves the object unresolved with Id unset and only logs an error.
            IsInitialized = instance != null;
            if (IsInitialized) Id = _particles.Id;
            else Debug.LogError("Null SharedParticle instance");
        }
		public ParticleType(string particleId)
        {
            IsInitialized = false;
            this.Id = particleId;
        }

		public override string ToString ()
		{
			return Id;
		}



		#region IResource
		public bool Initialize(object sender = null)
		{
			if (IsInitialized) return true;
			IsInitialized = true;

			// Each failure below throws instead of returning false; TryInitialize is the path that
			// reports failure by its result.
			if (string.IsNullOrEmpty(Id))
			{
				throw new System.Exception("Null Id string.");
			}
			if (ResourceCollector.Current==null) throw new System.Exception("No ResourceManager found");
			if (ResourceCollector.Current.ResourceDatabase==null) throw new System.Exception("No resources found");
			IEffectSpawner effect = ResourceDatabase.Current.TryFindEffect(Id);

            if (effect == null) throw new System.Exception("Unable to find particle type \"" + Id + "\"");

			// A found effect that is not an IParticleSystem is rejected the same way as a missing
			// one.
			_particles = effect as IParticleSystem;

            if (_particles == null) throw new System.Exception("Unable to find particle type \"" + Id + "\"");
			return true;
		}
		
		public bool TryInitialize(object sender)
		{
			if (IsInitialized) return true;
			IResourceDatabase res = ResourceCollector.Current.ResourceDatabase;
			if (res==null) return false;
			object o = res.TryFindResource(Id);
			// This uses the general resource lookup rather than the effect lookup. On failure it
			// returns false with IsInitialized still false, so a later call can try again.
			if (o==null) return false;
			_particles = o as IParticleSystem;
 			IsInitialized = _particles!=null;
 			return _particles!=null;
		}
		#endregion
		
		#region EffectCollection
		public void Emit(Vector3 pos)
		{
			if (_particles == null) return;
			_particles.Spawn(pos);
		}
		public void Emit( Vector3 pos, Quaternion rot )
		{
			if (_particles == null) return;
			_particles.Spawn(pos, rot);
		}
		public void Emit(Vector3 pos, int amount)
		{
			if (_particles == null) return;
			_particles.Emit(pos, amount);
		}
		public void Emit( Vector3 pos, Quaternion rot, int amount )
		{
			if (_particles == null) return;
			_particles.Emit(pos, rot, amount);
		}
		
		public IEffect IGetEffect()
		{
			return null;
		}
		#endregion
		
		public IParticleSystem GetEffect()
		{
			return _particles;
		}
		
		#region ISpawner
		public void Spawn(Vector3 position)
		{
			Emit(position);
		}
		public void Spawn(Vector3 position, Quaternion rotation)
		{
			Emit(position, rotation);
		}
		public void Spawn(Vector3 position, Vector3 direction, float distance)
		{
			if (_particles==null) return;
			// The lifetime is scaled for the travel distance before emitting, so particles last
			// long enough to cover it. The rotation turns the effect's local up axis onto
			// direction.
			_particles.ScaleLifeTime(_particles.CalculateLifeTimeOverDistance(distance, true));
			Emit(position, Quaternion.FromToRotation(Vector3.up, direction));
		}
		public void Spawn(Vector3 position, Vector3 direction, float distance, float delay)
		{
            throw new NotSupportedException();
        }
		public void SpawnIntensity(UnityEngine.Vector3 position, float intensity)
		{
			if (_particles == null) return;
            _particles.SpawnIntensity(position, intensity);
		}
		public void SpawnIntensity(UnityEngine.Vector3 position, UnityEngine.Quaternion rotation, float intensity)
		{
			if (_particles == null) return;
            _particles.SpawnIntensity(position, rotation, intensity);
		}
        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay)
        {
            if (_particles == null) return;
            _particles.SpawnDelayed(position, rotation, delay);
        }
        public void SpawnDelayed(Vector3 position, Quaternion rotation, float delay, float intensity)
        {
            if (_particles == null) return;
            _particles.SpawnDelayed(position, rotation, delay, intensity);
        }
        public void SpawnDuration(Vector3 position, float duration)
        {
            if (_particles == null) return;
            _particles.SpawnDuration(position, duration);
        }
        #endregion
		
		public float CalculateLifeTime(float distance)
		{
			return _particles.CalculateLifeTimeOverDistance(distance, true);
		}

		#region IXmlSerializable
		public Rapid.Xml.XmlNode ToXml() 
		{
			// The element is named after the runtime type and holds only Id, so the particle
			// system must be resolved again after loading.
			Rapid.Xml.XmlNode node = new Rapid.Xml.XmlNode(this.GetType().ToString());
			node.CreateAttribute("Id", Id);
			return node;
		}
		
		public void FromXml(Rapid.Xml.XmlNode node)
		{
			Id = node.GetAttribute("Id").Value;
		}
		#endregion

        #region IObjectReference
        string Rapid.Collections.IResource.Id
        {
            get { return Id; }
        }
        string IObjectReference.Id
        {
            get { return Id; }
        }
        #endregion

        #region IDeserialized
        public void Deserialized()
        {
            // Resolves right after deserialization, so a missing or unknown Id surfaces here as an
            // exception.
            Initialize(null);
        }
        #endregion

		#region IBinarySerializable
		const int BinVersion = 1;
		
		public void ReadBytes(System.IO.BinaryReader reader)
		{
			// The layout is a version int followed by the Id string, mirroring WriteBytes; an
			// unrecognised version leaves Id and the flag unchanged.
			int version = reader.ReadInt32();
			switch(version)
			{
			case BinVersion:
				Id = reader.ReadString();
				// Clearing the flag makes the next Initialize look up the newly read Id instead of
				// returning early.
				IsInitialized = false;
				break;
			}
		}
		
		public void WriteBytes(System.IO.BinaryWriter writer)
		{
			writer.Write((int)BinVersion);
			writer.Write(Id);
		}
		#endregion
	}
}
