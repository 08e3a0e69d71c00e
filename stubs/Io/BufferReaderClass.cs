// Replacement for the maker's library MelriNo.Io: reads little-endian values straight from a stream.
using System;
using System.IO;
using System.Text;

namespace MelriNo.Io
{
    /// <summary>Reads values at the stream's position, unbuffered; "Swapped" reads are big-endian.</summary>
    public class BufferReaderClass
    {
        private readonly Stream stream;

        public BufferReaderClass(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>Bytes left between the position and the end of the stream.</summary>
        public long Remaining
        {
            get { return this.stream.Length - this.stream.Position; }
        }

        public byte[] ReadData(int count)
        {
            byte[] data = new byte[count];
            int done = 0;
            while (done < count)
            {
                int n = this.stream.Read(data, done, count - done);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                done += n;
            }
            return data;
        }

        private byte[] ReadOrdered(int count, bool swapped)
        {
            byte[] data = this.ReadData(count);
            if (BitConverter.IsLittleEndian == swapped)
            {
                Array.Reverse(data);
            }
            return data;
        }

        public byte ReadByte() { return this.ReadData(1)[0]; }
        public sbyte ReadSByte() { return (sbyte)this.ReadByte(); }
        public bool ReadBoolean() { return this.ReadByte() != 0; }
        public short ReadInt16() { return BitConverter.ToInt16(this.ReadOrdered(2, false), 0); }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(this.ReadOrdered(2, false), 0); }
        public short ReadInt16Swapped() { return BitConverter.ToInt16(this.ReadOrdered(2, true), 0); }
        public ushort ReadUInt16Swapped() { return BitConverter.ToUInt16(this.ReadOrdered(2, true), 0); }
        public int ReadInt32() { return BitConverter.ToInt32(this.ReadOrdered(4, false), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(this.ReadOrdered(4, false), 0); }
        public int ReadInt32Swapped() { return BitConverter.ToInt32(this.ReadOrdered(4, true), 0); }
        public uint ReadUInt32Swapped() { return BitConverter.ToUInt32(this.ReadOrdered(4, true), 0); }
        public long ReadInt64() { return BitConverter.ToInt64(this.ReadOrdered(8, false), 0); }
        public float ReadSingle() { return BitConverter.ToSingle(this.ReadOrdered(4, false), 0); }
        public double ReadDouble() { return BitConverter.ToDouble(this.ReadOrdered(8, false), 0); }
        public DateTime ReadDateTime() { return DateTime.FromBinary(this.ReadInt64()); }

        /// <summary>Reads a string written by BufferWriterClass.WriteString: u16 byte count, then UTF-8.</summary>
        public string ReadString()
        {
            return Encoding.UTF8.GetString(this.ReadData(this.ReadUInt16()));
        }
    }
}
