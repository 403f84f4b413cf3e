/*
 * Android renderer for CustomEntry that draws a border background from the entry's border and
 * corner properties, and adds extra left padding for the text. The background is built on first
 * attachment. It is rebuilt whenever one of the four properties that affect it changes. The owned
 * BorderRenderer is disposed on rebuild and when the renderer is disposed.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using System.ComponentModel;
using CyvaZa.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomEntry), typeof(CyvaZa.Droid.CustomEntryRenderer))]
namespace CyvaZa.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        private const GravityFlags DefaultGravity = GravityFlags.CenterVertical;

        BorderRenderer _renderer;

        public CustomEntryRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            // Setup runs only when an element is attached for the first time, not when one element
            // replaces another.
            if (e.OldElement != null || Element == null)
                return;

            Control.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;

            CustomEntry entryEx = (CustomEntry)Element;
            UpdateBackground(entryEx);
            // The padding is in dp and is added to the native left padding. Top, right and bottom
            // padding are set to 0. At a density of 2, a TextPadding of 10 adds 20 px.
            int paddingInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, (float)entryEx.TextPadding, base.Context.Resources.DisplayMetrics);
            Control.SetPadding(Control.PaddingLeft + paddingInPx, 0, 0, 0);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element == null)
            {
                return;
            }

            var entryEx = (CustomEntry)Element;
            // Only border width, border color, corner radius and background color affect the
            // drawable, so other property changes skip the rebuild.
            if (e.PropertyName == CustomEntry.BorderWidthProperty.PropertyName || e.PropertyName == CustomEntry.BorderColorProperty.PropertyName || e.PropertyName == CustomEntry.CornerRadiusProperty.PropertyName || e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                UpdateBackground(entryEx);
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (_renderer != null)
                {
                    _renderer.Dispose();
                    _renderer = null;
                }
            }
        }

        void UpdateBackground(CustomEntry entryEx)
        {
            if (_renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }

            // A fresh BorderRenderer is created on each rebuild, and the previous one is disposed
            // just before.
            _renderer = new BorderRenderer();
            Control.Background = _renderer.GetBorderBackground(entryEx.BorderColor, entryEx.BackgroundColor, entryEx.BorderWidth, (float)entryEx.CornerRadius);
        }
    }
}
