/*
 * Gives FontAwesomeLabel its icon font on Android. The assembly attribute binds this renderer to
 * that control, and when the renderer first gets an element it reads the label's family string and
 * loads the matching .otf file from the app's assets as the native button's typeface.
 */
using Android.Widget;
using CyvaZa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CyvaZa.UserControls.FontAwesomeLabel), typeof(CyvaZa.Droid.FontAwesomeLabelRenderer))]

namespace CyvaZa.Droid
{
    /// <summary>
    /// Renders FontAwesomeLabel, whose family string picks the font file.
    /// </summary>
    public class FontAwesomeLabelRenderer : ButtonRenderer
    {
        public FontAwesomeLabelRenderer(Android.Content.Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Button> e)
        {
            base.OnElementChanged(e);
            // OldElement is null only on first attach, so the font is chosen once per renderer.
            // OnElementPropertyChanged is not overridden, so a later family change does not reload
            // it.
            if (e.OldElement == null)
            {
                // The solid and regular families map to their own files; any other value falls
                // back to the light font.
                if (((CyvaZa.UserControls.FontAwesomeLabel)e.NewElement).getFamily() == CyvaZa.UserControls.FontAwesomeLabel.FontAwesomeNameSolid)
                {
                    Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "fa-solid-900.otf");
                }
                else if (((CyvaZa.UserControls.FontAwesomeLabel)e.NewElement).getFamily() == CyvaZa.UserControls.FontAwesomeLabel.FontAwesomeNameRegular)
                {
                    Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "fa-regular-400.otf");
                }
                else
                {
                    Control.Typeface = Android.Graphics.Typeface.CreateFromAsset(Context.Assets, "fa-light-300.otf");
                }

            }
        }
    }
}
