/*
 * Time state buffer that can also write itself to a Unity BitStream.
 */
using UnityEngine;

namespace Rapid.Network
{
	public interface IValueStateBufferUnity : Collections.ITimeStateBuffer, IO.IBinarySerializable
	{
		// UnityEngine Dependencies
		int Serialize(BitStream bitstream);
	}
}
