/*
 * Builds the settings screen in code. A map-type picker is always shown, and a picker for
 * notification lead time is added only for Pro users; each is tied to a Settings value. Selections
 * are read from Settings when the page is constructed and written straight back on every
 * SelectedIndexChanged. Each picker sits beside its label in a two-column grid inside a vertical
 * StackLayout, which replaces the page content.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Analytics;

namespace Sidereal.Shared
{
    public partial class SettingsPage : ContentPage
    {
        private Label lblMapTypePicker;
        private Label lblTimeBefore1330Picker;
        private Picker pickerMapType;
        /// <summary>
        /// Stays null unless Settings.settingPurchased was true at construction. Its creation and
        /// its insertion into the grid both check that same flag.
        /// </summary>
        private Picker pickerTimeBefore1330;
        private StackLayout settingToggles;

        public SettingsPage()
        {
            InitializeComponent();

            Title = "Settings";

            lblMapTypePicker = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand
            };

            lblMapTypePicker.Text = "Select default map type";

            pickerMapType = new Picker();
            pickerMapType.Items.Add("Street");
            pickerMapType.Items.Add("Hybrid");
            pickerMapType.Items.Add("Satellite");
    
            // A stored value other than the three item names leaves the picker with no selection.
            switch (Settings.settingMapType)
            {
                case "Street":
                    pickerMapType.SelectedIndex = 0;
                    break;
                case "Hybrid":
                    pickerMapType.SelectedIndex = 1;
                    break;
                case "Satellite":
                    pickerMapType.SelectedIndex = 2;
                    break;
            }
            pickerMapType.SelectedIndexChanged += (object sender, EventArgs args) =>
            {
                // The setting stores the item text, not the index, so the item names must match
                // the switch cases above.
                Settings.settingMapType = pickerMapType.Items[pickerMapType.SelectedIndex];
            };

            //when not purchased, time before 1330 is default 0 and cannot change it.
            if (Settings.settingPurchased)
            {
                lblTimeBefore1330Picker = new Label
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                lblTimeBefore1330Picker.Text = "Select notification time before 13:30 LST.";

                pickerTimeBefore1330 = new Picker();
                pickerTimeBefore1330.Items.Add("0 min");
                pickerTimeBefore1330.Items.Add("15 min");
                pickerTimeBefore1330.Items.Add("30 min");
                pickerTimeBefore1330.Items.Add("45 min");
                pickerTimeBefore1330.Items.Add("1 hour");
                pickerTimeBefore1330.Items.Add("1 hour 30 minutes");
                pickerTimeBefore1330.Items.Add("2 hours");
                // The setting is stored as an index into this list, so the entries must keep their
                // order: 2 means "30 min" and 4 means "1 hour".
                pickerTimeBefore1330.SelectedIndex = Settings.settingTimeBefore1330;
                pickerTimeBefore1330.SelectedIndexChanged += (object sender, EventArgs args) =>
                {
                    Settings.settingTimeBefore1330 = pickerTimeBefore1330.SelectedIndex;
                };
            }

            // The star widths split the grid 20:80, with the picker in the left column and its
            // label in the right.
            var grid = new Grid
            {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                },
            };
            grid.Children.Add(pickerMapType, 0, 1);
            grid.Children.Add(lblMapTypePicker, 1, 1);

            // Repeats the flag check above, so the picker is added only when it was created.
            if (Settings.settingPurchased)
            {
                grid.Children.Add(pickerTimeBefore1330, 0, 2);
                grid.Children.Add(lblTimeBefore1330Picker, 1, 2);
            }

            settingToggles = new StackLayout
            {
                Spacing = 10,
                Margin = 10,
                Children = { grid },

                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            Content = settingToggles;
        }

        protected override void OnAppearing()
        {
             // Records an analytics event each time the page appears.
             Analytics.TrackEvent("Settings Page Page clicked");
        }

    }
}
