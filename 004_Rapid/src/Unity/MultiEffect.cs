/*
 * Groups several effect spawners into one: each SubEffect entry refers to another effect, either
 * by id (AddId) or directly (AddSubEffect), with a position and rotation offset, and every spawn
 * call is forwarded to the entries chosen by SpawnMode. Entries are added first, and Initialize
 * then passes a resource package to each one. The lifetime queries and every spawn method read
 * SubEffects without a null check, so they need a non-empty list whose Effect members are set.
 * Mode One steps through the entries using the _lastIndex field, which all spawn overloads share.
 * The object can be read from XML and written or read in a versioned binary layout.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Rapid;
using Rapid.Collections;
using Rapid.IO;
using Rapid.Xml;

namespace Rapid.Unity
{
	[Serializable]
	public class MultiEffect : IEffectSpawner, IBinarySerializable, IObjectReference
	{
		/// <summary>
		/// Written first by WriteBytes. ReadBytes handles only version 1; for any other version it
		/// reads nothing more and leaves the object unchanged.
		/// </summary>
		private const int BinVersion = 1;
		
		[Serialize(SerializeFlags.Xml)]
		public string			Id;
		
		[Serialize(SerializeFlags.Xml, MultiEffectSpawnMode.All)]
		public MultiEffectSpawnMode	SpawnMode = MultiEffectSpawnMode.All;
		
		[Serialize(SerializeFlags.Xml)]
		public List<SubEffect>	SubEffects;
		
		#region Property - IResource.Id
		
		string IResource.Id
		{
			get { return Id; }
		}
		
		#endregion
		#region Property - IObjectReference.Id
		
		string IObjectReference.Id
		{
			get { return Id; }
		}
		
		#endregion
		#region Property - IsInitialized
		
		/// <summary>
		/// True as soon as one entry is listed. It does not check that the entries were initialized
		/// or that their Effect is set.
		/// </summary>
		public bool IsInitialized
		{
			get { return SubEffects != null && SubEffects.Count > 0; }
		}
		
		#endregion

		#region Property - LifeTime
		
		/// <summary>
		/// Uses only the first entry, so it needs at least one entry with its Effect set.
		/// GetMinLifeTime scans every entry instead.
		/// </summary>
		public float MinLifeTime
		{
			get { return SubEffects[0].Effect.MinLifeTime; }
		}
		
		public float MaxLifeTime
		{
			get { return SubEffects[0].Effect.MaxLifeTime; }
		}
		
		#endregion
		#region Property - OneShot
		
		/// <summary>
		/// Always true, whatever the sub effects report.
		/// </summary>
		public bool OneShot
		{
			get { return true; }
		}
		
		#endregion
		#region Property - EffectType
		
		public Type ObjectType
		{
			get { return typeof(IEffectSpawner); }
		}
		
		#endregion
		#region Property - Object
		
		/// <summary>
		/// Exposes the entry list as the resource payload. The setter casts, so a value that is not
		/// a List&lt;SubEffect&gt; throws InvalidCastException, while null is stored as is.
		/// </summary>
		[SerializeIgnore]
		public object	Object
		{
			get { return SubEffects; }
			set { SubEffects = (List<SubEffect>)value; }
		}
		
		#endregion

		#region Property - IEffectSpawner
		
		/// <summary>
		/// There is no single prefab behind this spawner, so this returns null, Instances returns
		/// -1 and GetInstance returns null.
		/// </summary>
		public GameObject Prefab
		{
			get { return null; }
		}
		
		public int	Instances
		{
			get { return -1; }
		}
		
		public GameObject GetInstance (int index)
		{
			return null;
		}
		
		#endregion
		
		/// <summary>
		/// Round-robin cursor for mode One. It is incremented before use, so with three entries the
		/// first spawns use indices 1, 2, 0, 1 and entry 0 is not first.
		/// </summary>
		private int			_lastIndex = 0;

		#region Creation
		
		public MultiEffect ()
		{
		}
		
		public MultiEffect (string id)
		{
			Id = id;
		}
		
		public MultiEffect (string id, MultiEffectSpawnMode spawnMode)
		{
			Id = id;
			SpawnMode = spawnMode;
		}
		
		#endregion
		#region AddId
		
		/// <summary>
		/// Stores only the id; Effect is left unset for Initialize to handle. The list is created
		/// on first use with capacity 4.
		/// </summary>
		public void AddId (string id, Vector3 offset)
		{
			SubEffect se = new SubEffect();
			se.Id = id;
			se.Offset = offset;
			se.RotationOffset = Quaternion.identity;
			
			SubEffects = SubEffects ?? new List<SubEffect>(4);
			SubEffects.Add( se );
		}
		
		public void AddId (string id, Vector3 offset, Quaternion rotation)
		{	
			SubEffect se = new SubEffect();
			se.Id = id;
			se.Offset = offset;
			se.RotationOffset = rotation;
			
			SubEffects = SubEffects ?? new List<SubEffect>(4);
			SubEffects.Add( se );
		}
		
		#endregion
		#region AddSubEffect
		
		/// <summary>
		/// Stores the spawner directly and leaves the entry's Id unset, so ToString shows nothing
		/// for it.
		/// </summary>
		public void AddSubEffect (IEffectSpawner effect, Vector3 offset)
		{
			SubEffect se = new SubEffect();
			se.Effect = effect;
			se.Offset = offset;
			se.RotationOffset = Quaternion.identity;
			
			SubEffects = SubEffects ?? new List<SubEffect>(4);
			SubEffects.Add( se );
		}
		
		public void AddSubEffect (IEffectSpawner effect, Vector3 offset, Quaternion rotation)
		{	
			SubEffect se = new SubEffect();
			se.Effect = effect;
			se.Offset = offset;
			se.RotationOffset = rotation;
			
			SubEffects = SubEffects ?? new List<SubEffect>(4);
			SubEffects.Add( se );
		}
		
		#endregion
		#region ToString
			
		/// <summary>
		/// Needs a non-null list. Ids are joined without separators, so Id "Boom" with entries "a"
		/// and "b" gives "Boom { ab } ".
		/// </summary>
		public override string ToString ()
		{
			StringBuilder	builder = new StringBuilder(Id);
			builder.Append(" { ");
			foreach( SubEffect se in SubEffects )
				builder.Append( se.Id );
			builder.Append(" } ");
			return builder.ToString();
		}
		
		#endregion

		#region Initialize
		
		/// <summary>
		/// Throws when there are no entries. Otherwise it initializes each entry in list order and
		/// returns true. An exception from an entry stops the loop and leaves later entries
		/// uninitialized.
		/// </summary>
		public bool Initialize (IResourcePackage package)
		{
			if ( SubEffects == null || SubEffects.Count == 0 )
				throw new Exception(	"Couldn't initialize MultiEffect \"" + Id + "\", no sub effects assigned.");
			
			int count = SubEffects.Count;
			for ( int i=0; i<count; ++i )
			{
				SubEffects[i].Initialize( package );
			}
			return true;
		}
		
		/// <summary>
		/// A sender that is not an IResourcePackage turns into null, and that null package is still
		/// passed on.
		/// </summary>
		public bool Initialize (object sender)
		{
			return Initialize( sender as IResourcePackage );
		}
		
		/// <summary>
		/// Returns false for a null or empty list. Null entries are skipped, and each non-null
		/// entry counts regardless of what its own TryInitialize reports, so true only means that
		/// one non-null entry was tried.
		/// </summary>
		public bool TryInitialize (object sender)
		{
			if ( SubEffects == null )
				return false;
			
			IResourcePackage	package = sender as IResourcePackage;
			int		count = SubEffects.Count;
			int		success = 0;
			for ( int i=0; i<count; ++i )
			{
				SubEffect subEffect = SubEffects[i];
				if ( subEffect == null )
					continue;
				subEffect.TryInitialize( package );
				++success;
			}
			return success > 0;
		}
		
		#endregion
		#region GetMinLifeTime
		
		public float GetMinLifeTime ()
		{
			// Starting at float.MaxValue means an empty list returns float.MaxValue. For entries
			// with minimums 1.5 and 0.8 the result is 0.8.
			float minDur = float.MaxValue;
			for ( int i=0; i<SubEffects.Count; ++i )
			{
				SubEffect se = SubEffects[i];
				minDur = Mathr.Min( minDur, se.Effect.MinLifeTime );
			}
			return minDur;
		}
		
		#endregion
		#region GetMaxLifeTime
		
		public float GetMaxLifeTime ()
		{
			// Starting at 0 means an empty list returns 0.
			float maxDur = 0.0f;
			for ( int i=0; i<SubEffects.Count; ++i )
			{
				SubEffect se = SubEffects[i];
				maxDur = Mathr.Max( se.Effect.MaxLifeTime, maxDur );
			}
			return maxDur;
		}
		#endregion
		#region GetAvarageLifeTime
		
		/// <summary>
		/// Averages each entry's midpoint: entries with lifetimes (1, 3) and (2, 4) have midpoints
		/// 2 and 3, giving 2.5. An empty list gives 0/0, which is NaN for floats.
		/// </summary>
		public float GetAvarageLifeTime ()
		{
			float avg = 0.0f;
			for ( int i=0; i<SubEffects.Count; ++i )
			{
				SubEffect se = SubEffects[i];
				avg += (se.Effect.MinLifeTime + se.Effect.MaxLifeTime) * 0.5f;
			}
			return avg / SubEffects.Count;
		}
		
		#endregion

		#region IGetEffect
		
		/// <summary>
		/// Delegates to the first entry only.
		/// </summary>
		public IEffect IGetEffect ()
		{
			return SubEffects[0].Effect.IGetEffect();
		}
		
		#endregion

		#region Spawn
		
		/// <summary>
		/// All spawns every entry. OneRandom picks one entry with the integer Random.Range, whose
		/// upper bound is exclusive, so the index is 0..Count-1. One advances the shared cursor. A
		/// SpawnMode value outside these three spawns nothing.
		/// </summary>
		public void Spawn (Vector3 position)
		{	
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].Spawn( position );
					break;
				
				case MultiEffectSpawnMode.OneRandom :
					// With an empty list, Range(0,0) returns 0 and the indexing throws, so at
					// least one entry is required.
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].Spawn( position );
					break;
					
				case MultiEffectSpawnMode.One :
					// With a single entry the cursor goes to 1, which resets it to 0, so that
					// entry is used every time.
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].Spawn( position );
					break;
			}
		}
			
		/// <summary>
		/// Same dispatch as Spawn(position), with the rotation forwarded. The cursor for mode One
		/// is shared, so mixing overloads continues a single rotation.
		/// </summary>
		public void Spawn (Vector3 position, Quaternion rotation)
		{
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].Spawn( position, rotation );
					break;
				
				case MultiEffectSpawnMode.OneRandom :
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].Spawn( position, rotation );
					break;
					
				case MultiEffectSpawnMode.One :
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].Spawn( position, rotation );
					break;
			}
		}
		
		/// <summary>
		/// Same dispatch, forwarding the intensity to the chosen entries.
		/// </summary>
		public void SpawnIntensity (Vector3 position, float intensity)
		{
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].SpawnIntensity( position, intensity );
					break;
				
				case MultiEffectSpawnMode.OneRandom :
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].SpawnIntensity( position, intensity );
					break;
					
				case MultiEffectSpawnMode.One :
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].SpawnIntensity( position, intensity );
					break;
			}
		}
			
		public void SpawnIntensity (Vector3 position, Quaternion rotation, float intensity)
		{
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].SpawnIntensity( position, rotation, intensity );
					break;
				
				case MultiEffectSpawnMode.OneRandom :
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].SpawnIntensity( position, rotation, intensity );
					break;
					
				case MultiEffectSpawnMode.One :
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].SpawnIntensity( position, rotation, intensity );
					break;
			}
		}
		
		/// <summary>
		/// Same dispatch. Each chosen entry receives the delay itself.
		/// </summary>
		public void SpawnDelayed (Vector3 position, Quaternion rotation, float delay)
		{
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].SpawnDelayed( position, rotation, delay );
					break;
				
				case MultiEffectSpawnMode.OneRandom :
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].SpawnDelayed( position, rotation, delay );
					break;
					
				case MultiEffectSpawnMode.One :
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].SpawnDelayed( position, rotation, delay );
					break;
			}
		}
		
		public void SpawnDelayed (Vector3 position, Quaternion rotation, float delay, float intensity)
		{
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].SpawnDelayed( position, rotation, delay, intensity );
					break;
				
				case MultiEffectSpawnMode.OneRandom :
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].SpawnDelayed( position, rotation, delay, intensity );
					break;
					
				case MultiEffectSpawnMode.One :
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].SpawnDelayed( position, rotation, delay, intensity );
					break;
			}
		}

		/// <summary>
		/// Same dispatch, forwarding the duration.
		/// </summary>
		public void SpawnDuration (Vector3 position, float duration)
		{
			switch ( SpawnMode )
			{
				case MultiEffectSpawnMode.All :
					for ( int i=0; i<SubEffects.Count; ++i )
						SubEffects[i].SpawnDuration( position, duration );
					break;

				case MultiEffectSpawnMode.OneRandom :
					SubEffects[UnityEngine.Random.Range(0,SubEffects.Count)].SpawnDuration( position, duration );
					break;

				case MultiEffectSpawnMode.One :
					if ( (++_lastIndex) >= SubEffects.Count )
						_lastIndex = 0;
					SubEffects[_lastIndex].SpawnDuration( position, duration );
					break;
			}
		}
		
		#endregion
		#region ToXml
		
		/// <summary>
		/// Adds one child per entry, in list order. Id and SpawnMode are not written by this
		/// method.
		/// </summary>
		public XmlNode	ToXml ()
		{
			XmlNode node = new XmlNode("MultiEffect");
			foreach ( SubEffect se in SubEffects )
			{
				node.Add( se.ToXml() );
			}
			return node;
		}
		
		#endregion
		#region FromXml
		
		/// <summary>
		/// Existing entries are kept, and the parsed ones are appended after them. The final
		/// Initialize call gets a null package and throws if no entries result.
		/// </summary>
		public void FromXml (XmlNode node)
		{
			SubEffects = SubEffects ?? new List<SubEffect>();
			XmlNode subEffects = node.FindChild("SubEffects");
			foreach ( XmlNode subEffectsNode in subEffects )
			{
				SubEffect subEffect = new SubEffect();
				subEffect.FromXml( subEffectsNode );
				SubEffects.Add( subEffect );
			}
			Initialize( (IResourcePackage)null );
		}
		
		#endregion
		#region Serialization
		
		#region Deserialized
		
		public void Deserialized ()
		{
		}
		
		#endregion
		#region WriteBytes
		
		/// <summary>
		/// Layout: int version, string Id, int mode, int count, then each entry's own bytes. A null
		/// list writes count 0. BinaryWriter.Write(string) throws on null, so Id must be set.
		/// </summary>
		public void WriteBytes (BinaryWriter writer)
		{
			writer.Write( BinVersion );
			writer.Write( Id );
			writer.Write( (int)SpawnMode );
			int count = SubEffects == null ? 0 : SubEffects.Count;
			writer.Write( count );
			if ( count <= 0 )
				return;
			
			for ( int i=0; i<count; ++i )
			{
				SubEffects[i].WriteBytes( writer );
			}
		}
		
		#endregion
		#region ReadBytes
		
		/// <summary>
		/// Unlike FromXml, this clears the existing list, so the read entries replace any earlier
		/// ones.
		/// </summary>
		public void ReadBytes (BinaryReader reader)
		{
			int version = reader.ReadInt32();
			switch ( version )
			{
				case 1 :
				{
					Id = reader.ReadString();
					// The value is not validated. A number outside the known modes makes every
					// spawn method do nothing.
					SpawnMode = (MultiEffectSpawnMode)reader.ReadInt32();
					int count = reader.ReadInt32();
					SubEffects = SubEffects ?? new List<SubEffect>();
					SubEffects.Clear();
					for ( int i=0; i<count; ++i )
					{
						SubEffect subEffect = new SubEffect();
						subEffect.ReadBytes( reader );
						SubEffects.Add( subEffect );
					}
				}
				break;
			}
		}
		
		#endregion
		
		#endregion
	}
}
