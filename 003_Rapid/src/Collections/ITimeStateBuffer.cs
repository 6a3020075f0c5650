/*
 * Declares a contract for a resizable buffer of time-stamped states, where the Sample methods turn
 * a time into integer indices. Implementers must provide both the IBinarySerializable reader and
 * writer methods and their own byte-array and stream Serialize and Deserialize overloads.
 */
using System.IO;

using Rapid;
using Rapid.IO;

namespace Rapid.Collections
{
	public interface ITimeStateBuffer : IBinarySerializable
	{	
		BufferSizeLimit Limit { get; }
		int Size { get; }
		int StateCount { get; }

		bool IsEmpty { get; }
		
		void SetSize(int size);
		void Clear();
		void Reset();
		void Seek(int position);
		
		double GetTimeStamp(int index);
		double LatestStamp();
		double OldestStamp();

		int Sample(double time);
		void Sample(double time, out int past, out int future);
		int SamplePast(double time);
		int SampleFuture(double time);
		
		void Write(int to, int from);
		void Shift(int elements);
		
		int Serialize(byte[] data);
		int Serialize(Stream stream);
		void Deserialize(byte[] data);
		void Deserialize(Stream stream);
	}
}
