using System;
using System.Collections.Generic;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// The device's time codes 1 to 35 (1 ms up to 28 days, strictly increasing) used for sample intervals,
    /// durations, zoom ranges and log entry times.
    /// </summary>
    public static class TimeListClass
    {
        /// <summary>Lowest code.</summary>
        public const int FirstCode = 1;

        /// <summary>Highest code.</summary>
        public const int LastCode = 35;

        /// <summary>Text of each code, index = code - 1.</summary>
        private static readonly string[] texts =
        {
            "1 ms", "2 ms", "5 ms", "10 ms", "20 ms", "50 ms", "100 ms", "200 ms", "500 ms",
            "1 s", "2 s", "5 s", "10 s", "20 s", "30 s",
            "1 min", "2 min", "5 min", "10 min", "15 min", "20 min", "30 min",
            "1 h", "2 h", "3 h", "6 h", "12 h",
            "1 d", "2 d", "3 d", "5 d", "7 d", "14 d", "21 d", "28 d"
        };

        private static readonly Dictionary<string, long> unitTicks = new Dictionary<string, long>
        {
            { "ms", TimeSpan.TicksPerMillisecond }, { "s", TimeSpan.TicksPerSecond }, { "min", TimeSpan.TicksPerMinute },
            { "h", TimeSpan.TicksPerHour }, { "d", TimeSpan.TicksPerDay }
        };

        /// <summary>The text of a code, e.g. "500 ms", "2 min", "3 h".</summary>
        public static string GetText(int code)
        {
            if (code < FirstCode || code > LastCode)
            {
                throw new ArgumentOutOfRangeException("code", code, "No time code");
            }
            return texts[code - 1];
        }

        /// <summary>The time span of a code in ticks.</summary>
        public static long GetTicks(int code)
        {
            string[] parts = GetText(code).Split(' ');
            return long.Parse(parts[0]) * unitTicks[parts[1]];
        }

        /// <summary>
        /// The texts of the codes first to last; with a leading entry ("off") ahead of them. An empty range
        /// (first > last) gives only the leading entry.
        /// </summary>
        public static IList<string> GetTimeListItems(int firstCode, int lastCode, bool withLeadingEntry)
        {
            List<string> items = new List<string>();
            if (withLeadingEntry)
            {
                items.Add("off");
            }
            for (int code = firstCode; code <= lastCode; code++)
            {
                items.Add(GetText(code));
            }
            return items;
        }
    }
}
