/*
 * Builds the About page in code: two explanatory text blocks, a bundled illustration, a source
 * credit and a button that opens the full article in the browser. All of them sit in one vertical
 * stack inside a scroll view, so the long text can be scrolled. Each visit to the page sends an
 * analytics event.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        public About()
        {
            // Runs first so the XAML-loaded state exists. The Content assignment at the end of
            // this constructor then becomes the page's content.
            InitializeComponent();
            Title = "About Sidereal Time";

            var stack = new StackLayout
            {
                Padding = new Thickness(5, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            string aboutText = "Sidereal time is a time-keeping system that astronomers use to locate celestial objects. Using sidereal time it is possible to easily point a telescope to the proper coordinates in the night sky. Briefly, sidereal time is a time scale that is based on Earth's rate of rotation measured relative to the fixed stars rather than the Sun.";

            var lblAbout = new Label
            {
                Text = aboutText,
            };

            var siderealTimeImage = new Image();
            // The image is loaded by file name from the app's bundled resources, so each platform
            // project must ship an image with exactly this name.
            siderealTimeImage.Source = ImageSource.FromFile("aboutSiderealTime.png");

            string moreInfoText = "From a given observation point, a star found at one location in the sky will be found at the same location on another night at the same sidereal time. This is similar to how the time kept by a sundial can be used to find the location of the Sun. Just as the Sun and Moon appear to rise in the east and set in the west due to the rotation of Earth, so do the stars. Both solar time and sidereal time make use of the regularity of Earth's rotation about its polar axis, solar time following the Sun while sidereal time roughly follows the stars. More exactly, sidereal time is the angle, measured from the observer's meridian, along the celestial equator, to the great circle that passes through the March equinox and both poles, and is usually expressed in hours, minutes, and seconds. Common time on a typical clock measures a slightly longer cycle, accounting not only for Earth's axial rotation but also for Earth's annual revolution around the Sun of slightly less than 1 degree per day (in fact to the nearest arcsecond, it takes 365.2422 days to revolve, therefore 360 degrees/365.2422 days = 0.9856° or 59′ 8″ per day, i.e., slightly less than 1 degree per day).";
            var lblMoreInfo = new Label
            {
                Text = moreInfoText
            };

            var infomationLabel = new Label
            {
                Text = "Infomation provided Wikipedia"
            };

            var btnViewArticle = new Button
            {
                Text = "View Article"
            };

            // Opens the article in the browser the system prefers, which can be an in-app browser
            // view instead of a separate browser app.
            btnViewArticle.Clicked += async (sender, e) =>
                await Browser.OpenAsync("https://en.wikipedia.org/wiki/Sidereal_time", BrowserLaunchMode.SystemPreferred);

            // Insertion order sets the on-screen order from top to bottom. Both text blocks come
            // before the image, followed by the credit and then the button.
            stack.Children.Add(lblAbout);
            stack.Children.Add(lblMoreInfo);
            stack.Children.Add(siderealTimeImage);
            stack.Children.Add(infomationLabel);
            stack.Children.Add(btnViewArticle);

            // Wrapping the whole stack keeps the long text reachable when it is taller than the
            // screen.
            var scrollView = new ScrollView();
            scrollView.Content = stack;

            Content = scrollView;
        }

        protected override void OnAppearing()
        {
            // Fires every time the page becomes visible, not only when it is created, so repeated
            // visits log repeated events.
            Analytics.TrackEvent($"About Page clicked");
        }
    }
}
