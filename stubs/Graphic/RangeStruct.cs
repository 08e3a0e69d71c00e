// Replacement for the maker's library MelriNo.Graphic: a linear value range used to map values onto pixels.
using System;

namespace MelriNo.Graphic
{
    /// <summary>A range from Lower to Upper (Upper may lie below Lower for a reversed axis).</summary>
    public struct RangeStruct
    {
        public RangeStruct(double lower, double upper)
        {
            this.Lower = lower;
            this.Upper = upper;
        }

        /// <summary>Value mapped to 0.</summary>
        public double Lower { get; set; }

        /// <summary>Value mapped to 1.</summary>
        public double Upper { get; set; }

        /// <summary>The value clamped into the range.</summary>
        public double LimitValue(double value)
        {
            return Math.Min(Math.Max(value, Math.Min(this.Lower, this.Upper)), Math.Max(this.Lower, this.Upper));
        }

        /// <summary>Maps the value onto 0..1 (0 for an empty range).</summary>
        public double NormalizeValue(double value)
        {
            double span = this.Upper - this.Lower;
            return span == 0 ? 0 : (value - this.Lower) / span;
        }

        /// <summary>Maps a normalized 0..1 value onto the range.</summary>
        public double CustomizeValue(double normalized)
        {
            return this.Lower + (normalized * (this.Upper - this.Lower));
        }
    }
}
