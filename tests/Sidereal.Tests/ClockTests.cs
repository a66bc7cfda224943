/*
 * Checks the local clock page and its map against a position that the host reads from an
 * environment variable, and the alerts that start-up raises around it. Each test sets the
 * location, saved settings and alert answers before StartAgain, because the start reads them.
 * host.AnswerAlert decides each later dialog, so replacing it mid-test changes the branch the next
 * menu pick takes.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Sidereal.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xunit;

namespace Sidereal.Tests
{
    // The local clock with its map, and More Info behind the pin.
    public class ClockTests : AppTest
    {
        /// <summary>
        /// Matches a two-digit hh:mm:ss time followed by LST, the form both the pin label and the
        /// clock use.
        /// </summary>
        static readonly Regex Lst = new Regex(@"^\d\d:\d\d:\d\d LST$");

        [Fact]
        public void ShowsTheDevicePositionWithATickingClock()
        {
            SetLocation("34.05,-118.24");
            Settings.settingMapType = "Hybrid";
            StartAgain();

            var map = host.Find<Map>();
            var pin = map.Pins.Single();
            Assert.Matches(Lst, pin.Label);
            Assert.Equal(new Position(34.05, -118.24), pin.Position);
            Assert.Equal(MapType.Hybrid, map.MapType);
            var clock = host.Find<Label>();
            // The label may not hold LST text at once, so the loop runs up to three seconds until
            // it does; the next wait then proves that it ticks.
            RunUntil(() => Lst.IsMatch(clock.Text), 3);
            var first = clock.Text;
            RunUntil(() => clock.Text != first, 3);

            host.Do("click", "Satellite");
            Assert.Equal(MapType.Satellite, map.MapType);
        }

        [Fact]
        public void RefusedLocationOffersSettingsOrManualEntry()
        {
            StartAgain();
            // Accepting the location dialog opens the app's settings, which shows here only as a
            // console line.
            host.AnswerAlert = alert => alert.Title == "Need Location";
            host.Do("menu", "Local Sidereal Time");
            Assert.Contains("Settings: the app's settings were opened", output.ToString());

            host.AnswerAlert = alert => false;
            host.Do("menu", "Local Sidereal Time");
            Assert.IsType<ConvertSidereal>(Detail);
        }

        [Fact]
        public void LocationLostBeforeItIsReadIsReported()
        {
            SetLocation("34.05,-118.24");
            // A saved count of 4 makes this start one that shows the rate prompt, as the next test
            // confirms.
            Settings.settingAppOpenCount = 4;
            // Location is turned off while the rate prompt is up, after permission was granted.
            host.AnswerAlert = alert => { SetLocation(null); return false; };
            StartAgain();
            host.Loop.Run(TimeSpan.FromSeconds(0.5));

            Assert.Contains("Error Getting Location", AlertTitles);
        }

        [Fact]
        public void EveryFifthOpenAsksForARating()
        {
            SetLocation("34.05,-118.24");
            Settings.settingAppOpenCount = 4;
            // Accepting the prompt marks the app as rated and opens the store page, which is seen
            // through the browser line in the output.
            host.AnswerAlert = alert => alert.Title == "Enjoying the app?";
            StartAgain();
            host.Loop.Run(TimeSpan.FromSeconds(0.5));

            Assert.Contains("Enjoying the app?", AlertTitles);
            Assert.True(Settings.settingAlreadyRated);
            Assert.Contains("Browser: open market://details?id=", output.ToString());
        }

        [Fact]
        public void OtherOpensDoNotAskForARating()
        {
            SetLocation("34.05,-118.24");
            Settings.settingAppOpenCount = 5;
            StartAgain();

            Assert.DoesNotContain("Enjoying the app?", AlertTitles);
        }

        [Fact]
        public void PinOpensMoreInfoFromTheTimeZoneLookup()
        {
            Assert.NotNull(Environment.GetEnvironmentVariable("SIDEREAL_TIMEZONE_API_URL"));
            SetLocation("34.05,-118.24");
            StartAgain();

            host.Do("pin");
            // The wait ends only once More Info is on top and holds fourteen labels, which is the
            // count of the filled page.
            RunUntil(() => host.Top is MoreInfo2 && host.Top.Descendants().OfType<Label>().Count() == 14);

            var values = host.Top.Descendants().OfType<Label>().Select(label => label.Text).ToList();
            // The expected zone name depends on whether daylight saving is in force right now,
            // read from the system's own zone data.
            Assert.True(TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles").IsDaylightSavingTime(DateTime.UtcNow)
                ? values.Contains("Pacific Daylight Time") : values.Contains("Pacific Standard Time"));
            // Each value follows its caption, so it sits one label after that caption in the list.
            var localTime = DateTime.ParseExact(values[values.IndexOf("Local Time:") + 1], "HH:mm:ss MM/dd/yyyy", null);
            var expected = TimeZoneInfo.ConvertTimeBySystemTimeZoneId(DateTime.UtcNow, "America/Los_Angeles");
            Assert.InRange((expected - localTime).Duration(), TimeSpan.Zero, TimeSpan.FromSeconds(30));
            Assert.Matches(@"^\d\d:\d\d:\d\d$", values[values.IndexOf("Local Sidereal Time:") + 1]);

            host.Do("click", "Close");
            Assert.IsType<DigitalClockLocal>(host.Top);
        }

        [Fact]
        public void FailedTimeZoneLookupIsReported()
        {
            SetLocation("34.05,-118.24");
            StartAgain();
            // The URL is changed after the start, so only the pin's lookup goes to the new
            // address.
            Settings.settingTimeZoneApiUrl = "http://localhost:9/";

            host.Do("pin");
            RunUntil(() => AlertTitles.Contains("Error Getting Time Zone"));
            Assert.IsType<MoreInfo2>(host.Top);
            // After the failure the page stays open and its busy indicator is stopped.
            Assert.False(host.Find<ActivityIndicator>().IsRunning);
        }
    }
}
