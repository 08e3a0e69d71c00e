// Replacement for the maker's library MelriNo (root): reading and writing bits and bit fields of integers.
using System;

namespace MelriNo
{
    /// <summary>Bit fields and single bits of integers; bit 0 is the least significant bit.</summary>
    public static class BitCoding
    {
        /// <summary>The bitCount bits starting at startBit.</summary>
        public static ulong Get(ulong value, int startBit, int bitCount)
        {
            BitCoding.Check(startBit, bitCount);
            return (value >> startBit) & BitCoding.Mask(bitCount);
        }

        /// <summary>The value with the bitCount bits starting at startBit replaced by field (excess field bits are dropped).</summary>
        public static ulong Set(ulong value, int startBit, int bitCount, ulong field)
        {
            BitCoding.Check(startBit, bitCount);
            ulong mask = BitCoding.Mask(bitCount) << startBit;
            return (value & ~mask) | ((field << startBit) & mask);
        }



        /// <summary>True if the bit is set.</summary>
        public static bool Get(int value, int bit)
        {
            return BitCoding.Get(unchecked((ulong)(uint)value), bit, 1) != 0;
        }

        /// <summary>True if the bit is set.</summary>
        public static bool Get(uint value, int bit)
        {
            return BitCoding.Get((ulong)value, bit, 1) != 0;
        }





        /// <summary>The value with the bit set or cleared.</summary>
        public static int Set(int value, int bit, bool state)
        {
            return unchecked((int)(uint)BitCoding.Set((ulong)(uint)value, BitCoding.Within(bit, 32), 1, state ? 1UL : 0UL));
        }

        /// <summary>The value with the bit set or cleared.</summary>
        public static uint Set(uint value, int bit, bool state)
        {
            return (uint)BitCoding.Set((ulong)value, BitCoding.Within(bit, 32), 1, state ? 1UL : 0UL);
        }



        private static ulong Mask(int bitCount)
        {
            return bitCount >= 64 ? ulong.MaxValue : (1UL << bitCount) - 1;
        }

        private static int Within(int bit, int width)
        {
            if ((bit < 0) || (bit >= width))
            {
                throw new ArgumentOutOfRangeException("bit", bit, "The bit must lie from 0 to " + (width - 1) + ".");
            }
            return bit;
        }

        private static void Check(int startBit, int bitCount)
        {
            if ((startBit < 0) || (bitCount < 1) || (startBit + bitCount > 64))
            {
                throw new ArgumentOutOfRangeException("startBit", startBit, "The bit field " + startBit + " to " + (startBit + bitCount - 1) + " does not lie within 64 bits.");
            }
        }
    }
}
