// Stand-in for Mono.Android's application model (Android.App, Content, PM, Res, OS, Provider, Net, Util, Webkit): the members this app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public enum StartCommandResult { NotSticky = 2 }

    [Flags]
    public enum StartCommandFlags { Redelivery = 1 }

    public class Service : Context
    {
        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.NotSticky;
    }

    public class Activity : Context
    {
        static readonly List<Activity> task = new List<Activity>();
        int contentView;

        public static Activity Current => task.LastOrDefault();

        public ScreenOrientation RequestedOrientation { get; set; }

        public bool IsFinishing { get; private set; }

        internal void Launch()
        {
            if (Current?.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                Current.Finish();
            task.Add(this);
            OnCreate(null);
            OnResume();
        }

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnResume() { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>
        /// The request code is dropped and no result ever reaches OnActivityResult, whereas Android
        /// launches the matching activity and later delivers its result with this code.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode) => StartActivity(intent);

        public virtual void OnBackPressed() => Finish();

        public void SetContentView(int layoutResID)
        {
            // Only the id is stored here and no layout is inflated, unlike Android.
            contentView = layoutResID;
        }

        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
                action();
            else
                Looper.MainLooper.Post(action);
        }

        public void Finish()
        {
            IsFinishing = true;
            task.Remove(this);
        }

        public void FinishAffinity()
        {
            foreach (var activity in task.ToArray())
                activity.Finish();
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }
}

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        static readonly PackageManager packageManager = new PackageManager();

        public PackageManager PackageManager => packageManager;

        public string PackageName => packageManager.PackageName;

        public AssetManager Assets { get; } = new AssetManager();

        public Resources Resources { get; } = new Resources();

        /// <summary>
        /// Only "power" gives a manager and every other name gives null, whereas Android returns
        /// the matching system manager for each known service name.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == "power" ? new PowerManager() : null;

        public void StartActivity(Intent intent)
        {
            // Only VIEW intents for http, https or mailto resolve, and any other intent throws
            // ActivityNotFoundException. A resolved intent only shows a notice and does not open
            // another app.
            if (packageManager.ResolveActivity(intent, 0) == null)
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            SystemNotices.Show((intent.Data.ToString().StartsWith("mailto:") ? "Mail app opens " : "Browser opens ") + intent.Data);
        }

        public void StartActivity(Type type)
        {
            ((Android.App.Activity)Activator.CreateInstance(type)).Launch();
        }

        static readonly Dictionary<Type, Android.App.Service> services = new Dictionary<Type, Android.App.Service>();
        static int startId;

        public void StartService(Intent intent)
        {
            foreach (var type in packageManager.Components("service", intent.Action))
            {
                if (!services.TryGetValue(type, out var service))
                    services[type] = service = (Android.App.Service)Activator.CreateInstance(type);
                var id = ++startId;
                Looper.MainLooper.Post(() => service.OnStartCommand(intent, 0, id));
            }
        }

        public void SendBroadcast(Intent intent)
        {
            foreach (var type in packageManager.Components("receiver", intent.Action))
                Looper.MainLooper.Post(() => ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(this, intent));
        }
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2, NewTask = 0x10000000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        ActivityFlags flags;

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) : this(action) { Data = uri; }

        public string Action { get; }

        public Android.Net.Uri Data { get; }

        public Intent PutExtra(string name, IParcelable value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out var value) ? value as string : null;

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var value) && value is int i ? i : defaultValue;

        public Intent AddFlags(ActivityFlags flags)
        {
            this.flags |= flags;
            return this;
        }

        public override string ToString() => "Intent { act=" + Action + (Data == null ? "" : " dat=" + Data) + " }";
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public BroadcastReceiver() { }

        protected BroadcastReceiver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute { }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { MetaData = 128 }

    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Bundle MetaData { get; set; }
    }

    public class ResolveInfo : Java.Lang.Object { }

    public class PackageManager : Java.Lang.Object
    {
        static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        readonly XElement manifest = File.Exists(ManifestPath) ? XElement.Load(ManifestPath) : new XElement("manifest");

        static string ManifestPath => Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");

        internal string PackageName => (string)manifest.Attribute("package");

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => new PackageInfo
        {
            VersionName = (string)manifest.Attribute(android + "versionName"),
            VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 0
        };

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags)
        {
            var metaData = new Bundle();
            foreach (var item in manifest.Elements("application").Elements("meta-data"))
                metaData.values[(string)item.Attribute(android + "name")] = (string)item.Attribute(android + "value");
            return new ApplicationInfo { MetaData = flags.HasFlag(PackageInfoFlags.MetaData) ? metaData : null };
        }

        internal IEnumerable<Type> Components(string kind, string action) =>
            from component in manifest.Elements("application").Elements(kind)
            where component.Elements("intent-filter").Elements("action").Any(a => (string)a.Attribute(android + "name") == action)
            select AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)component.Attribute(android + "name"))).First(t => t != null);

        public ResolveInfo ResolveActivity(Intent intent, PackageInfoFlags flags) =>
            intent.Action == Intent.ActionView && new[] { "http:", "https:", "mailto:" }.Any(s => intent.Data?.ToString().StartsWith(s) == true) ? new ResolveInfo() : null;
    }
}

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        internal bool Exists(string path) => File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", path));
    }

    public class Resources : Java.Lang.Object
    {
        /// <summary>
        /// The density is fixed at 2 here, so 10 dp becomes 20 px through
        /// TypedValue.ApplyDimension; a real phone reports its own density.
        /// </summary>
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics { Density = 2f };
    }
}

namespace Android.OS
{
    public interface IParcelable { }

    public sealed class Bundle : Java.Lang.Object
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public string GetString(string key) => values.TryGetValue(key, out var value) ? value as string : null;
    }

    public enum WakeLockFlags { Partial = 1 }

    public sealed class PowerManager : Java.Lang.Object
    {
        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag) => new WakeLock();

        public sealed class WakeLock : Java.Lang.Object
        {
            bool held;

            public void Acquire() { held = true; }

            public void Release() { held = false; }
        }
    }

    public sealed class StrictMode : Java.Lang.Object
    {
        static VmPolicy vmPolicy;

        /// <summary>
        /// The policy is only stored and nothing checks it, unlike Android, which enforces it.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { vmPolicy = policy; }

        public sealed class VmPolicy : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }

    public class Environment : Java.Lang.Object
    {
        public const string DirectoryPictures = "Pictures";

        /// <summary>
        /// This points under the app's base directory rather than at shared external storage.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(AppContext.BaseDirectory, "sdcard", type));
    }
}

namespace Android.Provider
{
    public sealed class MediaStore : Java.Lang.Object
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;

        Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.Path);

        public override string ToString() => text;
    }
}

namespace Android.Util
{
    public enum ComplexUnitType { Dip = 1 }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density;
    }

    public class TypedValue : Java.Lang.Object
    {
        public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics) =>
            unit == ComplexUnitType.Dip ? value * metrics.Density : value;
    }

    public static class Log
    {
        /// <summary>
        /// Messages go to standard error rather than to logcat.
        /// </summary>
        public static void Error(string tag, string msg) => Console.Error.WriteLine("E/" + tag + ": " + msg);

        public static void Info(string tag, string msg) => Console.Error.WriteLine("I/" + tag + ": " + msg);
    }
}

namespace Android.Webkit
{
    internal sealed class WebView { }
}
