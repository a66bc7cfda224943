/*
 * Drives the Search Address page through the host with a menu pick and a typed search, then waits
 * for the lookup to fill the page. A known place must show its zone, a sidereal clock within three
 * seconds of one computed from its longitude, and a display that ticks. An unknown place only
 * raises an alert.
 */
using System;
using System.Linq;
using Sidereal.Shared;
using Xamarin.Forms;
using Xunit;

namespace Sidereal.Tests
{
    // Search Address.
    public class AddressTests : AppTest
    {
        [Fact]
        public void FoundPlaceShowsItsTickingClockAndTimes()
        {
            // The lookup needs this variable, so without it the test fails here instead of timing
            // out later.
            Assert.NotNull(Environment.GetEnvironmentVariable("SIDEREAL_TIMEZONE_API_URL"));
            StartAgain();
            host.Do("menu", "Search Address");
            host.Do("search", "Tokyo");
            RunUntil(() => Shows("Timezone: "));

            Assert.IsType<DigitalClockAddress>(Detail);
            Assert.True(Shows("Timezone: Japan Standard Time"));
            var expected = TimeConverter.GetLocalSiderealTime(139.6503);
            var clock = host.Find<Label>(label => label.Text != null && label.Text.EndsWith(" LST"));
            // The clock text without its LST suffix parses as a TimeSpan, and it may be off from
            // the computed value by up to three seconds of run time.
            Assert.InRange((TimeSpan.Parse(clock.Text.Replace(" LST", "")) - expected).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(3));
            var first = clock.Text;
            RunUntil(() => clock.Text != first, 3);
            Assert.Equal(6, host.Top.Descendants().OfType<Label>().Count(label => label.Text.Contains(": ")));
        }

        [Fact]
        public void UnknownPlaceGivesAnAlert()
        {
            StartAgain();
            host.Do("menu", "Search Address");
            host.Do("search", "Atlantis");

            Assert.Contains("Not Found", AlertTitles);
        }
    }
}
