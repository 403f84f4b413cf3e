// Stand-in for Xamarin.Firebase.Messaging (not served for this target): the members this app calls; the phone's token and its messages go to the service the manifest declares.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content;
using Firebase.Messaging;

namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        public static FirebaseApp InitializeApp(Context context)
        {
            var file = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "fcm-token");
            if (!File.Exists(file))
                File.WriteAllText(file, "fcm-" + Guid.NewGuid().ToString("N"));
            // Firebase gets its token from the cloud; this stub reads, or first creates, a local
            // token file and starts the messaging service with that token on each call.
            context.StartService(new Intent(FirebaseMessaging.MessagingEvent).PutExtra("token", File.ReadAllText(file)));
            return new FirebaseApp();
        }
    }
}

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        internal const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        /// <summary>A message that the cloud sends to this phone.</summary>
        public static void Deliver(string body) =>
            Application.Context.StartService(new Intent(MessagingEvent).PutExtra("body", body));
    }

    public class FirebaseMessagingService : Service
    {
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            if (intent.GetStringExtra("token") is string token)
                OnNewToken(token);
            else
                OnMessageReceived(new RemoteMessage(new Dictionary<string, string>(), intent.GetStringExtra("body")));
            return StartCommandResult.NotSticky;
        }

        public virtual void OnMessageReceived(RemoteMessage message) { }

        public virtual void OnNewToken(string token) { }
    }

    public sealed class RemoteMessage : Java.Lang.Object
    {
        readonly Notification notification;

        public RemoteMessage(IDictionary<string, string> data, string body)
        {
            Data = data;
            notification = body == null ? null : new Notification(body);
        }

        public IDictionary<string, string> Data { get; }

        public Notification GetNotification() => notification;

        public class Notification : Java.Lang.Object
        {
            internal Notification(string body) { Body = body; }

            public string Body { get; }
        }
    }
}
