/*
 * Enters a fixed instant on the date and time pickers, then a longitude and a side, and checks the
 * LST shown and the longitude that the manual entry page later shows.
 */
using System;
using System.Text.RegularExpressions;
using Sidereal.Shared;
using Xamarin.Forms;
using Xunit;

namespace Sidereal.Tests
{
    // LST from a typed longitude, date and time.
    public class ConvertTests : AppTest
    {
        // Meeus' example 12.b instant (GMST 08:34:57) on this machine's clock.
        void EnterMeeusInstant()
        {
            // The reference instant is in UTC, but the pickers take local time, so it is first
            // converted into this machine's zone.
            var local = TimeZoneInfo.ConvertTimeFromUtc(new DateTime(1987, 4, 10, 19, 21, 0), TimeZoneInfo.Local);
            host.Find<DatePicker>().Date = local.Date;
            host.Find<TimePicker>().Time = local.TimeOfDay;
        }

        /// <summary>
        /// Worked numbers: 118/15 = 7 h 52 min, and GMST 08:34:57 less that gives 00:42:57, while
        /// adding it gives 16:26:57. The typed sign is ignored: -118 with East is saved as +118.
        /// </summary>
        [Theory]
        [InlineData("118", "West", "00:42:57 LST", -118)]
        [InlineData("-118", "East", "16:26:57 LST", 118)]
        public void PickerGivesTheSignAndTheLongitudeIsRemembered(string typed, string side, string shown, double saved)
        {
            StartAgain();
            EnterMeeusInstant();
            host.Do("type", "Longitude=" + typed);
            host.Do("pick", side);
            host.Do("click", "Get Sidereal Time");

            Assert.True(Shows(shown));
            Assert.Equal(saved, Settings.settingLastLongEntered);
            host.Do("menu", "LST Manual Entry");
            Assert.Equal(saved.ToString(), host.Find<Entry>().Text);
            Assert.Equal(saved > 0 ? "East" : "West", host.Find<Picker>().SelectedItem);
        }

        [Fact]
        public void NonNumberIsRefused()
        {
            StartAgain();
            host.Do("type", "Longitude=west");
            host.Do("click", "Get Sidereal Time");

            Assert.Contains(host.Alerts, alert => alert.Message == "Longitude needs to be a number");
            Assert.DoesNotContain(host.Screen(), line => Regex.IsMatch(line, @"\d LST$"));
            // A refused entry leaves the saved longitude at zero, its value in fresh preferences.
            Assert.Equal(0, Settings.settingLastLongEntered);
        }
    }
}
