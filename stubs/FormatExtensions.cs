// Replacement for the maker's library MelriNo (root): formatting extensions.
using System;
using System.Globalization;

namespace MelriNo
{
    /// <summary>How a time span is written.</summary>
    public enum TimeSpanFormatEnum
    {
        /// <summary>Clock-like: HH:mm:ss with fractional seconds.</summary>
        Datum,

        /// <summary>Seconds with fractional part, e.g. "125.50 s".</summary>
        Seconds,

        /// <summary>Days and clock, e.g. "1d 02:03:04".</summary>
        Days
    }

    /// <summary>How a floating point number is written.</summary>
    public enum FloatFormatEnum
    {
        /// <summary>Fixed number of decimals.</summary>
        Standard,

        /// <summary>Mantissa and exponent, e.g. "1.50E+003".</summary>
        Scientific
    }

    /// <summary>Text forms of numbers, dates and time spans that the Parse extensions read back.</summary>
    public static class FormatExtensions
    {
        /// <summary>The date and time layout written by Format(DateTime) and read by ParseDateTime.</summary>
        public const string DateTimePattern = "dd.MM.yyyy HH:mm:ss";

        /// <summary>The date layout written by FormatDate.</summary>
        public const string DatePattern = "dd.MM.yyyy";

        /// <summary>Plain invariant decimal digits.</summary>
        public static string Format(this int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Plain invariant decimal digits.</summary>
        public static string Format(this long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Plain invariant decimal digits.</summary>
        public static string Format(this uint value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }






        /// <summary>Hex (upper case, no prefix, minimal width) or decimal.</summary>
        public static string Format(this uint value, bool hex)
        {
            return value.Format(0, hex);
        }

        /// <summary>Hex (upper case, no prefix) zero-padded to digits (0 = minimal), or decimal.</summary>
        public static string Format(this uint value, int digits, bool hex)
        {
            return hex ? value.ToString("X" + Math.Max(digits, 0), CultureInfo.InvariantCulture) : value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Hex (upper case, no prefix) zero-padded to digits, or decimal.</summary>
        public static string Format(this byte value, int digits, bool hex)
        {
            return ((uint)value).Format(digits, hex);
        }

        /// <summary>Up to 15 significant digits, current culture, no grouping.</summary>
        public static string Format(this double value)
        {
            return value.ToString("G15", CultureInfo.CurrentCulture);
        }

        /// <summary>Fixed number of decimals, current culture, no grouping.</summary>
        public static string Format(this double value, int decimals)
        {
            return value.ToString("F" + Math.Max(decimals, 0), CultureInfo.CurrentCulture);
        }

        /// <summary>Standard: fixed decimals; Scientific: mantissa with decimals and exponent.</summary>
        public static string Format(this double value, FloatFormatEnum format, int decimals)
        {
            if (format == FloatFormatEnum.Scientific)
            {
                return value.ToString("E" + Math.Max(decimals, 0), CultureInfo.CurrentCulture);
            }
            return value.Format(decimals);
        }

        /// <summary>Date and time as dd.MM.yyyy HH:mm:ss.</summary>
        public static string Format(this DateTime value)
        {
            return value.ToString(DateTimePattern, CultureInfo.InvariantCulture);
        }

        /// <summary>Date only as dd.MM.yyyy (no '/' or ':', so it may become a file name).</summary>
        public static string FormatDate(this DateTime value)
        {
            return value.ToString(DatePattern, CultureInfo.InvariantCulture);
        }

        /// <summary>Time span in the given format with decimals digits of the second.</summary>
        public static string FormatTimeSpan(this TimeSpan value, TimeSpanFormatEnum format, int decimals)
        {
            decimals = Math.Min(Math.Max(decimals, 0), 7);
            string sign = value < TimeSpan.Zero ? "-" : "";
            value = value.Duration();
            if (format == TimeSpanFormatEnum.Seconds)
            {
                return sign + value.TotalSeconds.ToString("F" + decimals, CultureInfo.InvariantCulture) + " s";
            }
            string fraction = decimals > 0 ? "." + (value.Ticks % TimeSpan.TicksPerSecond).ToString("0000000", CultureInfo.InvariantCulture).Substring(0, decimals) : "";
            string clock = value.ToString(@"\:mm\:ss", CultureInfo.InvariantCulture) + fraction;
            if (format == TimeSpanFormatEnum.Days)
            {
                return sign + value.Days.ToString(CultureInfo.InvariantCulture) + "d " + value.Hours.ToString("00", CultureInfo.InvariantCulture) + clock;
            }
            return sign + ((long)value.TotalHours).ToString("00", CultureInfo.InvariantCulture) + clock;
        }
    }
}
