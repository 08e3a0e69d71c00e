// Replacement for the maker's library MelriNo.Recording.Device: one record a device delivers.
using System;

using MelriNo.Io;

namespace MelriNo.Recording.Device
{
    /// <summary>The values of all channels at one time of a recording.</summary>
    public class RecordClass
    {
        public RecordClass(uint number, TimeSpan time, double[] values)
        {
            this.Number = number;
            this.Time = time;
            this.Values = values;
        }

        /// <summary>The device's record counter.</summary>
        public uint Number { get; }

        /// <summary>Time since the start of the recording.</summary>
        public TimeSpan Time { get; }

        public double[] Values { get; }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteUInt32(this.Number);
            writer.WriteInt64(this.Time.Ticks);
            foreach (double value in this.Values)
            {
                writer.WriteDouble(value);
            }
        }

        public static RecordClass Read(BufferReaderClass reader, int channelCount)
        {
            uint number = reader.ReadUInt32();
            TimeSpan time = new TimeSpan(reader.ReadInt64());
            double[] values = new double[channelCount];
            for (int i = 0; i < channelCount; i++)
            {
                values[i] = reader.ReadDouble();
            }
            return new RecordClass(number, time, values);
        }
    }
}
