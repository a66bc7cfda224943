/*
 * Hosts the side menu and the detail page. The first page shown depends on a stored first-launch
 * flag and on the location permission. Picking a menu entry replaces the detail page with a new
 * instance of that entry's page type.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        MasterPage masterPage;
        public MainPage()
        {
            masterPage = new MasterPage();
            Master = masterPage;

            // Blocks on the permission status so that the first detail page can be chosen before
            // the constructor returns.
            var locationStatus =  Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>().Result;
            if (Settings.settingPromotionalPageAlreadyDisplayed == false)
            {
                Detail = new NavigationPage(new PromotionalPage());
                // Setting the flag here means the promotional page is shown on a single launch
                // only.
                Settings.settingPromotionalPageAlreadyDisplayed = true;
            }
            else
            {
                if (locationStatus == PermissionStatus.Granted)
                {
                    Detail = new NavigationPage(new DigitalClockLocal());
                }
                else
                {
                    Detail = new NavigationPage(new ConvertSidereal());
                }
            }

            masterPage.ListView.ItemSelected += OnItemSelected;
            // Each time the menu opens or closes, reads the list's TemplatedItems by reflection
            // and recolours every cell: white text on iOS in dark theme, black otherwise. The cast
            // assumes MasterPage's template produces ImageCells.
            IsPresentedChanged += (sender, args) =>
            {
                var prop = masterPage.ListView.GetType().GetRuntimeProperties().FirstOrDefault(info => info.Name == "TemplatedItems");
                if (prop != null)
                {
                    var appTheme = Xamarin.Forms.Application.Current.RequestedTheme;
                    foreach (var cell in prop.GetValue(masterPage.ListView) as ITemplatedItemsList<Cell>)
                    {
                        ImageCell item = (ImageCell)cell;
                        if (appTheme == OSAppTheme.Dark && Device.RuntimePlatform == Device.iOS)
                        {
                            item.TextColor = Color.White;
                        }
                        else
                        {
                            item.TextColor = Color.Black;
                        }
                    }
                }
            };
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as MasterPageItem;
            if (item != null)
            {
                // Activator needs the target type to have a public parameterless constructor;
                // clearing the selection afterwards lets the same entry be picked again.
                Detail = new NavigationPage((Page)Activator.CreateInstance(item.TargetType));
                masterPage.ListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
