using UnityEngine;
using Rapid.Xml;

namespace Rapid.Unity
{
	/// <summary>
	/// Pooled-style Unity component with active state, layer and 2D/3D placement; the lowercase
	/// members match the names of Unity's own properties.
	/// </summary>
	public interface IBehaviour : IComponent
	{
		/// <summary>
		/// gets or sets a state whether the instance is currently in active use.
		/// </summary>
		bool Active {get;set;}
		string UniqueName {get;}
		int Layer {get;set;}
		
		// UnityEngine
		Transform transform {get;}
		Renderer renderer {get;}
		
		/// <summary>
		/// gets or sets the 2d position of the behaviour
		/// </summary>
		Vector2 Position2 {get;set;}
		/// <summary>
		/// gets or sets the 3d position of the behaviour
		/// </summary>
		Vector3 Position3 {get;set;}
		Quaternion Rotation {get;set;}
		float RotationZ {get;set;}
		Vector2 Center2 {get;}
		Vector3 Center3 {get;}
		Aabb2 Bounds2 {get;}
		Bounds Bounds3 {get;}
		
		/// <summary>
		/// Takes a layer mask as an int, as Unity masks are.
		/// </summary>
		bool IsInMask(int mask);
		
		
		void SetActive(bool active);
		/// <summary>
		/// Called when the object is spawned.
		/// </summary>
		void OnSpawn();
	}
}
