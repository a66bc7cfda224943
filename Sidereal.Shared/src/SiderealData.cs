namespace Sidereal.Models
{
    /// <summary>
    /// One position's times, each already formatted for display.
    /// </summary>
    public class SiderealData
    {
        public string LocalTime { get; set; }

        public string LocalSiderealTime { get; set; }

        public string TimeZoneName { get; set; }

        public string GreenwichMeanTime { get; set; }

        public string GreenwichSiderealTime { get; set; }

        public string JulianDate { get; set; }

        public string ModifiedJulianDate { get; set; }
    }
}
