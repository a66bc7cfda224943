/*
 * Tests the 13:30 LST reminder page behind the Pro gate. Without Pro a menu pick offers the
 * purchase, and with Pro the switch schedules or deletes notifications on the host. The last test
 * picks a longitude that puts a reminder about a minute ahead and waits for it in real time.
 */
using System;
using Sidereal.Shared;
using Xamarin.Forms;
using Xunit;

namespace Sidereal.Tests
{
    // The 13:30 LST reminders, behind the Pro gate.
    public class ReminderTests : AppTest
    {
        void OpenAsPro()
        {
            Store.Owned.Add("1927");
            StartAgain();
            host.Do("menu", "Feeling psychic?");
        }

        [Fact]
        public void WithoutProTheGateOffersThePurchase()
        {
            StartAgain();
            host.AnswerAlert = alert => alert.Title == "Pro?";
            host.Do("menu", "Feeling psychic?");
            Assert.IsType<Pro>(Detail);

            host.AnswerAlert = alert => false;
            host.Do("menu", "Feeling psychic?");
            Assert.IsType<ConvertSidereal>(Detail);
        }

        [Fact]
        public void SwitchOnSchedulesAMonthAndOffDeletesThem()
        {
            SetLocation("34.05,-118.24");
            OpenAsPro();
            Assert.Equal("118.24", host.Find<Entry>().Text);
            Assert.Equal("West", host.Find<Picker>().SelectedItem);

            host.Do("switch", "on");
            RunUntil(() => Settings.setting1330);
            // One notification for each of the 30 or 31 listed times, one sidereal day apart.
            Assert.InRange(host.Notifications.Count, 30, 31);

            host.Do("switch", "off");
            RunUntil(() => !Settings.setting1330);
            Assert.Equal(0, host.Notifications.Count);
        }

        [Fact]
        public void BadLongitudeTurnsTheSwitchBackOff()
        {
            OpenAsPro();
            host.Do("type", "Longitude=abc");
            host.Do("switch", "on");

            Assert.Contains(host.Alerts, alert => alert.Message == "Longitude needs to be a number");
            // The refused longitude flips the switch back off and schedules nothing.
            Assert.False(host.Find<Switch>().IsToggled);
            Assert.Equal(0, host.Notifications.Count);
        }

        [Fact]
        public void ReminderComesTheSetLeadBefore1330AndIsShown()
        {
            // A longitude whose 13:30:30 LST falls 15 minutes after the next whole minute.
            var remindAt = DateTime.Now.AddSeconds(10);
            // Rounds to the next whole minute at least ten seconds away: at 10:20:55, ten seconds
            // more gives 10:21:05, which is cut to 10:21, and adding a minute gives 10:22.
            remindAt = remindAt.Date.AddHours(remindAt.Hour).AddMinutes(remindAt.Minute + 1);
            var hours = 13.5083 - TimeConverter.ToSiderealTime(remindAt.AddMinutes(15).ToUniversalTime()).TotalHours;
            // Hours times 15 gives degrees, and the modulo steps fold that into -180 to 180. For
            // -3 h: -45 % 360 = -45, plus 540 is 495, % 360 is 135, and minus 180 gives -45.
            var longitude = ((hours * 15 % 360) + 540) % 360 - 180;
            Settings.settingTimeBefore1330 = 1;
            OpenAsPro();
            host.Do("type", "Longitude=" + Math.Abs(longitude));
            host.Do("pick", longitude > 0 ? "East" : "West");
            host.Do("switch", "on");
            var received = DateTime.MinValue;
            host.Notifications.NotificationReceived += (sender, e) => received = DateTime.Now;

            RunUntil(() => received != DateTime.MinValue, 90);

            Assert.True(received > remindAt.AddSeconds(-1) && received < remindAt.AddSeconds(5), $"{received:O} for {remindAt:O}");
            Assert.Contains("Notification: Sidereal Time: 15 minutes until it's 13:30 Sidereal Time!", output.ToString());
        }
    }
}
