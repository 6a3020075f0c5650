using UnityEngine;

namespace Rapid.Network
{
	/// <summary>
	/// Shared state of the network helpers; RapidRuntime clears it on teardown.
	/// </summary>
	public static class NetworkExtensions
	{
		/// <summary>
		/// The stream network values are currently written to or read from.
		/// </summary>
		public static BitStream TransferStream;
	}
}
