using System;
using System.IO;
using System.Threading;

namespace MelriNo.Hmg4k.Connection
{
    /// <summary>Frame types of the HSI2 link (the low nibble of the frame type word).</summary>
    public enum FrameTypeEnum : byte
    {
        Read = 1,
        Write = 2,
        Answer = 3,
        Error = 4
    }

    /// <summary>
    /// One HSI2 frame: 11 12 | frame type u16 LE | content type u8 | sub-index u8 | content length u16 LE |
    /// content | CRC-16/CCITT u16 LE over bytes 2 to the end of the content | 12 11.
    /// </summary>
    public class Hsi2FrameClass
    {
        public Hsi2FrameClass(FrameTypeEnum frameType, byte contentType, byte subIndex, byte[] content)
        {
            this.FrameType = frameType;
            this.ContentType = contentType;
            this.SubIndex = subIndex;
            this.Content = content ?? new byte[0];
        }

        public FrameTypeEnum FrameType { get; }
        public byte ContentType { get; }
        public byte SubIndex { get; }
        public byte[] Content { get; }

        /// <summary>The frame as it goes over the line.</summary>
        public byte[] ToBytes()
        {
            int length = this.Content.Length;
            byte[] data = new byte[length + 12];
            data[0] = 0x11;
            data[1] = 0x12;
            data[2] = (byte)this.FrameType;
            data[3] = 0;
            data[4] = this.ContentType;
            data[5] = this.SubIndex;
            data[6] = (byte)length;
            data[7] = (byte)(length >> 8);
            Array.Copy(this.Content, 0, data, 8, length);
            ushort crc = ComputeCrc(data, 2, length + 6);
            data[length + 8] = (byte)crc;
            data[length + 9] = (byte)(crc >> 8);
            data[length + 10] = 0x12;
            data[length + 11] = 0x11;
            return data;
        }

        /// <summary>CRC-16/CCITT (polynomial 0x1021, start 0xFFFF).</summary>
        public static ushort ComputeCrc(byte[] data, int offset, int count)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }

        /// <summary>
        /// Reads the next frame from the stream: skips to the start marker, then checks the CRC and the end marker.
        /// raw receives the whole frame as read. A bad frame throws InvalidDataException.
        /// </summary>
        public static Hsi2FrameClass Read(Stream stream, out byte[] raw)
        {
            int previous = -1;
            while (true)
            {
                int current = ReadByte(stream);
                if (previous == 0x11 && current == 0x12)
                {
                    break;
                }
                previous = current;
            }
            byte[] header = new byte[8];
            header[0] = 0x11;
            header[1] = 0x12;
            ReadExactly(stream, header, 2, 6);
            int length = header[6] | (header[7] << 8);
            raw = new byte[length + 12];
            Array.Copy(header, raw, 8);
            ReadExactly(stream, raw, 8, length + 4);
            ushort crc = (ushort)(raw[length + 8] | (raw[length + 9] << 8));
            if (crc != ComputeCrc(raw, 2, length + 6))
            {
                throw new InvalidDataException("HSI2 frame with a wrong CRC");
            }
            if (raw[length + 10] != 0x12 || raw[length + 11] != 0x11)
            {
                throw new InvalidDataException("HSI2 frame without its end marker");
            }
            byte[] content = new byte[length];
            Array.Copy(raw, 8, content, 0, length);
            return new Hsi2FrameClass((FrameTypeEnum)(raw[2] & 0x0F), raw[4], raw[5], content);
        }

        private static int ReadByte(Stream stream)
        {
            byte[] one = new byte[1];
            ReadExactly(stream, one, 0, 1);
            return one[0];
        }

        private static void ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            int idle = 0;
            int timeout = stream.CanTimeout ? stream.ReadTimeout : -1;
            while (count > 0)
            {
                // A pseudo-terminal may report "ready" and then deliver nothing yet: wait a moment and read again,
                // up to the stream's read timeout.
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                {
                    if (timeout > 0 && ++idle > timeout)
                    {
                        throw new EndOfStreamException("HSI2 link closed");
                    }
                    Thread.Sleep(1);
                }
                offset += n;
                count -= n;
            }
        }
    }
}
