/*
 * Maps Java class names in four push service packages to managed type names so the runtime can
 * find the managed wrapper for a Java object. RegisterPackages gives TypeManager the package
 * prefixes together with one lookup delegate per package. Each delegate builds its table of name
 * pairs on its first call and keeps it in a static field. Later calls reuse that table. Lookup
 * turns a matched entry into a System.Type, or returns null when the class has no entry.
 */
using Android.Runtime;

namespace Java.Interop {

	internal class __TypeRegistrations {

		/// <summary>
		/// Each array is null until its package's lookup first runs, then holds
		/// "javaName:managedName" entries.
		/// </summary>
		static string[] package_com_baidu_android_pushservice_mappings;
		static string[] package_com_baidu_android_pushservice_job_mappings;
		static string[] package_com_baidu_android_pushservice_message_mappings;
		static string[] package_com_baidu_android_pushservice_richmedia_mappings;

		public static void RegisterPackages ()
		{
					// Package prefixes and converters are matched by position: the first prefix
					// uses the first lookup, and so on, so reordering one list without the other
					// would pair packages with the wrong tables.
					TypeManager.RegisterPackages (
				new string[]{ "com/baidu/android/pushservice", "com/baidu/android/pushservice/job", "com/baidu/android/pushservice/message", "com/baidu/android/pushservice/richmedia" },
				new System.Converter <string, System.Type> [] {
					lookup_com_baidu_android_pushservice_package,
					lookup_com_baidu_android_pushservice_job_package,
					lookup_com_baidu_android_pushservice_message_package,
					lookup_com_baidu_android_pushservice_richmedia_package,
				}
			);
		}

		static System.Type Lookup (string[] mappings, string javaType)
		{
			// Passes the Java name to TypeManager, which searches the "javaName:managedName"
			// entries; null means no entry names this class.
			var p = TypeManager.LookupTypeMapping (mappings, javaType);
			// Type.GetType receives a namespace-qualified name without an assembly, so it searches
			// only the calling assembly and the core library, and returns null if the type is not
			// found there.
			return p == null ? null : System.Type.GetType (p);
		}
		
		static System.Type lookup_com_baidu_android_pushservice_package (string klass)
		{
			// The table is built only on the first call; every later call finds the field set and
			// reuses it.
			if (package_com_baidu_android_pushservice_mappings == null) {
				package_com_baidu_android_pushservice_mappings = new string[] {
					"com/baidu/android/pushservice/BasicPushNotificationBuilder:Baidu.Android.PushService.BasicPushNotificationBuilder",
					"com/baidu/android/pushservice/CommandService:Baidu.Android.PushService.CommandService",
					"com/baidu/android/pushservice/CustomPushNotificationBuilder:Baidu.Android.PushService.CustomPushNotificationBuilder",
					"com/baidu/android/pushservice/PushConstants:Baidu.Android.PushService.PushConstants",
					"com/baidu/android/pushservice/PushInfoProvider:Baidu.Android.PushService.PushInfoProvider",
					"com/baidu/android/pushservice/PushManager:Baidu.Android.PushService.PushManager",
					"com/baidu/android/pushservice/PushMessageReceiver:Baidu.Android.PushService.PushMessageReceiver",
					"com/baidu/android/pushservice/PushNotificationBuilder:Baidu.Android.PushService.PushNotificationBuilder",
					"com/baidu/android/pushservice/PushService:Baidu.Android.PushService.PushService",
					"com/baidu/android/pushservice/PushServiceReceiver:Baidu.Android.PushService.PushServiceReceiver",
					"com/baidu/android/pushservice/PushSettings:Baidu.Android.PushService.PushSettings",
					"com/baidu/android/pushservice/RegistrationReceiver:Baidu.Android.PushService.RegistrationReceiver",
					"com/baidu/android/pushservice/SDcardRemovedReceiver:Baidu.Android.PushService.SDcardRemovedReceiver",
				};
			}
			// For example, "com/baidu/android/pushservice/PushConstants" matches the entry that
			// maps to "Baidu.Android.PushService.PushConstants", and that type is returned.
			return Lookup (package_com_baidu_android_pushservice_mappings, klass);
		}

		static System.Type lookup_com_baidu_android_pushservice_job_package (string klass)
		{
			if (package_com_baidu_android_pushservice_job_mappings == null) {
				package_com_baidu_android_pushservice_job_mappings = new string[] {
					"com/baidu/android/pushservice/job/PushJobService:Baidu.Android.PushService.Job.PushJobService",
				};
			}
			// The job package table has a single entry, so any other class name in that package
			// resolves to null.
			return Lookup (package_com_baidu_android_pushservice_job_mappings, klass);
		}

		static System.Type lookup_com_baidu_android_pushservice_message_package (string klass)
		{
			if (package_com_baidu_android_pushservice_message_mappings == null) {
				package_com_baidu_android_pushservice_message_mappings = new string[] {
					"com/baidu/android/pushservice/message/PublicMsg:Baidu.Android.PushService.Message.PublicMsg",
				};
			}
			// The message package table works the same way, with one entry for PublicMsg.
			return Lookup (package_com_baidu_android_pushservice_message_mappings, klass);
		}

		static System.Type lookup_com_baidu_android_pushservice_richmedia_package (string klass)
		{
			if (package_com_baidu_android_pushservice_richmedia_mappings == null) {
				package_com_baidu_android_pushservice_richmedia_mappings = new string[] {
					"com/baidu/android/pushservice/richmedia/MediaListActivity:Baidu.Android.PushService.RichMedia.MediaListActivity",
					"com/baidu/android/pushservice/richmedia/MediaViewActivity:Baidu.Android.PushService.RichMedia.MediaViewActivity",
				};
			}
			// The richmedia table lists two activity classes; names outside that list return null.
			return Lookup (package_com_baidu_android_pushservice_richmedia_mappings, klass);
		}
	}
}
