// Stand-in for Plugin.LocalNotifications (not served by NuGet): the members this app calls; a notification shows as a line on the device.
using System;
using Android.OS;

namespace Plugin.LocalNotifications
{
    public interface ILocalNotifications
    {
        void Show(string title, string body, int id = 0);
    }

    public class LocalNotificationsImplementation : ILocalNotifications
    {
        public void Show(string title, string body, int id = 0) => SystemNotices.Show("Notification " + id + ": " + title + ": " + body);
    }

    public static class CrossLocalNotifications
    {
        static readonly Lazy<ILocalNotifications> implementation = new Lazy<ILocalNotifications>(() => new LocalNotificationsImplementation());

        public static ILocalNotifications Current => implementation.Value;
    }
}
