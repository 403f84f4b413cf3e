/*
 * Builds a GradientDrawable used as a view background from a border color, a background color, a
 * border width and a corner radius. Only one drawable is kept per instance. Each new request and
 * Dispose release the previous one.
 */
using Android.Content.Res;
using Android.Graphics.Drawables;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace CyvaZa.Droid
{
    public sealed class BorderRenderer : IDisposable
    {
        GradientDrawable _background;

        public void Dispose()
        {
            Dispose(true);
        }

        public void Dispose(bool disposing)
        {
            if (disposing && _background != null)
            {
                _background.Dispose();
                _background = null;
            }
        }

        public Drawable GetBorderBackground(Color borderColor, Color backgroundColor,
            float borderWidth, float borderRadius)
        {
            if (_background != null)
            {
                _background.Dispose();
                _background = null;
            }

            // Negative sizes become 0, and Color.Default becomes Transparent, so unset values draw
            // no border and no fill.
            borderWidth = borderWidth > 0 ? borderWidth : 0;
            borderRadius = borderRadius > 0 ? borderRadius : 0;
            borderColor = borderColor != Color.Default ? borderColor : Color.Transparent;
            backgroundColor = backgroundColor != Color.Default ? backgroundColor : Color.Transparent;

            // Width and radius are given in density-independent units. At a density of 3, a width
            // of 1 becomes 3 px and a radius of 8 becomes 24 px.
            var borderWidthInPixels = Android.App.Application.Context.ToPixels(borderWidth);
            var borderRadiusInPixels = Android.App.Application.Context.ToPixels(borderRadius);

            _background = new GradientDrawable();

            _background.SetColor(backgroundColor.ToAndroid());

            if (borderRadiusInPixels > 0)
            {
                _background.SetCornerRadius(borderRadiusInPixels);
            }

            if (borderColor != Color.Transparent && borderWidthInPixels > 0)
            {
                // A stroke is drawn only for a visible color and a positive width. The pixel width
                // is truncated, so 1.5 px becomes 1.
                _background.SetStroke((int)borderWidthInPixels, borderColor.ToAndroid());
            }

            return _background;
        }
    }
}
