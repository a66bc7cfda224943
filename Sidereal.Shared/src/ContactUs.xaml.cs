/*
 * Contact page whose three click handlers draft an email, open a store listing for reviews, or
 * open the privacy page in the browser. An email failure shows an alert, while link failures are
 * ignored without a message.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlFilePath("ContactUs.xaml")]
    public partial class ContactUs : ContentPage
    {
        public ContactUs()
        {
            InitializeComponent();
            Title = "Contact Us";
        }

        protected override void OnAppearing()
        {
            Analytics.TrackEvent($"Contact Us Page clicked");
        }

        /// <summary>
        /// ComposeAsync only opens a prefilled draft with one recipient in the mail app, and the
        /// user still sends it. Both catch blocks show the same alert, so unsupported email and any
        /// other failure look the same to the user.
        /// </summary>
        async void SendEmail_Clicked(object sender, EventArgs e)
        {
            try
            {
                var message = new EmailMessage();
                message.Subject = "Sidereal message";
                message.Body = @"Tell me what's up?";
                message.To = new List<string>() { "feedback@app.example" };
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                await DisplayAlert("Error", "Can't send email right now.  Can your phone send email?", "Ok");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", "Can't send email right now.  Can your phone send email?", "Ok");
            }
        }

        async void LeaveReview_Clicked(object sender, EventArgs e)
        {
            var uri = string.Empty;
            // Every platform other than iOS gets the Android store link. These are web URLs,
            // unlike the store-app schemes built by SendToReviewPage in ConvertSidereal.
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                //Link is normally comes in this format https://itunes.apple.com/app/id{appId}
                var appId = "YOUR_APP_STORE_ID";
                uri = $"https://itunes.apple.com/app/id{appId}?action=write-review";
            }
            else
            {
                var appId = "YOUR_ANDROID_PACKAGE_NAME";
                uri = $"https://play.google.com/store/apps/details?id={appId}";
            }
            if (string.IsNullOrWhiteSpace(uri))
                return;

            try
            {
                // Exceptions are swallowed, so a failed launch leaves the user on this page with
                // no message.
                await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
            }
        }

        async void Privacy_Clicked(object sender, EventArgs e)
        {
            try
            {
                await Browser.OpenAsync("https://www.app.example/Home/Privacy", BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {

            }
        }
    }
}
