using Android.App;
using static CyvaZa.dashboard;

namespace CyvaZa.Droid
{
    public class AndroidMethods : IAndroidMethods
    {
        /// <summary>
        /// Assumes the application context can be cast to an Activity; the call ends every activity
        /// in this task.
        /// </summary>
        public void CloseApp()
        {
            ((Activity)Android.App.Application.Context).FinishAffinity();
        }
    }
}
