/*
 * Receives Baidu push events and connects them to an Azure Notification Hub.
 * InitializeBaiduPushManager starts the Baidu push service with the API key from the manifest. On
 * bind, the service returns a user id and a channel id. OnBind stores these, publishes them as a
 * "SetToken" message, and waits for a "Baidu_Register" message. That message carries the user's
 * email, which starts hub registration on a pool thread. Arriving notifications are shown as local
 * notifications; the other callbacks do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Util;
using Microsoft.AppCenter.Crashes;
using Plugin.LocalNotifications;
using CyvaZa.entity;
using CyvaZa.Shared;
using WindowsAzure.Messaging;
using Xamarin.Forms;
using Application = Android.App.Application;

namespace CyvaZa.Droid
{
    [BroadcastReceiver]
    [IntentFilter(new[]{
      "com.baidu.android.pushservice.action.MESSAGE",
      "com.baidu.android.pushservice.action.RECEIVE",
      "com.baidu.android.pushservice.action.notification.CLICK"})]
    public class BaiduPushReceiver : Baidu.Android.PushService.PushMessageReceiver
    {

        // Static so that the "Baidu_Register" handler, which runs later, uses the ids from the
        // most recent bind.
        public static string mChannelId = null;
        public static string mUserId = null;

        public static void InitializeBaiduPushManager()
        {
            // If the key is missing, the lookup gives an empty or null value, and the push service
            // is not started.
            string apiKey = GetMetaDataValueByName("baidu_api_key");
            if (!string.IsNullOrWhiteSpace(apiKey))
            {
                Baidu.Android.PushService.PushManager.StartWork(Application.Context, 0, apiKey);
            }
        }
        /// <summary>
        /// assist methods
        /// </summary>
        static string GetMetaDataValueByName(string metaDataName)
        {
            // The result is "" when the application info or its metadata is missing. It is the
            // null from Bundle.GetString when the metadata exists but lacks the key.
            Bundle metaData = null;

            var returnValue = "";

            var context = Application.Context;
            var ai = context.PackageManager.GetApplicationInfo(context.PackageName, Android.Content.PM.PackageInfoFlags.MetaData);
            if (ai != null)
            {
                metaData = ai.MetaData;
            }
            if (metaData != null)
            {
                returnValue = metaData.GetString(metaDataName);
            }
            return returnValue;
        }

        async void SendRegistrationToAppServer(string userId, string channelId, string email)
        {

            // Perform registration async
            await Task.Run(() =>
            {

                try
                {
                    var hub = new NotificationHub(AppConstants.NotificationHubName,
                                               AppConstants.ListenConnectionString, Application.Context);
                    var tags = AppConstants.SubscriptionTags.ToList();
                    tags.Add("user_" + email);
                    var registration = hub.RegisterBaidu(userId, channelId, tags.ToArray());

                    MessagingCenter.Send<object, string>(this, "Azure_Id", registration.RegistrationId);
                    string pnshandle = registration.PNSHandle;
                    hub.RegisterTemplate(pnshandle, "defaultTemplate", AppConstants.FCMTemplateBody, tags.ToArray());

                }
                catch (System.Exception ex)
                {
                    // Errors are only logged under the app's debug tag, so a failed registration
                    // gives no message to subscribers.
                    Log.Error(AppConstants.DebugTag, "Error registering device: " + ex.Message);
                }
            });
        }

        /// <summary>
        ///  called when Baidu bind
        /// </summary>
        public override void OnBind(Context context, int errorCode, string appid,
                    string userId, string channelId, string requestId)
        {

            mChannelId = channelId;
            mUserId = userId;
            // The token has the form "userId;channelId". For example, user "u1" on channel "c9"
            // gives "u1;c9".
            SetToken(userId + ";" + channelId);
            MessagingCenter.Subscribe<object, Notif>(this, "Baidu_Register", (s, e) =>
            {
                this.SendRegistrationToAppServer(mUserId, mChannelId, e.Email);
            });
        }

        public void SetToken(string token)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("token", token);
            data.Add("platform", "BAIDU");
            MessagingCenter.Send<object, Dictionary<string, string>>(this, "SetToken", data);
        }

        public override void OnMessage(Context context, string message, string customContent)
        {
        }


        public override void OnNotificationArrived(Android.Content.Context context, string title, string description, string customContent)
        {
            // Uses the title "Unread Message" and id 2, the same values as FirebaseService's local
            // notifications.
            CrossLocalNotifications.Current.Show("Unread Message", description, 2);
        }

        public override void OnNotificationClicked(Context context, string title, string description, string customContent)
        {
        }

        public override void OnUnbind(Context context, int errorCode, string requestId)
        {
        }

        public override void OnDelTags(Context context, int errorCode, IList<string> successTags, IList<string> failedTags, string requestId)
        {
        }

        public override void OnListTags(Context context, int errorCode, IList<string> tags, string requestId)
        {
        }

        public override void OnSetTags(Context context, int errorCode, IList<string> successTags, IList<string> failedTags, string requestId)
        {
        }
    }
}
