/*
 * Android renderer for FontAwesomeLabelLight that always uses the light font file, loaded from the
 * app assets onto the native button when the renderer first gets an element.
 */
using Android.Widget;
using CyvaZa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CyvaZa.UserControls.FontAwesomeLabelLight), typeof(CyvaZa.Droid.FontAwesomeLabelRendererLight))]

namespace CyvaZa.Droid
{
    public class FontAwesomeLabelRendererLight : ButtonRenderer
    {
        public FontAwesomeLabelRendererLight(Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            // The base call sets up the native Control, so it must run before Control is used
            // below.
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
              // Loaded only on first attach.
              Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "fa-light-300.otf");
            }
        }
    }
}
