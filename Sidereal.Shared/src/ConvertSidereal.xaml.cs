/*
 * Computes local sidereal time from a longitude (with a West/East picker), a date and a time. The
 * button handler sets the longitude's sign, saves it to Settings for the next visit, calls
 * TimeConverter.GetLocalSiderealTime, and shows the result in a large label appended below the
 * inputs. The label's font scales with the page width. On platforms other than iOS, the page can
 * ask for a store rating when it appears.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlFilePath("ConvertSidereal.xaml")]
    public partial class ConvertSidereal : BasePage
    {
        Label lblSiderealClock;
        StackLayout stack;
        Entry txtLongitude;
        Picker pickLongitude;
        DatePicker datePicker;
        TimePicker timePicker;
        Button btnFindSiderealTime;
        double Lat { get; set; }
        double Long { get; set; }

        public ConvertSidereal()
        {
            Title = "Find LST";
            stack = new StackLayout();

            txtLongitude = new Entry
            {
                Keyboard = Keyboard.Numeric,
                Placeholder = "Longitude",
            };

            pickLongitude = new Picker();
            pickLongitude.Items.Add("West");
            pickLongitude.Items.Add("East");
            pickLongitude.SelectedIndex = 0;

            // Restores the last saved longitude, where zero counts as none and leaves the field
            // empty. A positive value selects East, so 30 shows "30" with East, while -74 shows
            // "-74" with the default West.
            if(Settings.settingLastLongEntered != 0)
			{
                txtLongitude.Text = Settings.settingLastLongEntered.ToString();
                if (Settings.settingLastLongEntered > 0)
				{
                    pickLongitude.SelectedIndex = 1;
                    pickLongitude.SelectedItem = "East";
				}
			}

            btnFindSiderealTime = new Button
            {
                TextColor = Color.Black,
                BackgroundColor = Color.FromHex("df6f26"),
                CornerRadius = 5,
                BorderColor = Color.Black,
                BorderWidth = 5,
                Text = "Get Sidereal Time"
            };

            btnFindSiderealTime.Clicked += BtnFindSiderealTime_Clicked;

            lblSiderealClock = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            SizeChanged += OnPageSizeChanged;

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star widths 75 and 25 give the entry three quarters of the row and the picker
            // one quarter.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(75, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) });

            grid.Children.Add(txtLongitude, 0, 0);
            grid.Children.Add(pickLongitude, 1, 0);

            datePicker = new DatePicker
            {
                Date = System.DateTime.Now
            };
            timePicker = new TimePicker();
            timePicker.Time = System.DateTime.Now.TimeOfDay;
            var lblStack = new StackLayout
            {
                Margin = new Thickness(20, 20, 20, 0),
                Children = { grid, datePicker, timePicker, btnFindSiderealTime },
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            stack.Children.Add(lblStack);

            Content = stack;
        }

        public void OnPageSizeChanged(object sender, EventArgs args)
        {
            if (this.Width > 0)
            {
                // The font size is one sixth of the page width, so a 360-wide page gives size 60.
                // A zero width before layout is skipped.
                lblSiderealClock.FontSize = Xamarin.Forms.Font.SystemFontOfSize(this.Width / 6).FontSize;
            }
        }

        protected override async void OnAppearing()
        {
            Analytics.TrackEvent($"Convert Sidereal Page clicked");
            if (!Device.RuntimePlatform.Equals("iOS"))
            {
                // An open count of 0, 5, 10 and so on shows the prompt. Accepting sets the flag
                // and stops future prompts, while declining keeps it false, so the prompt returns
                // at the next multiple of five.
                if (Settings.settingAppOpenCount % 5 == 0)
                {
                    if (!Settings.settingAlreadyRated)
                    {
                        
                        if (await this.DisplayAlert("Enjoying the app?", "Please rate the app", "Rate", "Maybe Later"))
                        {
                            Settings.settingAlreadyRated = true;
                            await SendToReviewPage();
                        }
                        else
                        {
                            Settings.settingAlreadyRated = false;
                        }
                    }
                }
            }
		}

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

        public async Task SendToReviewPage()
        {
            var uri = string.Empty;
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                //Link is normally comes in this format https://itunes.apple.com/app/id{appId}
                var appId = "YOUR_APP_STORE_ID";
                // These store-app URI schemes open the store app directly. Any exception from
                // opening them is ignored.
                uri = $"itms-apps://itunes.apple.com/app/id{appId}?action=write-review";
            }
            else
            {
                var appId = "YOUR_ANDROID_PACKAGE_NAME";
                uri = $"market://details?id={appId}";
            }
            if (string.IsNullOrWhiteSpace(uri))
                return;

            try
            {
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
            }
        }

        async void BtnFindSiderealTime_Clicked(System.Object sender, System.EventArgs e)
        {
            if (lblSiderealClock != null)
            {
                // Removing the label first means an invalid entry leaves no stale result on
                // screen. The label is added back, as the last child, only after a successful
                // calculation.
                stack.Children.Remove(lblSiderealClock);
            }

            double longitude = 0;

            if (!double.TryParse(txtLongitude.Text, out longitude))
			{
                await DisplayAlert("Error", "Longitude needs to be a number", "OK");
                return;
			}

            // Index 0 is West, stored as negative, so 74 becomes -74 and -74 stays -74. East
            // forces a positive value, so -30 becomes 30.
            if(pickLongitude.SelectedIndex == 0)
			{
                if(longitude > 0)
				{
                    longitude = longitude * -1;
				}
			}
            else
			{
                longitude = System.Math.Abs(longitude);
			}

            // The longitude is saved only after it parses, and with its final sign, because the
            // constructor uses that sign to choose East or West.
            Settings.settingLastLongEntered = longitude;

            var dateTime = datePicker.Date;
            var timeSpan = timePicker.Time;
            // Keeps the picked day and replaces its time part, so the chosen day plus 21:30:00
            // gives that day at 21:30.
            dateTime = dateTime.Date + timeSpan;
            var siderealTimespan = TimeConverter.GetLocalSiderealTime(longitude, dateTime, null);

            // hh prints the hours component in two digits without days, so 5 h 7 min 9 s reads
            // "05:07:09 LST".
            var lblString = siderealTimespan.ToString(@"hh\:mm\:ss") + " LST";

            lblSiderealClock.Text = lblString;

            stack.Children.Add(lblSiderealClock);
        }
    }
}
