/*
 * Opens a URI in whatever app handles it, using a view intent started from the application
 * context. LaunchApp returns a completed task: true once the activity is started, false if no
 * activity can handle the URI. Other exceptions reach the caller.
 */
using System;
using Android.Content;
using Xamarin.Essentials;

namespace CyvaZa.Droid
{
    public class DeepLinkingLauncher
    {
        public System.Threading.Tasks.Task<bool> LaunchApp(string uri)
        {
            bool success = false;

            try
            {
                Android.Net.Uri mUri = Android.Net.Uri.Parse(uri);
                Intent mIntent = new Intent(Intent.ActionView, mUri);
                // Starting an activity from the application context needs the NewTask flag.
                mIntent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(mIntent);
                success = true;
            }
            catch (ActivityNotFoundException)
            {
                success = false;
            }

            return System.Threading.Tasks.Task.FromResult(success);
        }
    }
}
