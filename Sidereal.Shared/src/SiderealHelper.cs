/*
 * Produces sidereal-time readouts for fixed coordinates and schedules reminders for 13:30 local
 * sidereal time. An instance keeps the constructor's latitude and longitude, and GetSiderealData
 * asks a time zone web service for the offsets there. It merges those offsets with TimeConverter
 * results into formatted SiderealData strings. The static members stand apart: GetLocationAsync
 * supplies a device position, and CreateNotifications scans the next 31 days minute by minute.
 * Each future match goes to the platform INotificationManager, with lead time and text from
 * GetMinutesBefore.
 */
using RestSharp;
using Sidereal.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Sidereal.Shared
{
    public class SiderealHelper
    {
        private double Lat { get; set; }
        private double Long { get; set; }

        public SiderealHelper(double Lattitude, double Longitude)
        {
            Lat = Lattitude;
            Long = Longitude;
        }

        public async Task<SiderealData> GetSiderealData()
        {
            var client = new RestClient(Settings.settingTimeZoneApiUrl);
            var request = new RestRequest("maps/api/timezone/json");

            // Invariant culture keeps a dot as the decimal separator whatever the device locale,
            // so 52.5,13.4 cannot become the ambiguous 52,5,13,4.
            request.AddParameter("location", Lat.ToString(CultureInfo.InvariantCulture) + "," + Long.ToString(CultureInfo.InvariantCulture));
            request.AddParameter("timestamp", DateTime.UtcNow.ToTimestamp());
            request.AddParameter("key", "YOUR_GOOGLE_MAPS_API_KEY");

            var response = await client.ExecuteAsync<GoogleTimeZone>(request);


            // A null response or body yields an empty SiderealData instead of failing.
            if(response != null && response.Data != null)
            {

                // Local time is UTC plus both offsets in seconds; rawOffset 3600 and dstOffset
                // 3600 give UTC+2. SpecifyKind only relabels the value and does not convert it.
                var localTime = DateTime.SpecifyKind(DateTime.UtcNow.AddSeconds(response.Data.rawOffset + response.Data.dstOffset), DateTimeKind.Local);

                // Escaped colons are literal separators required by TimeSpan custom formats.
                // DateTime.UtcNow is read anew for each field, so fields can differ by a few
                // ticks.
                return new SiderealData { LocalTime = localTime.ToString("G"), LocalSiderealTime = TimeConverter.GetLocalSiderealTime(Long).ToString("hh\\:mm\\:ss"), TimeZoneName = response.Data.timeZoneName,
                    GreenwichMeanTime = DateTime.UtcNow.ToUniversalTime().ToString("G"), GreenwichSiderealTime = TimeConverter.ToSiderealTime(DateTime.UtcNow.ToUniversalTime()).ToString("hh\\:mm\\:ss"), JulianDate = TimeConverter.ToJulianDate(DateTime.UtcNow).ToString(), ModifiedJulianDate=TimeConverter.ToModifiedJulianDate(DateTime.UtcNow).ToString()
                };
            }
            else
            {
                return new SiderealData();
            }
            
        }
        public static async Task<Location> GetLocationAsync()
        {
            var location = await Geolocation.GetLastKnownLocationAsync();

            // A fresh fix is requested only when no cached position exists.
            if (location == null)
            {
                location = await Geolocation.GetLocationAsync();
            }

            return location;
        }

        /// <summary>
        /// Serialises concurrent CreateNotifications calls so their scans and scheduling don't
        /// interleave.
        /// </summary>
        private static readonly object notificationLock = new object();
        public static void CreateNotifications(double longitude)
        {
            lock (notificationLock)
            {
                try
                {
                    DateTime start = DateTime.Today;
                    for (int i = 0; i < 31; i++)
                    {

                        DateTime check = start.AddDays(i);
                        // check starts at midnight and steps whole minutes, so it reaches 23:59
                        // exactly and the loop stops there without testing that minute.
                        DateTime checkEnd = check.Date.AddDays(1).AddMinutes(-1);
                        bool foundTime = true;

                        while (check != checkEnd && foundTime)
                        {
                            TimeSpan match = TimeConverter.GetLocalSiderealTime(longitude, check);
                            // Seconds are dropped so the minute-step scan can match; 13:30:42
                            // becomes 13:30.
                            TimeSpan findTime = new TimeSpan(match.Hours, match.Minutes, 0);
                            if (findTime == new TimeSpan(13, 30, 0))
                            {
                                if (check > DateTime.Now)
                                {
                                    System.DateTime sdDate = new System.DateTime(check.Year, check.Month, check.Day, check.Hour, check.Minute, check.Second);


                                    Tuple<int, string> before = GetMinutesBefore();
                                    int beforeMins = before.Item1;
                                    string message = before.Item2;

                                    // The alert is moved earlier by the lead; a match at 21:14
                                    // with setting 2 fires at 20:44.
                                    DateTime notification = sdDate.AddMinutes(-beforeMins);
                                    DependencyService.Get<INotificationManager>().SendNotification("Sidereal Time", message, notification);
                                }

                                // Set for past matches too, so each day yields at most one
                                // notification.
                                foundTime = false;
                            }
                            else
                            {
                                check = check.AddMinutes(1);
                            }

                        }
                    }
                }
                catch (Exception err)
                {
                    // Failures are reported and swallowed; notifications already sent stay, and
                    // remaining days are not scheduled.
                    ExceptionHandler.TrackException(err);
                }
            }
        }

        /// <summary>
        /// Maps the stored setting 0 to 6 to lead minutes and a message; any other value acts like
        /// 0, with no lead and the present-tense text.
        /// </summary>
        private static Tuple<int, string> GetMinutesBefore()
        {
            int beforeMins=0; string message = "It's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing is increased by 400%";
            switch (Settings.settingTimeBefore1330)
            {
                case 0: beforeMins = 0; break;
                case 1: beforeMins = 15; message = "15 minutes until it's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing will be increased by 400%"; break;
                case 2: beforeMins = 30; message = "30 minutes until it's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing will be increased by 400%"; break;
                case 3: beforeMins = 45; message = "45 minutes until it's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing will be increased by 400%"; break;
                case 4: beforeMins = 60; message = "1 hour until it's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing will be increased by 400%"; break;
                case 5: beforeMins = 90; message = "1 1/2 hours until it's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing will be increased by 400%"; break;
                case 6: beforeMins = 120; message = "2 hours until it's 13:30 Sidereal Time!  Your spiritual/psychic/energy healing will be increased by 400%"; break;
                default: beforeMins = 0; break;

            }
            
            return new Tuple<int, string>(beforeMins, message);
        }
    }
}
