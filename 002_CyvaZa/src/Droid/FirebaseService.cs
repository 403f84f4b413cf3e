/*
 * Firebase messaging service that shows incoming messages as local notifications and links the
 * device to an Azure Notification Hub. New FCM tokens are published as "SetToken" messages tagged
 * with the GOOGLE platform. The constructor subscribes to "Google_Register". That message supplies
 * the token and email that SendRegistrationToServer uses on a pool thread. Registration stores the
 * Registration object in a public field and publishes its id as "Azure_Id".
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Firebase.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaZa.Shared;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Application = Android.App.Application;
using System.Threading.Tasks;
using Plugin.LocalNotifications;
using CyvaZa.entity;

namespace CyvaZa.Droid
{
    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class FirebaseService : FirebaseMessagingService
    {
        public Registration registration;

        public FirebaseService()
        {
            MessagingCenter.Subscribe<object, Notif>(this, "Google_Register", (s, e) =>
            {
                this.SendRegistrationToServer(e.Token, e.Email);
            });
        }

        public override void OnMessageReceived(RemoteMessage p0)
        {
            base.OnMessageReceived(p0);

            string body;

            // The notification body is preferred. Otherwise the first data value is used, and
            // First throws if the data payload is empty.
            if (p0.GetNotification() != null)
                body = p0.GetNotification().Body;
            else
                body = p0.Data.Values.First();

            SendLocalNotification(body);
        }


        public override void OnNewToken(string p0)
        {
            SetToken(p0);
        }

        /// <summary>
        /// Local Notification Method
        /// </summary>
        void SendLocalNotification(string body)
        {
            CrossLocalNotifications.Current.Show("Unread Message", body, 2);
        }

        public void SetToken(string token)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("token", token);
            data.Add("platform", "GOOGLE");
            MessagingCenter.Send<object, Dictionary<string, string>>(this, "SetToken", data);
        }

        public void SendRegistrationToServer(string token, string email)
        {
            // Perform registration async
            Task.Run(() =>
            {

                try
                {
                    var hub = new NotificationHub(AppConstants.NotificationHubName,
                                               AppConstants.ListenConnectionString, this);
                    var tags = AppConstants.SubscriptionTags.ToList();
                    tags.Add("user_" + email);
                    registration = hub.Register(token, tags.ToArray());
                    MessagingCenter.Send<object, string>(this, "Azure_Id", registration.RegistrationId);
                    string pnshandle = registration.PNSHandle;
                    // The template uses the app's subscription tags without the "user_" tag that
                    // the native registration receives.
                    hub.RegisterTemplate(pnshandle, "defaultTemplate", AppConstants.FCMTemplateBody, AppConstants.SubscriptionTags);

                }
                catch (System.Exception ex)
                {
                    Log.Error(AppConstants.DebugTag, "Error registering device: " + ex.Message);
                }
            });
        }
    }
}
