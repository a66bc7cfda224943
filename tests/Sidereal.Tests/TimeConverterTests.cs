/*
 * Checks the time conversions against standard Julian epochs and a reference Greenwich sidereal
 * time. It then checks local sidereal time, which is that time plus the longitude divided by 15
 * hours, wrapped into one day.
 */
using System;
using Sidereal.Shared;
using Xunit;

namespace Sidereal.Tests
{
    public class TimeConverterTests
    {
        // Meeus, Astronomical Algorithms, example 12.b: GMST 8h34m57.0896s.
        static readonly DateTime Meeus12b = new DateTime(1987, 4, 10, 19, 21, 0, DateTimeKind.Utc);
        /// <summary>
        /// The arguments are days, hours, minutes, seconds and milliseconds, giving 8 h 34 min
        /// 57.090 s.
        /// </summary>
        static readonly TimeSpan Meeus12bGmst = new TimeSpan(0, 8, 34, 57, 90);

        [Fact]
        public void JulianDatesFollowTheStandardEpochs()
        {
            Assert.Equal(2451545.0, TimeConverter.ToJulianDate(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)), 9);
            Assert.Equal(0.0, TimeConverter.ToModifiedJulianDate(new DateTime(1858, 11, 17, 0, 0, 0, DateTimeKind.Utc)), 9);
            Assert.Equal(51544.5, TimeConverter.ToModifiedJulianDate(new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)), 9);
        }

        [Fact]
        public void GreenwichSiderealTimeMatchesMeeus()
        {
            AssertClose(Meeus12bGmst, TimeConverter.ToSiderealTime(Meeus12b));
        }

        /// <summary>
        /// Worked example: -150/15 = -10 h, and 08:34:57 less 10 h is -01:25:03, which becomes
        /// 22:34:57 after adding 24 h.
        /// </summary>
        [Theory]
        [InlineData(30, "10:34:57.090")]    // east adds 2 h
        [InlineData(-75, "03:34:57.090")]   // west takes 5 h
        [InlineData(-150, "22:34:57.090")]  // 8h35 less 10 h wraps to the day before
        public void LocalSiderealTimeAddsLongitudeAndWraps(double longitude, string expected)
        {
            AssertClose(TimeSpan.Parse(expected), TimeConverter.GetLocalSiderealTime(longitude, Meeus12b));
        }

        [Fact]
        public void LocalTimeIsReadInTheGivenZone()
        {
            var plusTwo = TimeZoneInfo.CreateCustomTimeZone("plus-two", TimeSpan.FromHours(2), "plus-two", "plus-two");
            // 21:21 local time at UTC+2 is the reference 19:21 UTC, and longitude 0 makes local
            // sidereal time equal to Greenwich sidereal time.
            var lst = TimeConverter.GetLocalSiderealTime(0, new DateTime(1987, 4, 10, 21, 21, 0), plusTwo);
            AssertClose(Meeus12bGmst, lst);
        }

        /// <summary>
        /// Allowing 20 ms either way covers the rounding of the reference's 57.0896 s to 57.090 s.
        /// </summary>
        static void AssertClose(TimeSpan expected, TimeSpan actual) =>
            Assert.InRange((actual - expected).Duration(), TimeSpan.Zero, TimeSpan.FromMilliseconds(20));
    }
}
