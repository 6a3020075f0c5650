// Stand-in for the Unity engine (UnityEngine): NavMeshAgent, NavMesh. There is no baked navigation mesh: the whole world counts as walkable and Move shifts the object directly. Only the members the project's code calls.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		public void Move(Vector3 offset) { transform.position += offset; }
	}

	public sealed class NavMesh
	{
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, hit = true };
			return true;
		}
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}
}
