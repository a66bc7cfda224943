/*
 * Turns a DateTime into whole seconds since the Unix epoch, treating local and unspecified times
 * as local.
 */
using System;

namespace Sidereal.Models
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since the Unix epoch.
        /// </summary>
        public static long ToTimestamp(this DateTime value)
        {
            // The cast truncates toward zero, so 59.9 seconds gives 59.
            return (long)(value.ToUniversalTime() - UnixEpoch).TotalSeconds;
        }
    }
}
