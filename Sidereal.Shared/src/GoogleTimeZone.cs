namespace Sidereal.Models
{
    /// <summary>
    /// The Time Zone API's answer. Both offsets are in seconds.
    /// </summary>
    public class GoogleTimeZone
    {
        public double dstOffset { get; set; }

        public double rawOffset { get; set; }

        public string status { get; set; }

        public string timeZoneId { get; set; }

        public string timeZoneName { get; set; }
    }
}
