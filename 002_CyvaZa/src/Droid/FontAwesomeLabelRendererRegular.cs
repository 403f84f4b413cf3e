/*
 * Android renderer for FontAwesomeLabelRegular, bound by the assembly attribute, that sets the
 * native button's typeface to the regular font asset once, on first attach.
 */
using Android.Widget;
using CyvaZa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CyvaZa.UserControls.FontAwesomeLabelRegular), typeof(CyvaZa.Droid.FontAwesomeLabelRendererRegular))]

namespace CyvaZa.Droid
{
    public class FontAwesomeLabelRendererRegular : ButtonRenderer
    {
        public FontAwesomeLabelRendererRegular(Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            // A null OldElement marks first attach; on a reused renderer the typeface is already
            // set and is not reloaded.
            if (e.OldElement == null)
            {
              Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "fa-regular-400.otf");
            }
        }
    }
}
