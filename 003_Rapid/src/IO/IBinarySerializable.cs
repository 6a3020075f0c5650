/*
 * Contract for writing and reading state through BinaryWriter and BinaryReader.
 */
using System.IO;


namespace Rapid.IO
{
	public interface IBinarySerializable
	{ 
		void WriteBytes(BinaryWriter writer);
		void ReadBytes(BinaryReader reader);
	}
}
