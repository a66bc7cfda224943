/*
 * Exercises the page that lists upcoming 13:30 LST times. The longitude comes either from typing
 * plus a side picker or from the device position, and the list fills later, so the tests wait on
 * ItemsSource. Bad input must give alerts and leave the list empty.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Sidereal.Tests
{
    // The next 13:30 LST times.
    public class FutureTimesTests : AppTest
    {
        [Fact]
        public void ListsOneTimeASiderealDayApart()
        {
            StartAgain();
            host.Do("menu", "Next 13:30 LST times");
            host.Do("type", "Longitude=118");
            host.Do("pick", "West");
            host.Do("click", "Get 13:30 LST Times");
            var list = host.Find<ListView>();
            RunUntil(() => list.ItemsSource != null);

            // Items are strings in month-first, 12-hour form, parsed with the invariant culture so
            // that the machine's culture cannot change how they are read.
            var times = list.ItemsSource.Cast<string>().Select(text => DateTime.ParseExact(text, "MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture)).ToList();
            Assert.InRange(times.Count, 30, 31);
            // The first time must fall between one minute ago and one day ahead.
            Assert.True(times[0] > DateTime.Now.AddMinutes(-1) && times[0] < DateTime.Now.AddDays(1));
            // A sidereal day is 23 h 56 min 4 s of clock time.
            Assert.All(times.Zip(times.Skip(1), (a, b) => b - a), gap => Assert.InRange(gap, new TimeSpan(23, 55, 0), new TimeSpan(23, 57, 0)));
        }

        [Fact]
        public void DevicePositionFillsTheLongitudeAndTheList()
        {
            SetLocation("51.48,-0.5");
            StartAgain();
            host.Do("menu", "Next 13:30 LST times");
            RunUntil(() => host.Find<ListView>().ItemsSource != null);

            // A longitude of -0.5 shows as 0.5 with West, because the side carries the sign.
            Assert.Equal("0.5", host.Find<Entry>().Text);
            Assert.Equal("West", host.Find<Picker>().SelectedItem);
        }

        [Fact]
        public void BadInputGivesAlerts()
        {
            StartAgain();
            host.Do("menu", "Next 13:30 LST times");
            host.Do("type", "Longitude=118");
            host.Do("click", "Get 13:30 LST Times");
            host.Do("type", "Longitude=abc");
            host.Do("pick", "East");
            host.Do("click", "Get 13:30 LST Times");

            // The first click has no side picked and the second has a non-number, so the alerts
            // come in this order.
            Assert.Equal(new[] { "Select West or East", "Longitude needs to be a number" }, host.Alerts.Select(alert => alert.Message));
            Assert.Null(host.Find<ListView>().ItemsSource);
        }
    }
}
