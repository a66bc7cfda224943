// Stand-in for Microsoft.AppCenter, the analytics and crash-report service: each call logs a
// line and sends nothing.
using System;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services) => Console.WriteLine("AppCenter: started " + string.Join(", ", services.Select(service => service.Name)));
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name) => Console.WriteLine("Analytics: " + name);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception) => Console.WriteLine("Crashes: " + exception);
    }
}
