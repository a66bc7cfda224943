// Stand-in for what a renderer does around the app: it shows pages (IsPlatformEnabled,
// SendAppearing and SendDisappearing as the main page, the detail, the navigation stack and the
// modal stack change), answers alerts, and takes the user's taps and typing as commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Sidereal.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Maps;

namespace Sidereal.Host
{
    public sealed class Host : IDisposable
    {
        public readonly UiLoop Loop = new UiLoop();

        public readonly NotificationManager Notifications;

        public readonly List<AlertArguments> Alerts = new List<AlertArguments>();

        /// <summary>
        /// Picks the button of each alert: true for accept. The user cancels unless told otherwise.
        /// </summary>
        public Func<AlertArguments, bool> AnswerAlert = alert => false;

        private List<Page> shown = new List<Page>();

        public Host()
        {
            Device.PlatformServices = new PlatformServices(Loop);
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.RegisterSingleton<INotificationManager>(Notifications = new NotificationManager(Loop));
            DependencyService.RegisterSingleton<IAppSettingsHelper>(new AppSettingsHelper());
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            var timeZoneApiUrl = Environment.GetEnvironmentVariable("SIDEREAL_TIMEZONE_API_URL");
            if (!string.IsNullOrEmpty(timeZoneApiUrl))
                Settings.settingTimeZoneApiUrl = timeZoneApiUrl;
        }

        public App App { get; private set; }

        /// <summary>
        /// The innermost page on screen: the top modal page, else the detail's current page.
        /// </summary>
        public Page Top => shown.Last();

        public void Start()
        {
            // This thread becomes the UI thread before the app is made, so its awaits come back here.
            Loop.RunUntil(() => true, TimeSpan.Zero);
            App = new App();
            App.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(Application.MainPage)) ShowLater(); };
            App.ModalPushed += (sender, e) => ShowLater();
            App.ModalPopped += (sender, e) => ShowLater();
            App.SendStart();
            Show();
        }

        public void Dispose() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);

        private IEnumerable<Page> OnScreen()
        {
            var modals = App.MainPage.Navigation.ModalStack;
            var page = modals.Count > 0 ? modals.Last() : App.MainPage;
            yield return page;
            // Only one level is followed: the master-detail's detail, then a navigation page's
            // current page. Pages nested more deeply are never reported as shown, whereas a
            // renderer would display them.
            if (page is MasterDetailPage menu)
            {
                yield return menu.Master;
                page = menu.Detail;
                yield return page;
            }
            if (page is NavigationPage navigation)
                yield return navigation.CurrentPage;
        }

        // As a renderer does, pages are shown once the change that shows them is over.
        private void ShowLater() => Loop.Post(_ => Show(), null);

        private void Show()
        {
            var now = OnScreen().ToList();
            foreach (var page in shown.Except(now))
                page.SendDisappearing();
            foreach (var page in now.Except(shown))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
                if (page is MasterDetailPage menu)
                    menu.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(MasterDetailPage.Detail)) ShowLater(); };
                if (page is NavigationPage navigation)
                {
                    navigation.Pushed += (sender, e) => ShowLater();
                    navigation.Popped += (sender, e) => ShowLater();
                }
            }
            if (now.Last() != shown.LastOrDefault())
                Console.WriteLine("Showing: " + now.Last().GetType().Name);
            shown = now;
        }

        private void OnAlert(Page page, AlertArguments alert)
        {
            Alerts.Add(alert);
            // On a device an alert waits for a tap. Here each alert is answered at once by
            // AnswerAlert. An alert with no accept button always gets false.
            var accept = alert.Accept != null && AnswerAlert(alert);
            Console.WriteLine($"Alert: {alert.Title}: {alert.Message} [{alert.Accept}/{alert.Cancel}] -> {(accept ? alert.Accept : alert.Cancel)}");
            Loop.Post(_ => alert.SetResult(accept), null);
        }

        public T Find<T>(Func<T, bool> match = null) where T : Element =>
            shown.AsEnumerable().Reverse().SelectMany(page => page.Descendants()).OfType<T>().First(element => match == null || match(element));

        /// <summary>
        /// Runs one user command on the page on screen, then lets the app work for a while.
        /// </summary>
        public void Do(string command, string argument = null)
        {
            Console.WriteLine("> " + command + " " + argument);
            switch (command)
            {
                case "menu":
                    var master = (MasterPage)((MasterDetailPage)App.MainPage).Master;
                    master.ListView.SelectedItem = master.ListView.ItemsSource.Cast<MasterPageItem>().First(item => item.Title == argument);
                    break;
                case "type":
                    var parts = argument.Split('=');
                    Find<Entry>(entry => entry.Placeholder == parts[0]).Text = parts[1];
                    break;
                case "pick":
                    Find<Picker>(picker => picker.Items.Contains(argument)).SelectedItem = argument;
                    break;
                case "click":
                    Find<Button>(button => button.Text == argument).SendClicked();
                    break;
                case "date":
                    Find<DatePicker>().Date = DateTime.ParseExact(argument, "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    break;
                case "time":
                    Find<TimePicker>().Time = TimeSpan.ParseExact(argument, @"hh\:mm", CultureInfo.InvariantCulture);
                    break;
                case "switch":
                    Find<Switch>().IsToggled = argument == "on";
                    break;
                case "search":
                    var searchBar = Find<SearchBar>();
                    searchBar.Text = argument;
                    searchBar.OnSearchButtonPressed();
                    break;
                case "pin":
                    Find<Map>().Pins.First().SendMarkerClick();
                    break;
                case "accept":
                    AnswerAlert = alert => alert.Title == argument;
                    break;
                case "sleep":
                    App.SendSleep();
                    break;
                case "resume":
                    App.SendResume();
                    break;
                case "wait":
                    // This waits in real time, running posted work and timers for the given
                    // seconds, and skips the extra second that other commands get.
                    Loop.Run(TimeSpan.FromSeconds(double.Parse(argument)));
                    return;
                default:
                    throw new ArgumentException("unknown command " + command);
            }
            Loop.Run(TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// What the page on screen shows, a line a view.
        /// </summary>
        public IEnumerable<string> Screen()
        {
            yield return "[" + Top.GetType().Name + "] " + Top.Title;
            foreach (var element in Top.Descendants())
            {
                switch (element)
                {
                    case Label label when label.IsVisible && !string.IsNullOrEmpty(label.Text): yield return "  " + label.Text; break;
                    case Button button: yield return "  (" + button.Text + ")"; break;
                    case Entry entry: yield return "  " + entry.Placeholder + ": " + entry.Text; break;
                    case Picker picker: yield return "  [" + picker.SelectedItem + "]"; break;
                    case DatePicker date: yield return "  date " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
                    case TimePicker time: yield return "  time " + time.Time.ToString(@"hh\:mm"); break;
                    case Switch toggle: yield return "  switch " + (toggle.IsToggled ? "on" : "off"); break;
                    case ListView list when list.ItemsSource != null: foreach (var item in list.ItemsSource) yield return "  - " + item; break;
                    case Map map: foreach (var pin in map.Pins) yield return $"  map ({map.MapType}): pin \"{pin.Label}\" at {pin.Position.Latitude}, {pin.Position.Longitude}"; break;
                }
            }
        }
    }
}
