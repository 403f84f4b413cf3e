/*
 * Registers the AppCompat tabbed page renderer for CustomTabbedPage without changing its behavior.
 * The constructor passes the Android context to the base class.
 */
using Android;
using Android.Content;
using Android.Runtime;
using Xamarin.Forms.Platform.Android.AppCompat;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CyvaZa.Views;
using Xamarin.Forms.Platform.Android.FastRenderers;

[assembly: ExportRenderer(typeof(CustomTabbedPage), typeof(CyvaZa.Droid.CustomTabbedPageRenderer))]
namespace CyvaZa.Droid
{
    public class CustomTabbedPageRenderer : Xamarin.Forms.Platform.Android.AppCompat.TabbedPageRenderer
    {
        public CustomTabbedPageRenderer(Context context) : base(context)
        {
        }
    }
}
