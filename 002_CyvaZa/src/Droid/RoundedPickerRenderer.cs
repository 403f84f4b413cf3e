/*
 * Draws RoundedPicker on Android with a rounded, bordered background that BorderRenderer builds
 * from the element's border color, background color, border width and corner radius. First attach
 * also centers the text vertically and adds the element's TextPadding to the left padding. Later
 * changes to the border, corner or background color properties rebuild only the background. The
 * renderer owns the current BorderRenderer and disposes it on each rebuild and on dispose.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using CyvaZa.Droid;
using CyvaZa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Internals;
using Color = Xamarin.Forms.Color;
using AndroidColor = Android.Graphics.Color;
using Android.Runtime;

[assembly: ExportRenderer(typeof(RoundedPicker), typeof(RoundedPickerRenderer))]
namespace CyvaZa.Droid
{
    public class RoundedPickerRenderer : PickerRenderer
    {
        private const GravityFlags DefaultGravity = GravityFlags.CenterVertical;

        private BorderRenderer _renderer;

        public RoundedPickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // Setup runs only on first attach; because the left padding is added to the existing
            // value, repeating it would keep growing the indent.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            Control.Gravity = GravityFlags.CenterVertical;
            RoundedPicker pickerEx = Element as RoundedPicker;
            UpdateBackground(pickerEx);
            // TextPadding is in dp; at density 2.625, 8 dp gives 21 px, and the cast drops any
            // fraction.
            int paddingInPx = (int)global::Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, (float)pickerEx.TextPadding, Context.Resources.DisplayMetrics);
            Control.SetPadding(Control.PaddingLeft + paddingInPx, 0, 0, 0);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element == null)
            {
                return;
            }

            RoundedPicker pickerEx = Element as RoundedPicker;

            // TextPadding is not in this list, so changing it after attach does not move the text.
            if (e.PropertyName == RoundedPicker.BorderWidthProperty.PropertyName ||
                e.PropertyName == RoundedPicker.BorderColorProperty.PropertyName ||
                e.PropertyName == RoundedPicker.CornerRadiusProperty.PropertyName ||
                e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                UpdateBackground(pickerEx);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && _renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }
        }

        private void UpdateBackground(RoundedPicker pickerEx)
        {
            if (_renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }

            _renderer = new BorderRenderer();
            Control.Background = _renderer.GetBorderBackground(pickerEx.BorderColor, pickerEx.BackgroundColor, pickerEx.BorderWidth, (float)pickerEx.CornerRadius);

        }
    }
}
