// Stand-in for Xamarin.GooglePlayServices.Base (not served for this target): whether the phone has Google Play services, a device setting (NO_GOOGLE_SERVICES=1: it has none).
using System;
using Android.Content;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) =>
            Environment.GetEnvironmentVariable("NO_GOOGLE_SERVICES") == "1" ? ConnectionResult.ServiceMissing : ConnectionResult.Success;
    }
}
