/*
 * Keeps the app's persistent settings as static properties. Each property reads and writes the
 * platform key/value Preferences store under a fixed key, and returns a default while nothing has
 * been saved. The promotional start date is the one value kept in SecureStorage instead, and
 * isUserWithInPromotionalPeriod derives its answer from that date.
 */
using System;
using Xamarin.Essentials;

namespace Sidereal.Shared
{
    public static class Settings
    {
        /// <summary>
        /// These strings are the stored keys. Renaming one leaves values saved under the old key
        /// unread, so that setting falls back to its default.
        /// </summary>
        private const string Purchased = "Purchased";
        private const string PromotionalDate = "PromotionalDate";
        private const string Key1330 = "Key1330";
        private const string AppOpenCount = "AppOpenCount";
        private const string MapType = "MapType";
        private const string alreadyRated = "alreadyRated";
        private const string promotionalPageAlreadyDisplayed = "promotionalPageAlreadyDisplayed";
        private const string timeBefore1330 = "timeBefore1330";
        private const string lastLongEntered = "LastLongEntered";
        private const string timeZoneApiUrl = "TimeZoneApiUrl";

        /// <summary>
        /// Values returned by the getters when their key has never been written.
        /// </summary>
        private static readonly bool purchasedDefault = false;
        private static readonly bool setting1330Default = false;
        private static int AppOpenCountDefault = 0;
        private static readonly string settingMapTypeDefault = "Street"; //can be either  Street, Satellite or Hybrid. (default:Street)
        private static readonly bool alreadyRatedDefault = false;
        private static readonly bool promotionalPageAlreadyDisplayedDefault = false;
        private static readonly int timeBefore1330Default = 0;
        private static readonly Double settinglastLongEnteredDefault = 0;
        private static readonly string settingTimeZoneApiUrlDefault = "https://maps.googleapis.com";


       /// <summary>
       /// Getter and setter go straight to Preferences, so each read sees the latest write and
       /// nothing is cached in memory.
       /// </summary>
       public static bool settingPurchased
        {
            get
            {
                return Preferences.Get(Purchased, purchasedDefault);
            }
            set
            {
                Preferences.Set(Purchased, value);
            }
        }

        public static DateTime settingPromotionalStartDate
        {
            get
            {
                // Blocks on the async read with .Result. When no date is stored or the text does
                // not parse, the getter returns DateTime.MaxValue.
                if (DateTime.TryParse(SecureStorage.GetAsync(PromotionalDate).Result, out var returnValue))
                    return returnValue;
                else
                    return DateTime.MaxValue;
            }
            set
            {
                // Keeps only the short date text in the current culture, so the time of day is
                // dropped and a read returns midnight of that day.
                var dateString = value.ToShortDateString();
                SecureStorage.SetAsync(PromotionalDate, dateString);
            }

        }
        public static bool isUserWithInPromotionalPeriod
        {
            get
            {
                // Because the stored date is midnight, a start saved at 6 pm yields an end 72
                // hours after that midnight, which is 66 hours after the save.
                var promotionalEndDate = Settings.settingPromotionalStartDate.AddDays(3);
                if (DateTime.Now < promotionalEndDate)
                    return true;
                else
                    return false;
            }
           
        }
        public static bool setting1330
        {
            get
            {
                return Preferences.Get(Key1330, setting1330Default);
            }
            set
            {
                Preferences.Set(Key1330, value);
            }
        }

        /// <summary>
        /// Only a plain get and set, so counting app opens is a read, add one, then write done by
        /// the caller.
        /// </summary>
        public static int settingAppOpenCount
        {
            get
            {
                return Preferences.Get(AppOpenCount, AppOpenCountDefault);
            }
            set
            {
                Preferences.Set(AppOpenCount, value);
            }
        }
        public static string settingMapType
        {
            get
            {
                return Preferences.Get(MapType, settingMapTypeDefault);
            }
            set
            {
                Preferences.Set(MapType, value);
            }
        }
            
        public static bool settingAlreadyRated
        {
            get
            {
                return Preferences.Get(alreadyRated, alreadyRatedDefault);
            }
            set
            {
                Preferences.Set(alreadyRated, value);
            }
        }

        public static bool settingPromotionalPageAlreadyDisplayed
        {
            get
            {
                return Preferences.Get(promotionalPageAlreadyDisplayed, promotionalPageAlreadyDisplayedDefault);
            }
            set
            {
                Preferences.Set(promotionalPageAlreadyDisplayed, value);
            }
        }
        /// <summary>
        /// An int with default 0. Nothing in this class gives its unit or meaning.
        /// </summary>
        public static int settingTimeBefore1330
        {
            get
            {
                return Preferences.Get(timeBefore1330, timeBefore1330Default);
            }
            set
            {
                Preferences.Set(timeBefore1330, value);
            }
        }
        /// <summary>
        /// Stored as a double and returns 0 until a value has been saved.
        /// </summary>
        public static Double settingLastLongEntered
        {
            get
            {
                return Preferences.Get(lastLongEntered, settinglastLongEnteredDefault);
            }
            set
            {
                Preferences.Set(lastLongEntered, value);
            }
        }
        /// <summary>
        /// Holds a base URL with the default shown above, and a saved value replaces that default.
        /// </summary>
        public static string settingTimeZoneApiUrl
        {
            get
            {
                return Preferences.Get(timeZoneApiUrl, settingTimeZoneApiUrlDefault);
            }
            set
            {
                Preferences.Set(timeZoneApiUrl, value);
            }
        }
    }

}
