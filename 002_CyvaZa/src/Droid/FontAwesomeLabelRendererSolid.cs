/*
 * Android renderer for FontAwesomeLabelSolid that loads the solid font file from the app assets on
 * first attach and applies it to the native button control.
 */
using Android.Widget;
using CyvaZa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CyvaZa.UserControls.FontAwesomeLabelSolid), typeof(CyvaZa.Droid.FontAwesomeLabelRendererSolid))]

namespace CyvaZa.Droid
{
    public class FontAwesomeLabelRendererSolid : ButtonRenderer
    {
        public FontAwesomeLabelRendererSolid(Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement == null)
            {
              // This is the same asset that FontAwesomeLabelRenderer picks for the solid family.
              Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "fa-solid-900.otf");
            }
        }
    }
}
