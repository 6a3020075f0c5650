// Stand-in for the Unity engine (UnityEngine): BitStream, named by the network code's interfaces. No networking here.
namespace UnityEngine
{
	public sealed class BitStream
	{
		public bool isReading { get { return false; } }
		public bool isWriting { get { return true; } }
	}
}
