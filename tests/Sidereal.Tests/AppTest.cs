using System;
using System.IO;
using System.Linq;
using Plugin.InAppBilling;
using Sidereal.Shared;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sidereal.Tests
{
    /// <summary>
    /// Each test starts the app on the host as the README's start does, on a phone of its own:
    /// fresh preferences, no position, nothing owned; its output is kept to be read.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected readonly Host.Host host;

        protected readonly StringWriter output = new StringWriter();

        private readonly TextWriter console = Console.Out;

        protected AppTest()
        {
            Preferences.FilePath = Path.Combine(Path.GetTempPath(), "sidereal-tests", Guid.NewGuid() + ".txt");
            Environment.SetEnvironmentVariable("SIDEREAL_LOCATION", null);
            Store.Owned.Clear();
            Console.SetOut(output);
            host = new Host.Host();
        }

        public void Dispose()
        {
            host.Dispose();
            Console.SetOut(console);
            File.Delete(Preferences.FilePath);
        }

        internal static InAppBillingImplementation Store => (InAppBillingImplementation)CrossInAppBilling.Current;

        protected static void SetLocation(string location) => Environment.SetEnvironmentVariable("SIDEREAL_LOCATION", location);

        /// <summary>
        /// A launch after the first, so the promotional page is past.
        /// </summary>
        protected void StartAgain()
        {
            Settings.settingPromotionalPageAlreadyDisplayed = true;
            Start();
        }

        protected void Start()
        {
            host.Start();
            host.Loop.Run(TimeSpan.FromSeconds(0.3));
        }

        protected MasterDetailPage Main => (MasterDetailPage)host.App.MainPage;

        protected Page Detail => ((NavigationPage)Main.Detail).CurrentPage;

        protected void RunUntil(Func<bool> done, double seconds = 10) => Assert.True(host.Loop.RunUntil(done, TimeSpan.FromSeconds(seconds)));

        protected string[] AlertTitles => host.Alerts.Select(alert => alert.Title).ToArray();

        protected bool Shows(string text) => host.Screen().Any(line => line.Contains(text));
    }
}
