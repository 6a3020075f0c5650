using Rapid;
using Rapid.IO;
using UnityEngine;

namespace Rapid.Input
{
	public class InputInfo
	{
		public string InputName = "";
		/// <summary>
		/// Optional fields may be absent when deserializing; the defaults above apply then.
		/// </summary>
		[Serialize( SerializeFlags.Optional )]
		public KeyCode KeyCode = KeyCode.None;
		public string Text = "";
		[Serialize( SerializeFlags.Optional )]
		public string AltText = "";
		[Serialize( SerializeFlags.Optional )]
		public string Icon = "";
		/// <summary>
		/// Can be used to contain any related data. For instance, can be set to a sprite.
		/// </summary>
		[Serialize( SerializeFlags.Optional )]
		public object Tag = null;
	}
}
