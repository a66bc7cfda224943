/*
 * Covers pages reached from the menu whose effects show only as console lines, saved settings or
 * alerts: the browser and mail calls, the settings pickers, and the store calls on the Pro page.
 * Owning the product id before the start makes the app Pro.
 */
using Sidereal.Shared;
using Xamarin.Forms;
using Xunit;

namespace Sidereal.Tests
{
    // About, Contact Us, Settings and Pro.
    public class PageTests : AppTest
    {
        [Fact]
        public void AboutOpensTheArticle()
        {
            StartAgain();
            host.Do("menu", "What is Sidereal Time?");
            host.Do("click", "View Article");

            // Browser opens appear only as lines in the captured console output.
            Assert.Contains("Browser: open https://en.wikipedia.org/wiki/Sidereal_time", output.ToString());
        }

        [Fact]
        public void ContactUsSendsMailAndOpensReviewAndPrivacy()
        {
            StartAgain();
            host.Do("menu", "Contact Us / Review");
            host.Do("click", "Send Email");
            host.Do("click", "Leave Review");
            host.Do("click", "Privacy");

            var text = output.ToString();
            Assert.Contains("Email: to feedback@app.example, subject \"Sidereal message\"", text);
            Assert.Contains("Browser: open https://play.google.com/store/apps/details?id=", text);
            Assert.Contains("Browser: open https://www.app.example/Home/Privacy", text);
        }

        [Fact]
        public void SettingsSavesTheMapTypeAndHidesTheLeadWithoutPro()
        {
            StartAgain();
            host.Do("menu", "Settings");
            host.Do("pick", "Satellite");

            Assert.Equal("Satellite", Settings.settingMapType);
            // Without Pro, the reminder lead picker does not appear on screen at all.
            Assert.DoesNotContain(host.Screen(), line => line.Contains("notification time before"));
        }

        [Fact]
        public void SettingsSavesTheReminderLeadWithPro()
        {
            Store.Owned.Add("1927");
            StartAgain();
            host.Do("menu", "Settings");
            host.Do("pick", "30 min");

            // The lead is saved as a number, not as text: 30 min becomes 2, and the reminder test
            // shows that 1 gives 15 minutes.
            Assert.Equal(2, Settings.settingTimeBefore1330);
        }

        [Fact]
        public void PurchaseTakesNoPaymentHere()
        {
            StartAgain();
            host.Do("menu", "Get Pro Version");
            host.Do("click", "Purchase");

            // The test store takes no payment, so Purchase ends in the billing error and Pro stays
            // off.
            Assert.Contains(host.Alerts, alert => alert.Title == "Error" && alert.Message.StartsWith("Billing seems to be unavailable"));
            Assert.False(Settings.settingPurchased);
        }

        [Fact]
        public void RestoreFindsOnlyAnOwnedProduct()
        {
            StartAgain();
            host.Do("menu", "Get Pro Version");
            host.Do("click", "Restore");
            // With nothing owned, Restore reports Not Found and leaves Pro off.
            Assert.Contains("Not Found", AlertTitles);
            Assert.False(Settings.settingPurchased);

            Store.Owned.Add("1927");
            var before = host.App.MainPage;
            host.Do("click", "Restore");
            Assert.Contains("Welcome Back", AlertTitles);
            Assert.True(Settings.settingPurchased);
            // A successful restore also replaces the main page object.
            Assert.NotSame(before, host.App.MainPage);
        }
    }
}
