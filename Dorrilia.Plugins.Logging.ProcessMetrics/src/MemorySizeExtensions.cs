using System;

namespace Dorrilia.Plugins.Logging.ProcessMetrics
{
    /// <summary>
    /// Formats byte counts with binary (1024-based) units; for example 1536 with one decimal place
    /// gives "1.5 KB".
    /// </summary>
    public static class MemorySizeExtensions
    {
        static readonly string[] SizeSuffixes =
                   { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
        public static string ToHumanlyReadableMemory(this long value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            // long.MinValue cannot be negated without overflow, so long.MaxValue stands in for its
            // magnitude.
            if (value == long.MinValue) { return "-" + ToHumanlyReadableMemory(long.MaxValue, decimalPlaces); }
            if (value < 0) { return "-" + ToHumanlyReadableMemory(-value, decimalPlaces); }
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }

            // magnitude is 0 for bytes, 1 for KB, 2, for MB, 3 for GB, 4 for TB, etc
            var magnitude = (int)Math.Log(value, 1024);
            // 1L << (magnitude * 10) == 2 ^ (10 * magnitude) [i.e. the number of bytes in the unit corresponding to magnitude]
            var adjustedSize = (decimal)value / (1L << (magnitude * 10));

            // make adjustment when the value is large enough that it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                // Moves to the next unit so a value such as 1023.96 KB shows as "1.0 MB" instead
                // of "1,024.0 KB".
                magnitude += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[magnitude]);
        }
    }
}
