// Stand-in for Xamarin.Essentials (its netstandard build throws for Browser and Launcher and has no Platform): the members this app calls.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
        }

        internal static Intent ViewIntent(string uri) => new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri));
    }

    public enum BrowserLaunchMode { SystemPreferred = 0, External = 1 }

    public static class Browser
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri), BrowserLaunchMode.SystemPreferred);

        /// <summary>
        /// The launch mode is ignored and a plain view intent is always sent; Xamarin.Essentials
        /// opens a Custom Tab for SystemPreferred.
        /// </summary>
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Android.App.Application.Context.StartActivity(Platform.ViewIntent(uri.AbsoluteUri));
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task<bool> CanOpenAsync(string uri) =>
            Task.FromResult(Android.App.Application.Context.PackageManager.ResolveActivity(Platform.ViewIntent(uri), 0) != null);

        public static async Task<bool> TryOpenAsync(string uri)
        {
            if (!await CanOpenAsync(uri))
                return false;
            Android.App.Application.Context.StartActivity(Platform.ViewIntent(uri));
            return true;
        }
    }
}
