/*
 * Lists the upcoming moments, over the next 31 days, when local sidereal time at a given longitude
 * reads 13:30. The longitude comes from the device location or from typed text plus a West/East
 * picker. SetTimes turns the two into a signed value, with west negative, and hands it to
 * CreateDates on a background task. The result is then bound to the list on the UI thread.
 * OnAppearing and the location button both fill the same two inputs, but only OnAppearing runs the
 * search afterwards.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Future1330times : BasePage
    {
        public Future1330times()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Location permission is only checked here, never requested, so without an earlier grant
        /// the page waits for the button or for manual entry.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            Analytics.TrackEvent("Future 1330 Times Page clicked");

            //Check for Location permission
            var permissionStatus = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (permissionStatus == PermissionStatus.Granted)
            {
                var location = await SiderealHelper.GetLocationAsync();
                if (txtLongitude != null)
                {
                    // The box holds only the magnitude and the sign goes to the picker, where
                    // index 0 is West and 1 is East; SetTimes relies on that order, and a
                    // longitude of exactly 0 counts as West.
                    txtLongitude.Text = Math.Abs(location.Longitude).ToString();
                }

                if (location.Longitude > 0)
                {
                    pickLongitude.SelectedIndex = 1;
                    pickLongitude.SelectedItem = "East";
                }
                else
                {
                    pickLongitude.SelectedIndex = 0;
                    pickLongitude.SelectedItem = "West";
                }

                await SetTimes();
            }
        }

        /// <summary>
        /// Asks the user only when the current status is not Granted, and returns whichever status
        /// results, so callers test a single value.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
            where T : Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;
        }

        /// <summary>
        /// For each of the 31 days from today, steps one minute at a time from midnight and
        /// compares sidereal hours and minutes, with seconds dropped, against 13:30. The first
        /// match ends that day's scan. With up to about 1,440 conversions per day, the work is
        /// heavy enough that SetTimes runs it off the UI thread.
        /// </summary>
        private List<string> CreateDates(double Longitude)
        {
            var listOfDates = new List<string>();
            var date = DateTime.Today;
            for (int i = 0; i < 31; i++)
            {
                // An exception while scanning a day is swallowed, so that day is skipped and the
                // remaining days still run.
                try
                {
                    var rollingDate = date.AddDays(i);
                    // Reaching 23:59 of that day ends the scan, so a day with no match adds
                    // nothing.
                    var lastTime = rollingDate.Date.AddDays(1).AddMinutes(-1);
                    var proceed = true;

                    while (rollingDate != lastTime && proceed == true)
                    {
                        var localSiderealTime = TimeConverter.GetLocalSiderealTime(Longitude, rollingDate);
                        var time = new TimeSpan(localSiderealTime.Hours, localSiderealTime.Minutes, 0);

                        if (time == new TimeSpan(13, 30, 0))
                        {
                            // A match today that has already passed is dropped, but it still ends
                            // that day's scan.
                            if (rollingDate > DateTime.Now) 
                            {
                                // The escaped slashes give a literal '/' whatever the culture's
                                // date separator, followed by a 12-hour time such as 02:14 AM.
                                listOfDates.Add(rollingDate.ToString("MM\\/dd\\/yyyy hh:mm tt"));
                            }
                            proceed = false;
                        }
                        else
                        {
                            rollingDate = rollingDate.AddMinutes(1);
                        }
                    }
                }
                catch { }
            }

            return listOfDates;
        }

        async void LocationButton_Clicked(object sender, EventArgs e)
        {
            var locationStatus = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            if (locationStatus != PermissionStatus.Granted)
            {
                if (await DisplayAlert("Need Location", "Your longitude is needed to calculate local sidereal time.", "Open Settings", "Close"))
                {
                    DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
                }
                return;
            }

            var location = await SiderealHelper.GetLocationAsync();
            if (txtLongitude != null)
            {
                txtLongitude.Text = Math.Abs(location.Longitude).ToString();
            }

            if (location.Longitude > 0)
            {
                pickLongitude.SelectedIndex = 1;
                pickLongitude.SelectedItem = "East";
            }
            else
            {
                pickLongitude.SelectedIndex = 0;
                pickLongitude.SelectedItem = "West";
            }
        }

        public async void GetFutureTimes_Clicked(object sender, EventArgs e)
        {
            await SetTimes();
        }

        /// <summary>
        /// Turns the busy indicator off on every exit path, including both validation failures.
        /// </summary>
        private async Task SetTimes()
        {
            indicator.IsEnabled = true;
            indicator.IsRunning = true;
            indicator.IsVisible = true;

            var longitude = 0.0;
            // TryParse follows the device's current culture, so the decimal separator typed must
            // match it.
            var canConvert = double.TryParse(txtLongitude.Text, out longitude);
            if (canConvert == false)
            {
                await DisplayAlert("Error", "Longitude needs to be a number", "OK");
                indicator.IsEnabled = false;
                indicator.IsRunning = false;
                indicator.IsVisible = false;
                return;
            }

            if (pickLongitude.SelectedIndex == -1)
            {
                await DisplayAlert("Error", "Select West or East", "OK");
                indicator.IsEnabled = false;
                indicator.IsRunning = false;
                indicator.IsVisible = false;
                return;
            }

            // West forces a negative value and East a positive one: 75 typed with West gives -75,
            // and -75 typed with East gives 75.
            if (pickLongitude.SelectedIndex == 0)
            {
                if (longitude > 0)
                {
                    longitude = longitude * -1;
                }
            }
            else
            {
                longitude = Math.Abs(longitude);
            }

            List<string> times = new List<string>();

            // The continuation runs on the captured UI context, so ItemsSource and the indicator
            // are touched on the UI thread; it also runs if the task faulted, which leaves the
            // empty list.
            await Task.Factory.StartNew(() =>
            {
                times = CreateDates(longitude);
            }).ContinueWith(task =>
            {
                ListOfTimes.ItemsSource = times;
                indicator.IsEnabled = false;
                indicator.IsRunning = false;
                indicator.IsVisible = false;
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
