/*
 * Launcher activity that shows the splash layout with the splash theme and then opens
 * MainActivity. NoHistory drops it from the back stack, so Back does not return to it.
 */
using System.Threading;
using Android.App;
using Android.OS;

namespace CyvaZa.Droid
{
    [Activity(
        Theme = "@style/Theme.Splash",
        MainLauncher = true, 
        NoHistory = true, 
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.page_splash);

            ThreadPool.QueueUserWorkItem(o => LauchActivity());
        }

        protected override void OnResume()
        {
            base.OnResume();
        }

        protected void LauchActivity()
        {
            // The thread-pool callback posts StartActivity back to the UI thread.
            RunOnUiThread(() => {StartActivity(typeof(MainActivity));});
        }
    }
}
