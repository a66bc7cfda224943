/*
 * Checks what a start records in preferences and which page it puts in the detail, depending on
 * first or later launch, location, and ownership of Pro. Start gives a first launch with the
 * promotional page, while StartAgain marks that page as already shown. Sleep and the promotional
 * OK both replace the main page.
 */
using System;
using Sidereal.Shared;
using Xunit;

namespace Sidereal.Tests
{
    // The start and the promotional page.
    public class StartTests : AppTest
    {
        [Fact]
        public void FirstLaunchShowsThePromotionAndRecordsTheStart()
        {
            Start();

            Assert.IsType<PromotionalPage>(Detail);
            Assert.True(Settings.settingPromotionalPageAlreadyDisplayed);
            Assert.Equal(DateTime.Today, Settings.settingPromotionalStartDate);
            // Fresh preferences start the count at zero, so a single start makes it 1.
            Assert.Equal(1, Settings.settingAppOpenCount);
            Assert.False(Settings.settingPurchased);
        }

        [Fact]
        public void PromotionalStartIsRecordedOnce()
        {
            Settings.settingPromotionalStartDate = new DateTime(2026, 1, 2);
            StartAgain();
            // The start and the resume each add one to the open count, which makes 2, while the
            // preset promotional date is kept.
            host.App.SendResume();

            Assert.Equal(new DateTime(2026, 1, 2), Settings.settingPromotionalStartDate);
            Assert.Equal(2, Settings.settingAppOpenCount);
        }

        [Fact]
        public void LaterLaunchShowsTheClockWhenLocationIsGranted()
        {
            SetLocation("34.05,-118.24");
            StartAgain();

            Assert.IsType<DigitalClockLocal>(Detail);
        }

        [Fact]
        public void LaterLaunchShowsManualEntryWhenLocationIsRefused()
        {
            StartAgain();

            Assert.IsType<ConvertSidereal>(Detail);
        }

        [Fact]
        public void StartAsksTheStoreWhetherProIsOwned()
        {
            Store.Owned.Add("1927");
            StartAgain();

            Assert.True(Settings.settingPurchased);
        }

        [Fact]
        public void SleepRebuildsTheMainPageOnAndroid()
        {
            StartAgain();
            var before = host.App.MainPage;

            host.App.SendSleep();

            Assert.NotSame(before, host.App.MainPage);
            // The rebuilt page has no location to use, so it lands on manual entry.
            Assert.IsType<ConvertSidereal>(Detail);
        }

        [Fact]
        public void PromotionalOkAsksForLocationThenRebuildsTheMainPage()
        {
            SetLocation("34.05,-118.24");
            Start();
            var before = host.App.MainPage;

            host.Do("click", "OK");

            Assert.NotSame(before, host.App.MainPage);
            Assert.IsType<DigitalClockLocal>(Detail);
        }
    }
}
