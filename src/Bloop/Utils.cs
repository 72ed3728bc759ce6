/*
 * Small helpers that turn the clock and integers into strings: Unix seconds, comma-grouped numbers
 * and an hh:mm:ss time.
 */
using System;
using System.Globalization;

namespace Bloop
{
    public static class Utils
    {
        public static int Timestamp()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        public static string FormatNumber(int p_number)
        {
            return p_number.ToString("#,0", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Negative input shows 00:00:00; 3725 gives 01:02:05.
        /// </summary>
        public static string FormatTime(int p_seconds)
        {
            int l_seconds = Math.Max(p_seconds, 0);
            return string.Format("{0:00}:{1:00}:{2:00}", l_seconds / 3600, l_seconds / 60 % 60, l_seconds % 60);
        }
    }
}
