// Stand-in for Microsoft.AppCenter.Analytics and Microsoft.AppCenter.Crashes (not served by NuGet): they write a line to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static void TrackEvent(string name) => Console.WriteLine("[Analytics] " + name);
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null) =>
            Console.WriteLine("[Crashes] " + exception?.GetType().Name + ": " + exception?.Message + (exception?.InnerException != null ? " <- " + exception.GetBaseException().GetType().Name + ": " + exception.GetBaseException().Message : "") + (System.Environment.GetEnvironmentVariable("CRASH_TRACE") != null ? exception?.GetBaseException().StackTrace : "")
                + (properties == null ? "" : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value))));
    }
}
