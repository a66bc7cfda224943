/*
 * Reports an exception to App Center crash reporting as a handled error, without rethrowing it.
 */
using System;
using Microsoft.AppCenter.Crashes;

namespace Sidereal.Shared
{
    public static class ExceptionHandler
    {
        public static void TrackException(Exception exception)
        {
            Crashes.TrackError(exception);
        }
    }
}
