/*
 * Shows a detail table for one latitude and longitude: local time, local sidereal time, time zone
 * name, Greenwich mean and sidereal time, and Julian and Modified Julian dates. The constructor
 * lays out only an empty grid and a busy indicator. Each time the page appears, ProcessData asks a
 * time-zone web service for the location's offsets and then fills the grid. The page closes with
 * PopModalAsync, so it is meant to be pushed modally.
 */
using RestSharp;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Sidereal.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace Sidereal.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoreInfo2 : ContentPage
    {
        /// <summary>
        /// Two equal-width columns, with labels on the left and values on the right; the rows are
        /// filled in ProcessData.
        /// </summary>
        Grid grid;
        Label localTime;
        Label localSiderealTime;
        Label timeZoneName;
        Label greenwichMeanTime;
        Label greenwichSiderealTime;
        Label julianDate;
        Label modifiedJulianDate;
        ActivityIndicator indicator;

        /// <summary>
        /// Kept for the web request and the local sidereal time; Long is used with its sign as
        /// given.
        /// </summary>
        private Double Lat { get; set; }
        private Double Long { get; set; }

        public MoreInfo2(Double latitude, Double longitude)
        {
            InitializeComponent();

            Lat = latitude;
            Long = longitude;

            var stackLayout = new StackLayout
            {
                Margin = new Thickness(20,0,20,0),
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };

            indicator = new ActivityIndicator
            {
                Color = Color.Blue,
            };

            grid = new Grid();
            grid.RowDefinitions.Add(
                    new RowDefinition
                    {
                        Height = GridLength.Star
                    });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(50, GridUnitType.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(50, GridUnitType.Star)
            });


            // The indicator spins from construction until ProcessData stops it on either outcome.
            indicator.IsVisible = true;
            indicator.IsRunning = true;

            Button Close = new Button();
            Close.Text = "Close";
            Close.Clicked += Close_Clicked;

            Image MyImage = new Image();
            MyImage.Source = ImageSource.FromFile("Icon-Small-50x50@2x.png");

            // The order of the children sets the layout: indicator, image, table, then Close.
            stackLayout.Children.Add(indicator);
            stackLayout.Children.Add(MyImage);
            stackLayout.Children.Add(grid);
            stackLayout.Children.Add(Close);

            Content = stackLayout;
            Title = "More Info";
        }

        protected async override void OnAppearing()
        {
            Analytics.TrackEvent("More Info 2 Page clicked");
            // Runs on every appearance, so returning to the page fetches the data and rebuilds the
            // table again.
            await ProcessData();
        }

        private async Task ProcessData()
        {
            var client = new RestClient(Settings.settingTimeZoneApiUrl);
            var request = new RestRequest("maps/api/timezone/json");
            // Invariant culture keeps '.' as the decimal point, so latitude 51.5 and longitude
            // -0.12 go out as "51.5,-0.12" and never with a decimal comma that would clash with
            // the comma between the two values.
            request.AddParameter("location", Lat.ToString(CultureInfo.InvariantCulture) + "," + Long.ToString(CultureInfo.InvariantCulture));
            // Sent so that the service can return the offsets in force at this moment.
            request.AddParameter("timestamp", DateTime.UtcNow.ToTimestamp());
            request.AddParameter("key", "YOUR_GOOGLE_MAPS_API_KEY");
            var response = await client.ExecuteAsync<GoogleTimeZone>(request);
            // A failed request leaves no data: the user is told, and no rows are added.
            if (response.Data == null)
            {
                indicator.IsVisible = false;
                indicator.IsRunning = false;
                await DisplayAlert("Error Getting Time Zone", "Can not continue, try again.", "OK");
                return;
            }

            // Local time is UTC plus both offsets in seconds: a rawOffset of -18000 and a
            // dstOffset of 3600 give UTC minus 4 hours. Marking the kind as Local only labels the
            // value; nothing is converted.
            var DateTimeLocal = DateTime.SpecifyKind(DateTime.UtcNow.AddSeconds
                    (response.Data.rawOffset + response.Data.dstOffset), DateTimeKind.Local);

            Label localTimeLabel = new Label();
            localTimeLabel.Text = "Local Time:";
            localTimeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            localTime = new Label();
            localTime.Text = DateTimeLocal.ToString("HH:mm:ss MM\\/dd\\/yyyy");
            localTime.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label localSiderealTimeLabel = new Label();
            localSiderealTimeLabel.Text = "Local Sidereal Time:";
            localSiderealTimeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            localSiderealTime = new Label();
            // The escaped colons make sidereal values always print as hh:mm:ss.
            localSiderealTime.Text = TimeConverter.GetLocalSiderealTime(Long).ToString("hh\\:mm\\:ss");
            localSiderealTime.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label timeZoneNameLabel = new Label();
            timeZoneNameLabel.Text = "Timezone:";
            timeZoneNameLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            timeZoneName = new Label();
            timeZoneName.Text = response.Data.timeZoneName;
            timeZoneName.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label greenwichMeanTimeLabel = new Label();
            greenwichMeanTimeLabel.Text = "Greenwich Mean Time:";
            greenwichMeanTimeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            greenwichMeanTime = new Label();
            // Each value reads DateTime.UtcNow separately, so the rows can differ by the brief
            // time between calls.
            greenwichMeanTime.Text = DateTime.UtcNow.ToString("HH:mm:ss MM\\/dd\\/yyyy");
            greenwichMeanTime.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label greenwichSiderealTimeLabel = new Label();
            greenwichSiderealTimeLabel.Text = "Greenwich Sidereal Time:";
            greenwichSiderealTimeLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            greenwichSiderealTime = new Label();
            greenwichSiderealTime.Text = TimeConverter.ToSiderealTime(DateTime.UtcNow).ToString("hh\\:mm\\:ss");
            greenwichSiderealTime.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label julianDateLabel = new Label();
            julianDateLabel.Text = "Julian Date:";
            julianDateLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            julianDate = new Label();
            // The Julian dates use plain ToString, so their decimal separator follows the device
            // culture.
            julianDate.Text = TimeConverter.ToJulianDate(DateTime.UtcNow).ToString();
            julianDate.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            Label modifiedJulianDateLabel = new Label();
            modifiedJulianDateLabel.Text = "Modified Julian Date:";
            modifiedJulianDateLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            modifiedJulianDate = new Label();
            modifiedJulianDate.Text = TimeConverter.ToModifiedJulianDate(DateTime.UtcNow).ToString();
            modifiedJulianDate.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            // Clearing first stops a repeat appearance from stacking a second set of rows over the
            // first.
            grid.Children.Clear();
            // Add takes the column before the row, so row n holds the label in column 0 and its
            // value in column 1.
            grid.Children.Add(localTimeLabel, 0, 0);
            grid.Children.Add(localTime, 1, 0);
            grid.Children.Add(localSiderealTimeLabel, 0, 1);
            grid.Children.Add(localSiderealTime, 1, 1);
            grid.Children.Add(timeZoneNameLabel, 0, 2);
            grid.Children.Add(timeZoneName, 1, 2);
            grid.Children.Add(greenwichMeanTimeLabel, 0, 3);
            grid.Children.Add(greenwichMeanTime, 1, 3);
            grid.Children.Add(greenwichSiderealTimeLabel, 0, 4);
            grid.Children.Add(greenwichSiderealTime, 1, 4);
            grid.Children.Add(julianDateLabel, 0, 5);
            grid.Children.Add(julianDate, 1, 5);
            grid.Children.Add(modifiedJulianDateLabel, 0, 6);
            grid.Children.Add(modifiedJulianDate, 1, 6);

            // Reached only on success; the failure branch above stops the indicator itself.
            indicator.IsVisible = false;
            indicator.IsRunning = false;
        }

        private async void Close_Clicked(object sender, EventArgs e)
        {
            // Requires the page to be on the modal stack.
            await Navigation.PopModalAsync();
        }
    }
}
