/*
 * Broadcast receiver that takes a partial wake lock tagged "BackgroundReceiver" and releases it
 * again within OnReceive. Any exception is reported to App Center twice: once plain, and once with
 * properties naming the file and the method.
 */
using System;
using Android.Content;
using Android.OS;
using Microsoft.AppCenter.Crashes;

namespace CyvaZa.Droid
{
    [BroadcastReceiver]
    public class BackgroundReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Android.Content.Intent intent)
        {
            try
            {
                PowerManager.WakeLock wl;

                var pm = (PowerManager)context.GetSystemService("power");

                wl = pm.NewWakeLock(WakeLockFlags.Partial, "BackgroundReceiver");

                wl.Acquire();
                wl.Release();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string>
                    {
                    { "File: BackgroundReciever", "Method: OnRecieve" }});
            }
        }
    }
}
