/*
 * Collects fixed notification-hub and FCM settings as get-only static properties, each initialized
 * once.
 */
namespace CyvaZa.Shared
{
    public static class AppConstants
    {
        public static string NotificationHubName { get; } = "cyvaza-hub";
        public static string ListenConnectionString { get; } = "Endpoint=sb://cyvaza-hub.servicebus.local/;SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey=listen-key";
        public static string[] SubscriptionTags { get; } = { "default" };
        /// <summary>
        /// In a hub template, $(messageParam) is replaced by the messageParam value sent with each
        /// notification.
        /// </summary>
        public static string FCMTemplateBody { get; } = "{\"data\":{\"message\":\"$(messageParam)\"}}";
        public static string DebugTag { get; } = "CyvaZa";
    }
}
