using System;
using System.IO;

namespace Rapid.Collections
{
    /// <summary>
    /// Fixed-size buffer of time stamps with the newest at index 0; subclasses hold the matching
    /// states and move them in Write.
    /// </summary>
    public abstract class TimeStateBuffer : ITimeStateBuffer, Rapid.IO.IBinarySerializable
    {
        public double[] TimeStamps;

        BufferSizeLimit _limit;
        protected int _stateCount;

        public BufferSizeLimit Limit { get { return _limit; } private set { _limit = value; } }
        public int Size { get { return TimeStamps.Length; } }
        public int StateCount { get { return _stateCount; } }
        public bool IsEmpty { get { return _stateCount <= 0; } }

        protected TimeStateBuffer(int size)
        {
            SetSize(size);
        }

        public virtual void SetSize(int size)
        {
            // Resizing drops every stored stamp and empties the buffer.
            if (size < 1) throw new Exception("Size cannot be less than 1");

            TimeStamps = new double[size];
            _stateCount = 0;
            // Limit holds the smallest integer width that fits the buffer size, e.g. 300 gives
            // Short.
            if (size <= byte.MaxValue)
                Limit = BufferSizeLimit.Byte;
            else if (size <= short.MaxValue)
                Limit = BufferSizeLimit.Short;
            else
                Limit = BufferSizeLimit.Int;
        }

        public virtual void Clear()
        {
            _stateCount = 0;
        }

        public void Reset()
        {
            _stateCount = 0;
        }

        /// <summary>
        /// Sets the count directly with no range check; values above Size lead to out-of-range
        /// reads later.
        /// </summary>
        public void Seek(int position)
        {
            _stateCount = position;
        }

        /// <summary>
        /// Gets the time stamp at the given index.
        /// </summary>
        /// <param name="index">If the index is out of range of <c>StateCount</c>, throws an IndexOutOfRange exception.</param>
        public double GetTimeStamp(int index)
        {
            if (index >= _stateCount || index < 0)
                throw new IndexOutOfRangeException();
            return TimeStamps[index];
        }

        /// <summary>
        /// Reads slot 0 even when the buffer is empty, which gives a stale or zero stamp.
        /// </summary>
        public double LatestStamp()
        {
            return TimeStamps[0];
        }

        /// <summary>
        /// Throws IndexOutOfRangeException when the buffer is empty.
        /// </summary>
        public double OldestStamp()
        {
            return TimeStamps[_stateCount - 1];
        }

        /// <summary>
        /// Find the index of the closest sample to the time indicated.
        /// </summary>
        public int Sample(double time)
        {
            // Stamps are assumed to go down with the index, so the search stops at the first stamp
            // older than time, e.g. stamps 5, 4, 3 with time 3.6 give index 2.
            int closest = 0;
            double closeness = double.MaxValue;
            for (int i = 0; i < _stateCount; i++)
            {
                double stamp = TimeStamps[i];
                double timeDiff = time - stamp;
                if (Mathr.Abs(timeDiff) < closeness)
                {
                    closest = i;
                    closeness = Mathr.Abs(timeDiff);
                }
                if (timeDiff > 0) // No sense in searching further!
                {
                    break;
                }
            }
            return closest;
        }

        /// <summary>
        /// Finds the closest lower and upper values sampled at the time given.
        /// It is possible that both past and future value and value index is the same.
        /// This would mean that the buffer contains no sample at the time given and should be extrapolated past or future.
        /// If the buffer contains no values both past and future index will be negative (equal to <c>-1</c>).
        /// </summary>
        /// <param name="time">Time.</param>
        /// <param name="past">Past.</param>
        /// <param name="future">Future.</param>
        public void Sample(double time, out int past, out int future)
        {
            // Both indices stay -1 when there are no samples and also when every stamp is at or
            // after time.
            future = -1;
            past = -1;
            for (int i = 0; i < _stateCount; i++)
            {
                double stamp = TimeStamps[i];
                double timeDiff = time - stamp;
                if (timeDiff > 0) // No sense in searching further!
                {
                    // future is the slot just newer than past; at index 0 the clamp makes future
                    // equal past, which means extrapolate.
                    future = Mathr.Clamp(i - 1, 0, _stateCount - 1);
                    past = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Searches backwards for the first value that is less than or equal (close) to the time given.
        /// Returns -1 if the buffer contains no values.
        /// </summary>
        public int SamplePast(double time)
        {
            // Walking from oldest to newest, the first stamp below time picks the slot after it,
            // clamped to the last valid index.
            for (int i = _stateCount - 1; i >= 0; --i)
            {
                double stamp = TimeStamps[i];
                double timeDiff = stamp - time;
                if (timeDiff < 0)
                    return Mathr.Min(i + 1, _stateCount - 1);
            }
            return -1;
        }

        /// <summary>
        /// Search from the beginning of the buffer for the first value that is greater than or equal (far) away from the time given.
        /// Returns -1 if the buffer contains no values.
        /// </summary>
        public int SampleFuture(double time)
        {
            // Returns the slot before the first stamp above time, clamped to 0; -1 also when no
            // stamp is above time.
            for (int i = 0; i < _stateCount; ++i)
            {
                double stamp = TimeStamps[i];
                double timeDiff = stamp - time;
                if (timeDiff > 0)
                    return Mathr.Max(i - 1, 0);
            }
            return -1;
        }

        /// <summary>
        /// Subclasses override this to move their states together with the stamp so both arrays
        /// stay aligned.
        /// </summary>
        public virtual void Write(int to, int from)
        {
            TimeStamps[to] = TimeStamps[from];
        }

        /// <summary>
        /// Shifts all elements by the given number of positions, creating room to push in new elements at the start of the buffer.
        /// The last elements of the buffer will be shifted out of the buffer (unless the buffer contains fewer values than the amount shifted).
        /// </summary>
        public void Shift(int elements)
        {
            // Copies from the top down so no source slot is overwritten before it is read; the
            // upper bound is limited to the last slot, so the oldest state falls out once the
            // buffer is full.
            for (int i = Mathr.Clamp(_stateCount, elements, TimeStamps.Length - 1); i >= elements; --i)
            {
                Write(i, i - elements);
            }
            // Slots 0 to elements-1 keep their old content until the caller writes new states
            // there.
            _stateCount = Mathr.Min(_stateCount + elements, TimeStamps.Length);
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder("ValueStateBuffer [");
            builder.Append(_stateCount);
            builder.Append("]");

            if (_stateCount < 1)
                return builder.ToString();

            builder.Append(" { ");
            for (int i = 0; i < _stateCount; i++)
            {
                builder.Append(TimeStamps[i]);
                builder.AppendLine();
            }
            builder.Append('}');
            return builder.ToString();
        }


        public abstract int Serialize(byte[] data);

        public abstract int Serialize(System.IO.Stream stream);

        public abstract void Deserialize(byte[] data);

        public abstract void Deserialize(System.IO.Stream stream);

        public abstract void WriteBytes(BinaryWriter writer);

        public abstract void ReadBytes(BinaryReader reader);
    }
}
