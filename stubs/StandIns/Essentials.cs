// Stand-in for Xamarin.Essentials, the phone's services. Its served netstandard build throws for
// every service the app calls, so these do the work on this machine: preferences and secure
// storage kept in a file, the device's position from SIDEREAL_LOCATION="lat,long" (unset: the
// user has refused location), places looked up in places.txt, and the browser and mail printing
// what they would open or send.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        /// <summary>
        /// Values are kept in one tab-separated text file instead of the platform's preference
        /// store. Each read loads the whole file and each write rewrites it.
        /// </summary>
        internal static string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Sidereal", "preferences.txt");

        private static readonly object sync = new object();

        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);

        public static int Get(string key, int defaultValue) => Read(key, defaultValue, s => int.Parse(s, CultureInfo.InvariantCulture));

        public static double Get(string key, double defaultValue) => Read(key, defaultValue, s => double.Parse(s, CultureInfo.InvariantCulture));

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, s => s);

        public static void Set(string key, bool value) => Write(key, value.ToString());

        public static void Set(string key, int value) => Write(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, double value) => Write(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Set(string key, string value) => Write(key, value);

        internal static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (sync)
            {
                return Load().TryGetValue(key, out var text) ? parse(text) : defaultValue;
            }
        }

        // One "key<TAB>value" line a key; a null value removes the key.
        internal static void Write(string key, string value)
        {
            lock (sync)
            {
                var values = Load();
                if (value == null)
                    values.Remove(key);
                else
                    values[key] = value;
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, values.Select(pair => pair.Key + "\t" + pair.Value));
            }
        }

        private static Dictionary<string, string> Load()
        {
            if (!File.Exists(FilePath))
                return new Dictionary<string, string>();
            return File.ReadAllLines(FilePath).Select(line => line.Split(new[] { '\t' }, 2)).ToDictionary(parts => parts[0], parts => parts[1]);
        }
    }

    public static class SecureStorage
    {
        /// <summary>
        /// Secure values go into the same plain-text preferences file under a "secure:" key prefix,
        /// whereas Essentials encrypts them with the platform's keystore.
        /// </summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(Preferences.Read<string>("secure:" + key, null, s => s));

        public static Task SetAsync(string key, string value)
        {
            Preferences.Write("secure:" + key, value);
            return Task.CompletedTask;
        }
    }

    public enum PermissionStatus
    {
        Denied,
        Granted
    }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => new TPermission().CheckStatusAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();

            public abstract Task<PermissionStatus> RequestAsync();
        }

        public class LocationWhenInUse : BasePermission
        {
            public override Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(Geolocation.DeviceLocation() != null ? PermissionStatus.Granted : PermissionStatus.Denied);

            // The user's answer to the prompt: granted exactly when the device has a position.
            public override Task<PermissionStatus> RequestAsync() => CheckStatusAsync();
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => GetLocationAsync();

        public static Task<Location> GetLocationAsync()
        {
            var location = DeviceLocation();
            if (location == null)
                throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            return Task.FromResult(location);
        }

        internal static Location DeviceLocation()
        {
            var text = Environment.GetEnvironmentVariable("SIDEREAL_LOCATION");
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var parts = text.Split(',');
            return new Location(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }

    public static class Geocoding
    {
        /// <summary>
        /// The places in places.txt ("name;latitude;longitude") whose name holds the text.
        /// </summary>
        public static Task<IEnumerable<Location>> GetLocationsAsync(string address)
        {
            // A place matches when its name contains the trimmed address, ignoring case, and
            // results come in file order. There is no geocoding service, and a blank address finds
            // nothing.
            using (var reader = new StreamReader(typeof(Geocoding).Assembly.GetManifestResourceStream("places.txt")))
            {
                var found = reader.ReadToEnd().Split('\n')
                    .Select(line => line.Trim().Split(';'))
                    .Where(parts => parts.Length == 3 && !string.IsNullOrWhiteSpace(address) && parts[0].IndexOf(address.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                    .Select(parts => new Location(double.Parse(parts[1], CultureInfo.InvariantCulture), double.Parse(parts[2], CultureInfo.InvariantCulture)))
                    .ToList();
                return Task.FromResult<IEnumerable<Location>>(found);
            }
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }

    public static class Browser
    {
        public static Task OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine("Browser: open " + uri);
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine("Email: to " + string.Join(", ", message.To) + ", subject \"" + message.Subject + "\", body \"" + message.Body + "\"");
            return Task.CompletedTask;
        }
    }

    public static class VersionTracking
    {
        /// <summary>
        /// This gives the entry assembly's four-part version, not the app package version that
        /// Essentials reads from the platform.
        /// </summary>
        public static string CurrentVersion => Assembly.GetEntryAssembly()?.GetName().Version?.ToString();
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message)
        {
        }
    }
}
