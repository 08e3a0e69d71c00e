// Replacement for the maker's library MelriNo.Io: writes little-endian values straight to a stream.
using System;
using System.IO;
using System.Text;

namespace MelriNo.Io
{
    /// <summary>Writes values at the stream's position, unbuffered.</summary>
    public class BufferWriterClass
    {
        private readonly Stream stream;

        public BufferWriterClass(Stream stream)
        {
            this.stream = stream;
        }

        /// <summary>Writes count bytes of data from offset; nothing when the range is empty or negative.</summary>
        public void WriteData(byte[] data, int offset, int count)
        {
            if (offset < 0 || count <= 0)
            {
                return;
            }
            this.stream.Write(data, offset, count);
        }

        private void WriteBytes(byte[] data)
        {
            if (!BitConverter.IsLittleEndian)
            {
                Array.Reverse(data);
            }
            this.stream.Write(data, 0, data.Length);
        }

        public void WriteByte(byte value) { this.stream.WriteByte(value); }
        public void WriteSByte(sbyte value) { this.stream.WriteByte((byte)value); }
        public void WriteBoolean(bool value) { this.stream.WriteByte(value ? (byte)1 : (byte)0); }
        public void WriteInt16(short value) { this.WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteUInt16(ushort value) { this.WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteInt32(int value) { this.WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteUInt32(uint value) { this.WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteInt64(long value) { this.WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteDouble(double value) { this.WriteBytes(BitConverter.GetBytes(value)); }
        public void WriteDateTime(DateTime value) { this.WriteInt64(value.ToBinary()); }

        /// <summary>Writes a u16 byte count, then the UTF-8 bytes; null is written as "".</summary>
        public void WriteString(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value ?? "");
            this.WriteUInt16((ushort)data.Length);
            this.stream.Write(data, 0, data.Length);
        }
    }
}
