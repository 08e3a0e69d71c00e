// Replacement for the maker's library MelriNo (root): parsing and fixed-point conversion extensions.
using System;
using System.Globalization;

namespace MelriNo
{
    /// <summary>Reads back the texts that FormatExtensions writes; invalid text throws FormatException.</summary>
    public static class ParseExtensions
    {
        /// <summary>Invariant whole number; false instead of an exception.</summary>
        public static bool TryParseInt32(this string text, out int value)
        {
            return int.TryParse((text ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Invariant whole number, e.g. "-1".</summary>
        public static int ParseInt32(this string text)
        {
            return int.Parse(ParseExtensions.Clean(text), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>Invariant whole number.</summary>
        public static long ParseInt64(this string text)
        {
            return long.Parse(ParseExtensions.Clean(text), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>Decimal, or hex with an optional 0x prefix.</summary>
        public static uint ParseUInt32(this string text, bool hex = false)
        {
            if (hex)
            {
                return uint.Parse(ParseExtensions.StripHexPrefix(ParseExtensions.Clean(text)), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
            }
            return uint.Parse(ParseExtensions.Clean(text), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>Decimal 0 to 255.</summary>
        public static byte ParseByte(this string text)
        {
            return byte.Parse(ParseExtensions.Clean(text), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        /// <summary>Floating point number in the current culture (as Format(double) writes it).</summary>
        public static double ParseDouble(this string text)
        {
            return double.Parse(ParseExtensions.Clean(text), NumberStyles.Float, CultureInfo.CurrentCulture);
        }

        /// <summary>Date and time as dd.MM.yyyy HH:mm:ss, or date only as dd.MM.yyyy.</summary>
        public static DateTime ParseDateTime(this string text)
        {
            return DateTime.ParseExact(ParseExtensions.Clean(text), new string[] { FormatExtensions.DateTimePattern, "dd.MM.yyyy HH:mm", FormatExtensions.DatePattern }, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
        }

        /// <summary>Fixed point to floating point: value / 10^decimals.</summary>
        public static double ToDouble(this int value, int decimals)
        {
            return ((long)value).ToDouble(decimals);
        }

        /// <summary>Fixed point to floating point: value / 10^decimals.</summary>
        public static double ToDouble(this long value, int decimals)
        {
            return (double)((decimal)value / ParseExtensions.Scale(decimals));
        }

        /// <summary>Floating point to fixed point: value * 10^decimals, truncated or rounded to nearest.</summary>
        public static int ToInt32(this double value, int decimals, bool truncate)
        {
            decimal scaled = (decimal)value * ParseExtensions.Scale(decimals);
            return (int)(truncate ? decimal.Truncate(scaled) : decimal.Round(scaled, MidpointRounding.AwayFromZero));
        }

        /// <summary>Hex digits without a leading 0x or 0X.</summary>
        internal static string StripHexPrefix(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? text.Substring(2) : text;
        }

        private static string Clean(string text)
        {
            if (text == null)
            {
                throw new FormatException("No number given.");
            }
            return text.Trim();
        }

        private static decimal Scale(int decimals)
        {
            decimal scale = 1m;
            for (int i = 0; i < decimals; i++)
            {
                scale *= 10m;
            }
            return scale;
        }
    }
}
