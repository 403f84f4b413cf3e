/*
 * Finishes the current activity and every activity below it in its task.
 */
using Android.App;
using CyvaZa.Services;
using Xamarin.Essentials;

namespace CyvaZa.Droid
{
    public class CloseApp : ICloseApplication
    {
        public void CloseApplication()
        {
            Platform.CurrentActivity.FinishAffinity();
        }
    }
}
