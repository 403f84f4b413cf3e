using Android.App;
using static CyvaZa.dashboard;

namespace CyvaZa.Droid
{
    public class AndroidMethods : IAndroidMethods
    {
        /// <summary>
        /// Ends every activity in this task, starting from the foreground activity.
        /// </summary>
        public void CloseApp()
        {
            Xamarin.Essentials.Platform.CurrentActivity.FinishAffinity();
        }
    }
}
