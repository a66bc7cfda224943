/*
 * Lets the user turn scheduled notifications for 13:30 local sidereal time on or off, using a
 * longitude that is typed in or filled from the device location. The text box always holds the
 * absolute value and the West/East picker holds the sign; the toggle handler recombines them, with
 * West negative, and passes the result to SiderealHelper on a background task. Turning the switch
 * off deletes notification ids 0 to 99. Settings.setting1330 records the switch state and is
 * restored each time the page appears, and users without Pro are sent to the Pro page or back to
 * MainPage.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;

namespace Sidereal.Shared
{
    public partial class NotificationPage2 : BasePage
    {
        public double Longitude { get; set; }

        public NotificationPage2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Longitude is prefilled only when location permission is already granted; this method
        /// never prompts. Setting the switch from Settings.setting1330 raises Toggled when the
        /// value changes, so the toggle handler below recreates or removes notifications as a side
        /// effect. The Pro check runs last, after this setup.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            lblCreatingNotifications.IsVisible = false;
            lblDeletingNotifications.IsVisible = false;

            //set longitude now its been updated
            var status = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
            if (status == PermissionStatus.Granted)
            {
                //get location
                var position = await SiderealHelper.GetLocationAsync();
                if (txtLongitude != null)
                {
                    txtLongitude.Text = System.Math.Abs(position.Longitude).ToString();
                }
                // A longitude of exactly 0 falls to West. Index 0 is West and index 1 is East,
                // which matches the sign rule in the toggle handler.
                if (position.Longitude > 0)
                {
                    pickLongitude.SelectedIndex = 1;
                    pickLongitude.SelectedItem = "East";
                } else
                {
                    pickLongitude.SelectedIndex = 0;
                    pickLongitude.SelectedItem = "West";
                }
            }

            if (Settings.setting1330)
            {
                SwitchNotifications.IsToggled = true;
            } else
            {
                SwitchNotifications.IsToggled = false;
            }
            Analytics.TrackEvent("Notification 2 Page clicked");

            // If the user declines, the app's root page is replaced with a new MainPage, leaving
            // this page.
            if (!Settings.settingPurchased)
            {
                var answer = await DisplayAlert("Pro?", "This feature requires the Pro purchase", "Buy now", "Not now");
                if (answer)
                {
                    await Navigation.PushAsync(new Sidereal.Shared.Pro());
                } else
                {
                    Application.Current.MainPage = new MainPage();
                }
            }
        }

        /// <summary>
        /// Asks for the permission only when its current status is not Granted, and returns the
        /// latest status, so a refused request returns the refused status.
        /// </summary>
        public async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission) where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }

            return status;
        }

        /// <summary>
        /// Each early exit sets the switch back to off. That raises Toggled again with false and
        /// runs the removal branch, so setting1330 ends up false.
        /// </summary>
        private async void Switcher1330_Toggled(object sender, ToggledEventArgs e)
        {
            indicator.IsEnabled = true;
            indicator.IsRunning = true;
            indicator.IsVisible = true;

            if (e.Value)
            {
                lblCreatingNotifications.IsVisible = true;
                lblDeletingNotifications.IsVisible = false;

                double longitude = 0;
                // Parsing uses the current culture. Text such as "73.9" parses, while an empty box
                // fails and aborts.
                if (!double.TryParse(txtLongitude.Text, out longitude))
                {
                    await DisplayAlert("Error", "Longitude needs to be a number", "OK");
                    lblCreatingNotifications.IsVisible = false;
                    indicator.IsEnabled = false;
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                    SwitchNotifications.IsToggled = false;
                    return;
                }

                if (pickLongitude.SelectedIndex == -1)
                {
                    await DisplayAlert("Error", "Select West or East", "OK");
                    lblCreatingNotifications.IsVisible = false;
                    indicator.IsEnabled = false;
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                    SwitchNotifications.IsToggled = false;
                    return;
                }

                //west is negative, east is positive
                if (pickLongitude.SelectedIndex == 0)
                {
                    // For West only positive input is negated, so "73.9" becomes -73.9 and "-73.9"
                    // stays -73.9.
                    if (longitude > 0)
                    {
                        longitude *= -1;
                    }
                } else
                {
                    // For East the sign is dropped, so "-10" becomes 10.
                    longitude = System.Math.Abs(longitude);
                }

                var notificationManager = DependencyService.Get<INotificationManager>();
                notificationManager.Initialize();
                // Without notification permission the switch is reset and nothing is scheduled.
                // Choosing Don't allow also replaces the root page with MainPage.
                if (!notificationManager.AllowsNotifications())
                {
                    SwitchNotifications.IsToggled = false;
                    var answer = await DisplayAlert("Allow notifications", "Please allow notificaitons for this app", "Open Settings", "Don't allow");
                    if (answer)
                    {
                        DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
                    } else
                    {
                        Application.Current.MainPage = new MainPage();
                    }
                    return;
                }

                lblDeletingNotifications.IsVisible = false;
                // Scheduling runs off the UI thread. The continuation is posted back to the UI
                // context captured here, so the label and indicator can be updated, and
                // setting1330 is recorded only after the background work finishes.
                await Task.Factory.StartNew(() =>
                {
                    CreateNotifications(longitude);
                }).ContinueWith(task =>
                {
                    Settings.setting1330 = true;
                    lblCreatingNotifications.IsVisible = false;
                    indicator.IsEnabled = false;
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            } else
            {
                lblDeletingNotifications.IsVisible = true;
                // Deletion follows the same pattern: it runs in the background, then the UI
                // continuation clears setting1330 and hides the busy state.
                await Task.Factory.StartNew(() =>
                {
                    RemoveNotifications();
                }).ContinueWith(task =>
                {
                    Settings.setting1330 = false;
                    lblDeletingNotifications.IsVisible = false;
                    indicator.IsEnabled = false;
                    indicator.IsRunning = false;
                    indicator.IsVisible = false;
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Clears ids 0 to 99 before SiderealHelper schedules the new set for this longitude.
        /// </summary>
        private void CreateNotifications(double longitude)
        {
            RemoveNotifications();
            SiderealHelper.CreateNotifications(longitude);
        }

        private void RemoveNotifications()
        {
            try
            {
                // Makes one DeleteNotification call per id from 0 to 99. An exception stops the
                // loop at that id, is passed to ExceptionHandler and is not rethrown, so the
                // caller's continuation still runs.
                for (int i = 0; i < 100; i++)
                {
                    DependencyService.Get<INotificationManager>().DeleteNotification(i);
                }
            } catch (Exception e)
            {
                ExceptionHandler.TrackException(e);
            }
        }

        /// <summary>
        /// Unlike OnAppearing, this prompts for permission. If permission is refused, the user is
        /// offered the app settings page and the fields are left as they were; otherwise the fields
        /// are filled with the same absolute value and East/West split.
        /// </summary>
        private async void LocationButton_Clicked(object sender, EventArgs e)
        {
            var status = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            if (status != PermissionStatus.Granted)
            {
                var answer = await DisplayAlert("Need Location", "Your longitude is needed to calculate local sidereal time.", "Open Settings", "Close");
                if (answer)
                {
                    DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
                }
            }
            else
            {
                //get location
                var position = await SiderealHelper.GetLocationAsync();
                if (txtLongitude != null)
                {
                    txtLongitude.Text = System.Math.Abs(position.Longitude).ToString();
                }
                if (position.Longitude > 0)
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
        }
    }
}
