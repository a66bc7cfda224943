using System;

namespace Sidereal.Shared
{
    /// <summary>
    /// Sidereal time and Julian dates by the standard formulas (Meeus, Astronomical Algorithms,
    /// ch. 7 and 12). East longitude is positive.
    /// </summary>
    public static class TimeConverter
    {
        private static readonly DateTime J2000 = new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// With no time given it is now, and with no zone given the time is read in the device's
        /// zone. A UTC time is taken as it is.
        /// </summary>
        public static TimeSpan GetLocalSiderealTime(double longitude, DateTime? localTime = null, TimeZoneInfo timeZone = null)
        {
            var time = localTime ?? DateTime.Now;
            var zone = timeZone ?? TimeZoneInfo.Local;
            var utc = time.Kind == DateTimeKind.Utc
                ? time
                : DateTime.SpecifyKind(time - zone.GetUtcOffset(DateTime.SpecifyKind(time, DateTimeKind.Unspecified)), DateTimeKind.Utc);

            return FromHours(ToSiderealTime(utc).TotalHours + longitude / 15);
        }

        /// <summary>
        /// Greenwich mean sidereal time (Meeus 12.4).
        /// </summary>
        public static TimeSpan ToSiderealTime(DateTime utc)
        {
            var days = ToJulianDate(utc) - 2451545.0;
            var t = days / 36525;
            var degrees = 280.46061837 + 360.98564736629 * days + 0.000387933 * t * t - t * t * t / 38710000;
            return FromHours(degrees / 15);
        }

        public static double ToJulianDate(DateTime utc)
        {
            return 2451545.0 + (utc - J2000).TotalDays;
        }

        public static double ToModifiedJulianDate(DateTime utc)
        {
            return ToJulianDate(utc) - 2400000.5;
        }

        // Wraps into [0, 24h); ticks are truncated so the result never rounds up to 24h.
        private static TimeSpan FromHours(double hours)
        {
            hours = (hours % 24 + 24) % 24;
            return TimeSpan.FromTicks((long)(hours * TimeSpan.TicksPerHour));
        }
    }
}
