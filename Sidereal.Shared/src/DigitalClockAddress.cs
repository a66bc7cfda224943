/*
 * Page that geocodes a typed address and lists that place's local, zone, Greenwich and Julian
 * times once per search, while a label of its local sidereal time is refreshed every second. A
 * search stores the first match's longitude in Long, rebuilds the rows from SiderealHelper's data
 * and starts the timer if none is marked running. The stopRunningTimer flag is shared by the
 * search handler, the tick and OnDisappearing, and it is what ends the timer.
 */
using System;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sidereal.Shared
{
    /// <summary>
    /// Local sidereal time at a searched address, ticking once a second like DigitalClockLocal,
    /// with the place's other times below it.
    /// </summary>
    public class DigitalClockAddress : BasePage
    {
        /// <summary>
        /// Degrees of the last place found, east positive. It is read on every tick.
        /// </summary>
        private double Long { get; set; }

        /// <summary>
        /// Starts true, so the first successful search starts the timer. It is set true again when
        /// the page disappears.
        /// </summary>
        private bool stopRunningTimer { get; set; } = true;

        private SearchBar searchBar = new SearchBar { Placeholder = "Address" };

        private Label lblSiderealClock = new Label { HorizontalOptions = LayoutOptions.Center, FontSize = 40 };

        private StackLayout rows = new StackLayout();

        public DigitalClockAddress()
        {
            Title = "Address";
            searchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;
            Content = new StackLayout { Children = { searchBar, lblSiderealClock, rows } };
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent("Digital Clock Address Page clicked");
        }

        protected override void OnDisappearing()
        {
            // The timer is not cancelled here. Its next tick sees the flag and returns false.
            // After the page comes back, only a new search starts ticking again.
            stopRunningTimer = true;
        }

        private bool OnTimerTick()
        {
            if (stopRunningTimer)
            {
                // Returning false tells Device.StartTimer to make no further calls.
                return false;
            }

            // The sidereal time is computed anew each second from the stored longitude. For
            // example, a longitude of 15 adds one hour to the Greenwich value.
            lblSiderealClock.Text = TimeConverter.GetLocalSiderealTime(Long).ToString(@"hh\:mm\:ss") + " LST";
            return true;
        }

        async void SearchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            // Only the first match is used. A null result or an empty list both lead to the alert,
            // and the old rows and clock stay as they were.
            var location = (await Geocoding.GetLocationsAsync(searchBar.Text))?.FirstOrDefault();
            if (location == null)
            {
                await DisplayAlert("Not Found", "No place was found for that address.", "OK");
                return;
            }

            // This is set before the await below, so a timer that is already running switches to
            // the new place on its next tick.
            Long = location.Longitude;
            var data = await new SiderealHelper(location.Latitude, location.Longitude).GetSiderealData();
            // Clearing first makes a new search replace the rows instead of adding to them.
            rows.Children.Clear();
            rows.Children.Add(new Label { Text = "Local Time: " + data.LocalTime });
            rows.Children.Add(new Label { Text = "Timezone: " + data.TimeZoneName });
            rows.Children.Add(new Label { Text = "Greenwich Mean Time: " + data.GreenwichMeanTime });
            rows.Children.Add(new Label { Text = "Greenwich Sidereal Time: " + data.GreenwichSiderealTime });
            rows.Children.Add(new Label { Text = "Julian Date: " + data.JulianDate });
            rows.Children.Add(new Label { Text = "Modified Julian Date: " + data.ModifiedJulianDate });

            // One timer serves every search; a new search only changes the longitude it reads.
            if (stopRunningTimer)
            {
                stopRunningTimer = false;
                Device.StartTimer(TimeSpan.FromSeconds(1), OnTimerTick);
            }
            // One immediate tick fills the label without waiting a second for the timer's first
            // call.
            OnTimerTick();
        }
    }
}
