/*
 * Shows a promotional screen whose OK button asks for location-when-in-use permission. It then
 * replaces the root page with a new MainPage, whatever the answer.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Sidereal.Shared
{
    public partial class PromotionalPage : ContentPage
    {
        public PromotionalPage()
        {
            InitializeComponent();
        }

        async void OK_Clicked(object sender, EventArgs e)
        {
            var status = await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse());
            if (status != PermissionStatus.Granted)
            {
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                Application.Current.MainPage = new MainPage();
            }
        }

        /// <summary>
        /// Uses the same check-then-request logic as the helper in NotificationPage2. It prompts
        /// only when the status is not already Granted and returns the latest status.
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
    }
}
