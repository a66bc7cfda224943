/*
 * Builds the side menu in code: a header image, a title, a version line and a list of entries.
 * Each entry pairs a title and icon with the page type to open. The list is exposed through the
 * ListView property so MainPage can handle selection and recolour the cells. The stored purchase
 * flag is read once while building, so the Pro entry and the Basic/Pro version text show its value
 * at the time the page was created.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sidereal.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Set in the constructor; MainPage attaches its selection handler and its reflection-based
        /// recolouring to this instance.
        /// </summary>
        public ListView ListView { get; set; }

        public Label lblMenu { get; set; }

        public Label lblVersion { get; set; }

        public MasterPage()
        {
            // InitializeComponent runs first, and the Content assigned at the end of the
            // constructor then takes the place of whatever the XAML supplied.
            InitializeComponent();

            // Entries appear in the order they are added here, and MainPage creates each
            // TargetType with no arguments when that entry is picked.
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "Local Sidereal Time",
                IconSource = "Time293x.png",

                TargetType = typeof(DigitalClockLocal)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "LST Manual Entry",
                IconSource = "Time293x.png",
                TargetType = typeof(ConvertSidereal)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Search Address",
                IconSource = "globe.png",
                TargetType = typeof(DigitalClockAddress)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Feeling psychic?",
                IconSource = "Notification293px.png",
                TargetType = typeof(NotificationPage2)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Next 13:30 LST times",
                IconSource = "Time293x.png",
                TargetType = typeof(Future1330times)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "What is Sidereal Time?",
                IconSource = "about293x.png",
                TargetType = typeof(About)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Contact Us / Review",
                IconSource = "about293x.png",
                TargetType = typeof(ContactUs)
            });

            masterPageItems.Add(new MasterPageItem
            {
                Title = "Settings",
                IconSource = "Ok.png",
                TargetType = typeof(SettingsPage)
            });

            // The Pro entry is added only while the purchase flag is false, so when it appears it
            // is always last.
            if (Settings.settingPurchased == false)
            {
                masterPageItems.Add(new MasterPageItem
                {
                    Title = "Get Pro Version",
                    IconSource = "Ok.png",
                    TargetType = typeof(Pro)
                });
            }

            var listView = new ListView();
            listView.ItemsSource = masterPageItems;
            // Each row is an ImageCell bound to Title and IconSource; black is only the starting
            // text colour, which MainPage switches to white on iOS dark theme when the menu opens
            // or closes.
            listView.ItemTemplate = new DataTemplate(() =>
            {
                var image = new ImageCell();
                image.TextColor = Color.Black;
                image.SetBinding(ImageCell.TextProperty, "Title");
                image.SetBinding(ImageCell.ImageSourceProperty, "IconSource");
                return image;
            });
            listView.VerticalOptions = LayoutOptions.FillAndExpand;
            listView.SeparatorVisibility = SeparatorVisibility.None;
            ListView = listView;

            lblMenu = new Label()
            {
                Text = "MENU",
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };

            Image MyImage = new Image();
            MyImage.Source = ImageSource.FromFile("IconMasterDetail.png");

            lblVersion = new Label();
            lblVersion.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            lblVersion.HorizontalTextAlignment = TextAlignment.Center;
            // VersionTracking supplies the app's current version string, which is shown in
            // parentheses after Basic or Pro.
            var version = VersionTracking.CurrentVersion;

            if (Settings.settingPurchased == false)
            {
                lblVersion.Text = "Version: Basic (" + version + ")";
            }
            else
            {
                lblVersion.Text = "Version: Pro (" + version + ")";
            }

            Padding = new Thickness(0, 20, 0, 0);
            Icon = "hamburger.png";
            Title = "Menu";
            // Children stack from top to bottom, and the list expands to fill the remaining
            // height.
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    MyImage,
                    lblMenu,
                    lblVersion,
                    listView
                }
            };
        }
    }
}
