using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using CyvaZa.Services;
using CyvaZa.util;
using CyvaZa.Views;
using Plugin.CurrentActivity;
using Xamarin.Forms;
using static CyvaZa.dashboard;

namespace CyvaZa.Droid
{
    /// <summary>
    /// The activity handles size and orientation changes itself, so rotation does not recreate it
    /// or the Forms app it hosts.
    /// </summary>
    [Activity(Label = "CyvaZa", Theme = "@style/MainTheme", ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Platform helpers are initialized before Forms and before LoadApplication, so pages
            // created by App can use them.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            Forms.Init(this, savedInstanceState);

            // Registered before App is constructed, so any page can resolve these services.
            DependencyService.Register<ICloseApplication, CloseApp>();
            DependencyService.Register<IAndroidMethods, AndroidMethods>();
            DependencyService.Register<IAudioPlayerService, AudioService>();
            DependencyService.Register<IAudioRecorder, AudioRecorder>();
            DependencyService.Register<IAppVersion, Version_Android>();
            DependencyService.Register<ICameraProvider, CameraProvider>();
            DependencyService.Register<IStripeServices, StripeServices>();

            // Login and verification pages unlock rotation; login and home pages lock it to
            // portrait.
            MessagingCenter.Subscribe<LoginPage>(this, "AllowLandscape", s => RequestedOrientation = ScreenOrientation.Unspecified);
            MessagingCenter.Subscribe<VerificationPage>(this, "AllowLandscape", s => RequestedOrientation = ScreenOrientation.Unspecified);
            MessagingCenter.Subscribe<LoginPage>(this, "PreventLandscape", s => RequestedOrientation = ScreenOrientation.Portrait);
            MessagingCenter.Subscribe<TabbedHomePage>(this, "PreventLandscape", s => RequestedOrientation = ScreenOrientation.Portrait);

            // Firebase push is used when Google Play services are available; otherwise Baidu push
            // is started.
            if (GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success)
                Firebase.FirebaseApp.InitializeApp(this);
            else
                BaiduPushReceiver.InitializeBaiduPushManager();
            LoadApplication(new App());
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every activity result is forwarded, whatever its request code.
            CameraProvider.OnResult(resultCode);
        }
    }
}
