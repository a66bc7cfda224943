/*
 * Shows the current local sidereal time as a large label above a map pinned at the device's
 * position, with a row of buttons that switch the map type. OnAppearing clears the stop flag,
 * shows a busy indicator and asks for when-in-use location permission. SetCurrentLocation runs
 * only when that permission is granted: it fetches the location, stores Lat and Long, rebuilds the
 * map and button row, and starts a one-second timer. The timer callback reads the stored Long to
 * refresh the label and ends itself once OnDisappearing sets stopRunningTimer. Tapping the pin
 * opens a modal page with the stored coordinates, and on non-iOS platforms a rating prompt may
 * appear before the location is fetched.
 */
#region

using System;
using System.Threading.Tasks;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

#endregion

namespace Sidereal.Shared
{
	public partial class DigitalClockLocal : BasePage
	{

        /// <summary>
        /// Latitude from the last successful location fetch; passed together with Long to the pin's
        /// detail page.
        /// </summary>
        private double Lat { get; set; }
        
        /// <summary>
        /// Longitude read by the timer on every tick; it stays 0 until SetCurrentLocation succeeds.
        /// </summary>
        private double Long { get; set; }

        /// <summary>
        /// Checked by the timer callback, which returns false when this is set; a false return ends
        /// the Device.StartTimer loop on the next tick.
        /// </summary>
        private bool stopRunningTimer { get; set; }

        /// <summary>
        /// Replaced on each location load rather than reused; the old map is removed from the stack
        /// first so only one map is shown.
        /// </summary>
        private Map map;

        /// <summary>
        /// Root layout that holds the clock label first, then the indicator, the map and the button
        /// row in the order they are added.
        /// </summary>
        private StackLayout stack = new StackLayout() { Spacing = 0 };

        /// <summary>
        /// Row of map-type buttons, rebuilt on each load and removed from the stack before the new
        /// row is added.
        /// </summary>
        private StackLayout segments;
        
        private ActivityIndicator indicator;

        /// <summary>
        /// Keeps this text until the first timer tick, one second after a successful location load.
        /// </summary>
        private Label lblSiderealClock = new Label { Text = "Getting Time..." , HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center};

        public DigitalClockLocal()
		{
            // Font size depends on Width, which is 0 until layout, so sizing waits for this event.
            SizeChanged += OnPageSizeChanged;
            
            stack.Children.Add(lblSiderealClock);	
            
			Content = stack;
		}

        /// <summary>
        /// Picks a store link by platform and opens it, swallowing any failure so the rating flow
        /// never throws to its caller.
        /// </summary>
        public async Task SendToReviewPage()
        {
            var url = string.Empty;
            if (Device.RuntimePlatform.Equals("iOS"))
            {
                var iOSAppId = "APP_STORE_ID";
                url = "itms-apps://itunes.apple.com/app/id" + iOSAppId + "?action=write-review";
            }
            else
            {
                var packageName = "com.example.app";
                url = "market://details?id=" + packageName;
            }

            if (string.IsNullOrWhiteSpace(url))
            {
                return;
            }

            try
            {
                await Browser.OpenAsync(url, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception)
            {
                // An unexpected error occured. No browser may be installed on device
            }
        }

        /// <summary>
        /// Timer callback that returns true to keep the one-second timer running and false to end
        /// it.
        /// </summary>
        private bool OnTimerTickLocationNow()
		{
            if (stopRunningTimer)
            {
                return false;
            }

            var localSiderealTime = TimeConverter.GetLocalSiderealTime(Long);
            // For example, 5 h 7 min 9 s formats as "05:07:09".
            var lst = localSiderealTime.ToString(@"hh\:mm\:ss");

			lblSiderealClock.Text = lst + " LST";
		 
			return true;
		}

        public void OnPageSizeChanged(object sender, EventArgs args)
        {
            if (Width > 0)
            {
                // Scales the font to one eighth of the page width; for example, a width of 400
                // gives a size of 50.
                lblSiderealClock.FontSize = Font.SystemFontOfSize(Width / 8).FontSize;                                        
            }
        }
        
        protected override void OnDisappearing()
        {
            // Only stops the timer; the map, indicator and buttons stay in the stack and are
            // replaced on the next load.
            stopRunningTimer = true;
        }
		
		protected async override void OnAppearing()
		{
		     base.OnAppearing();
            
		     Analytics.TrackEvent("Digital Clock Local Page clicked");
		     
		     // Cleared here so that a timer started after returning to the page keeps ticking.
		     stopRunningTimer = false;

			 // Creates the indicator once and reuses it; the Contains check keeps it from being
			 // added twice on repeated appearances.
			 indicator = indicator ?? new ActivityIndicator { Color = Color.Blue };
		     indicator.IsVisible = true;
		     indicator.IsRunning = true;
		     if (!stack.Children.Contains(indicator))
		     {
			     stack.Children.Add(indicator);			     
		     }			
			 Title = "Local";

            // When permission is not granted, the user either opens app settings or is sent to a
            // new MainPage that replaces the whole page, and no location is fetched in either
            // case.
            if (await CheckAndRequestPermissionAsync(new Permissions.LocationWhenInUse()) != PermissionStatus.Granted)
			{
				if (await DisplayAlert("Need Location", "Your longitude is needed to calculate local sidereal time.",
					"Open Settings", "Manual Entry"))
				{
					DependencyService.Get<IAppSettingsHelper>().OpenAppSettings();
				}
				else
				{								
					Application.Current.MainPage = new MainPage();					
				}
			}
			else
			{			
				await SetCurrentLocation();
			}
		}
        
		private async void Pin_Clicked(object sender, EventArgs e)
		{
		    await Navigation.PushModalAsync(new MoreInfo2(Lat, Long));
		}

        public async Task SetCurrentLocation()
        {
            // Prompts on non-iOS platforms when the open count is a multiple of 5 and the app is
            // not yet rated (counts 5, 10, 15…); declining leaves the flag false, so the prompt
            // returns at the next multiple.
            if (!Device.RuntimePlatform.Equals("iOS") && Settings.settingAppOpenCount % 5 == 0 && !Settings.settingAlreadyRated)
            {                
                if (await DisplayAlert("Enjoying the app?", "Please rate the app", "Rate", "Maybe Later"))
                {                    
                    Settings.settingAlreadyRated = true;                    
                    await SendToReviewPage();
				}
				else
                {
                    Settings.settingAlreadyRated = false;
                }
            }
            
           try
	        {
		        var location = await SiderealHelper.GetLocationAsync();
		        
		        Lat = location.Latitude;
		        Long = location.Longitude;
		        
		        // Computes the LST once for the pin label; the large label is updated only by the
		        // timer.
		        var localSiderealTime = TimeConverter.GetLocalSiderealTime(location.Longitude);
	
		        var lst = localSiderealTime.ToString(@"hh\:mm\:ss");

		        var label = lst + " LST";
		        var address = $"Tap for more Info...";
	
		        var pin = new Pin();
		        pin.Position = new Position(Lat, Long);
		        
		        pin.MarkerClicked += new EventHandler<PinClickedEventArgs>(Pin_Clicked);
		 
		        pin.Label = label;
		        pin.Address = address;
		          
		        if (map != null)
		        {
			        stack.Children.Remove(map);
		        }
		        
                map = new Map();
                
		        // An unknown or empty setting leaves the map at its default type.
		        switch (Settings.settingMapType)
		        {
			        case "Street":				        
				        map.MapType = MapType.Street;
				        break;
			        case "Hybrid":
				        map.MapType = MapType.Hybrid;
				        break;
			        case "Satellite":
				        map.MapType = MapType.Satellite;
				        break;
		        }                          

                stack.Children.Add(map);             

                map.VerticalOptions = LayoutOptions.FillAndExpand; 

                map.HeightRequest = 100;
                map.WidthRequest = 960;
             
                map.Pins.Clear();
                map.Pins.Add(pin);

                // Centres the view on the pin with a 0.25 km radius.
                map.MoveToRegion(MapSpan.FromCenterAndRadius(pin.Position, Distance.FromKilometers(0.25)));
		        
		        indicator.IsVisible = false;
			    indicator.IsRunning = false;

                stopRunningTimer = false;
			    
                // Each successful load starts another timer with this callback.
                Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(1), OnTimerTickLocationNow);

                var streetButton = new Button { Text = "Street" };
                var hybridButton = new Button { Text = "Hybrid" };
                var satelliteButton = new Button { Text = "Satellite" };

                streetButton.Clicked += HandleClicked;
                hybridButton.Clicked += HandleClicked;
                satelliteButton.Clicked += HandleClicked;

                if (segments != null)
                {
                    stack.Children.Remove(segments);
                }

                segments = new StackLayout()
                {
                    Spacing = 30,                   
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        streetButton, hybridButton, satelliteButton
                    },
                };
                
                stack.Children.Add(segments);
	            }
              catch (FeatureNotSupportedException fnsEx)
			  {				                
                  // Every failure type shows the same alert; the indicator stays visible and no
                  // timer is started.
                  await DisplayAlert("Error Getting Location", "Can not continue, try again.", "OK");
			  }
	          catch (FeatureNotEnabledException)
			  {
                  await DisplayAlert("Error Getting Location", "Can not continue, try again.", "OK");
			  }
			  catch (PermissionException)
			  {
                  await DisplayAlert("Error Getting Location", "Can not continue, try again.", "OK");
			  }			 
			  catch (Exception)
			  {
				     // Unable to get location
                  await DisplayAlert("Error Getting Location", "Can not continue, try again.", "OK");
			  }
         }
        
        void HandleClicked(object sender, EventArgs e)
        {
            // Dispatches on the button text, which uses the same strings as the saved setting; the
            // choice changes only the current map and is not written to Settings.
            var selectedButtonText = (sender as Button).Text;
            switch (selectedButtonText)
            {
                case "Street":
                    map.MapType = MapType.Street;
                    break;
                case "Hybrid":
                    map.MapType = MapType.Hybrid;
                    break;
                case "Satellite":
                    map.MapType = MapType.Satellite;
                    break;
            }            
        }
        
        /// <summary>
        /// Checks the status first and requests permission only when it is not granted, returning
        /// the latest status, for example Denied if the request is refused.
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
    }    
}
