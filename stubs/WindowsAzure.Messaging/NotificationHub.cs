// Stand-in for Xamarin.Azure.NotificationHubs.Android (not served for this target): the members this app calls; registrations stay on the device.
using System;
using Android.Content;

namespace WindowsAzure.Messaging
{
    public class Registration : Java.Lang.Object
    {
        internal Registration(string pnsHandle)
        {
            PNSHandle = pnsHandle;
        }

        public string RegistrationId { get; } = Guid.NewGuid().ToString("N");
        public string PNSHandle { get; }
    }

    public class NotificationHub : Java.Lang.Object
    {
        public NotificationHub(string notificationHubPath, string connectionString, Context context) { }

        /// <summary>
        /// No network call is made and the tags are ignored; the library registers the handle with
        /// the Azure hub.
        /// </summary>
        public Registration Register(string pnsHandle, params string[] tags) => new Registration(pnsHandle);

        public Registration RegisterBaidu(string userId, string channelId, params string[] tags) => new Registration(userId + "-" + channelId);

        public Registration RegisterTemplate(string pnsHandle, string templateName, string template, params string[] tags) => new Registration(pnsHandle);
    }
}
