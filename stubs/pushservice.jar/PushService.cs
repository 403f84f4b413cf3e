// Stand-in for the Java side of the Baidu push SDK (pushservice .jar, not served): it binds the app with ids of its own and broadcasts the bind result and notifications to the app's receiver.
using System;
using Android.Content;
using Java.Interop;

namespace com.baidu.android.pushservice
{
    public static class PushManager
    {
        internal const string ActionReceive = "com.baidu.android.pushservice.action.RECEIVE";
        internal const string ActionMessage = "com.baidu.android.pushservice.action.MESSAGE";

        static Context bound;

        public static void startWork(Context context, int loginType, string apiKey)
        {
            // The ids are random numbers made on the device, unlike the Baidu SDK, whose bind
            // result carries ids from its servers; apiKey and loginType are ignored here.
            var random = new Random();
            bound = context;
            context.SendBroadcast(new Intent(ActionReceive)
                .PutExtra("method", "method_bind")
                .PutExtra("error_msg", 0)
                .PutExtra("appid", random.Next(10000000, 99999999).ToString())
                .PutExtra("user_id", random.NextInt64(100000000000, 999999999999).ToString())
                .PutExtra("channel_id", random.NextInt64(100000000000, 999999999999).ToString())
                .PutExtra("request_id", random.Next(100000000, 999999999).ToString()));
        }

        /// <summary>A notification that the Baidu cloud sends to the bound app.</summary>
        public static void notify(string title, string description) =>
            bound?.SendBroadcast(new Intent(ActionMessage).PutExtra("title", title).PutExtra("description", description));
    }

    public static class PushMessageReceiver
    {
        public static void onReceive(Java.Lang.Object self, Context context, Intent intent)
        {
            if (intent.Action == PushManager.ActionReceive && intent.GetStringExtra("method") == "method_bind")
                JavaVM.CallVoidMethod(self, "onBind", "(Landroid/content/Context;ILjava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V",
                    context, intent.GetIntExtra("error_msg", 0), intent.GetStringExtra("appid"), intent.GetStringExtra("user_id"), intent.GetStringExtra("channel_id"), intent.GetStringExtra("request_id"));
            else if (intent.Action == PushManager.ActionMessage && intent.GetStringExtra("description") != null)
                JavaVM.CallVoidMethod(self, "onNotificationArrived", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V",
                    context, intent.GetStringExtra("title"), intent.GetStringExtra("description"), null);
        }
    }
}
