/*
 * Sets up the application. It installs a navigation-bar colour style, shows the main page and does
 * housekeeping on launch and resume: a location permission status check, notification setup, a
 * one-time promotion start stamp, a refresh of the saved purchase flag from the store, and an open
 * counter. The purchase lookup has three results, so an offline or failed check leaves the saved
 * flag as it was. The convert page uses the open counter to decide when to ask for a rating.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlFilePath("App.xaml")]
    public partial class App : Xamarin.Forms.Application
    {
		private static readonly ManualResetEvent resetEvent = new ManualResetEvent(false);
		public App()
        {
            // The style is added without a key, which makes it implicit. It gives every
            // NavigationPage the same bar background as the button colour in ConvertSidereal.
            Xamarin.Forms.Application.Current.Resources = new Xamarin.Forms.ResourceDictionary();
            Xamarin.Forms.Style navPageStyle = new Xamarin.Forms.Style(typeof(Xamarin.Forms.NavigationPage));
            Xamarin.Forms.Setter setter = new Xamarin.Forms.Setter();
            setter.Property = Xamarin.Forms.NavigationPage.BarBackgroundColorProperty;
            setter.Value = Xamarin.Forms.Color.FromHex("df6f26");
            navPageStyle.Setters.Add(setter);
            Xamarin.Forms.Application.Current.Resources.Add(navPageStyle);

            InitializeComponent();

            MainPage = new MainPage();
        }

        protected override async void OnStart()
		{
            AppCenter.Start("ios=YOUR_IOS_APP_SECRET;android=YOUR_ANDROID_APP_SECRET", typeof(Analytics), typeof(Crashes));
            // Only reads the current permission status and discards it. No prompt is shown here,
            // unlike CheckAndRequestPermissionAsync.
            _ = await new Permissions.LocationWhenInUse().CheckStatusAsync();
            DependencyService.Get<INotificationManager>().Initialize();

			// DateTime.MaxValue marks the date as not yet recorded. The first launch without a
			// purchase stamps the current time, and later launches leave it unchanged.
			if(!Settings.settingPurchased && Settings.settingPromotionalStartDate == DateTime.MaxValue)
			{
				Settings.settingPromotionalStartDate = System.DateTime.Now;
			}

			// Null means the store could not be reached or the query threw. Only a definite true
			// or false overwrites the saved flag, so an offline launch keeps an earlier purchase.
			var itemPurchased = await WasItemPurchased("1927", ItemType.InAppPurchase);
			if(itemPurchased != null)
			{
				if(itemPurchased == true)
				{
					Settings.settingPurchased = true;
				}
				else
				{
					Settings.settingPurchased = false;
				}
			}

			// The counter goes up on every start and every resume, so returning from the
			// background also counts toward the rating prompt's multiple-of-five check.
			Settings.settingAppOpenCount = Settings.settingAppOpenCount + 1;

			base.OnStart();
		}

		protected override async void OnResume()
		{
			base.OnResume();
			_ = await new Permissions.LocationWhenInUse().CheckStatusAsync();
			DependencyService.Get<INotificationManager>().Initialize();

			if(Device.RuntimePlatform == "Android")
			{
				// On Android, both resuming and sleeping replace the main page with a new
				// instance, which drops the previous page and its navigation state.
				MainPage = new MainPage();
            }

			if(!Settings.settingPurchased && Settings.settingPromotionalStartDate == DateTime.MaxValue)
			{
				Settings.settingPromotionalStartDate = System.DateTime.Now;
			}

			var itemPurchased = await WasItemPurchased("1927", ItemType.InAppPurchase);
			if (itemPurchased != null)
			{
				if (itemPurchased == true)
				{
					Settings.settingPurchased = true;
				}
				else
				{
					Settings.settingPurchased = false;
				}
			}

			Settings.settingAppOpenCount = Settings.settingAppOpenCount + 1;
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            if (Device.RuntimePlatform == "Android")
            {
                MainPage = new MainPage();
            }
        }

        /// <summary>
        /// Requests the permission only when it is not already granted, then returns the status
        /// after any request.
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
		/// Returns true when a purchase of the given type has a matching product id. It returns
		/// false when the list is empty, null or has no match, and null when the connection fails
		/// or an exception is thrown.
		/// </summary>
		public async Task<bool?> WasItemPurchased(String productId, ItemType itemType)
		{
			IInAppBilling inAppBilling = CrossInAppBilling.Current;
			try
			{
				var connected = await inAppBilling.ConnectAsync(true);
				if (!connected)
				{
					//we are offline or can't connect, don't try to purchase
					return null;
				}
				var purchases = await inAppBilling.GetPurchasesAsync(itemType);
				if (purchases?.Any(p => p.ProductId == productId) == true)
				{
					return true;
				}
				return false;
			}
			catch (InAppBillingPurchaseException ex)
			{
				//Something bad has occurred, but we'll just ignore for now
			}
			catch (Exception ex)
			{
				//Something bad has occurred, but we'll just ignore for now
			}
			finally
			{
				// Runs on every exit path, including the early return and the true or false
				// returns, so the billing connection is released each time.
				await inAppBilling.DisconnectAsync();
			}
			return null;
		}
    }
}
