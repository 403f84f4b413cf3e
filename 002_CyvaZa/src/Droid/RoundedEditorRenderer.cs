/*
 * Draws RoundedTextEditor on Android as a native editor with a transparent background and a
 * rounded outline stroked on top. On first attach the renderer keeps the element as entryEx, sets
 * gravity and padding, and builds the background. Border, corner and background color changes
 * rebuild that background. Draw paints the base control and then strokes the outline from
 * entryEx's corner radius, border width and border color, so entryEx must be set before the first
 * draw. The renderer owns its BorderRenderer and GradientDrawable and frees them on rebuild and on
 * dispose.
 */
using System;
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
using Android.Graphics;
using Android.OS;
using static Android.Graphics.BlurMaskFilter;
using IWindowManager = Android.Views.IWindowManager;
using static Android.Views.ViewGroup;
using RoundedEditor = CyvaZa.UserControls.RoundedTextEditor;

[assembly: ExportRenderer(typeof(RoundedEditor), typeof(RoundedEditorRenderer))]
namespace CyvaZa.Droid
{

    public class RoundedEditorRenderer : EditorRenderer
    {
        private const GravityFlags DefaultGravity = GravityFlags.CenterVertical;

        private BorderRenderer _renderer;
        private GradientDrawable _gradientBackground;

        /// <summary>
        /// Set on first attach, and null if the element is not a RoundedEditor; Draw reads it on
        /// every frame.
        /// </summary>
        RoundedEditor entryEx;

        public RoundedEditorRenderer(Context context) : base(context)
        {
            AutoPackage = false;
            SetClipChildren(true);
            SetClipToPadding(true);
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // Only the first attach configures the control; when an element replaces an old one,
            // or is removed, nothing is redone.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            Control.Gravity = GravityFlags.CenterVertical;
            // SetPadding takes raw pixels (left 40, others 20), so this padding does not scale
            // with screen density.
            Control.SetPadding(40,20,20,20);
            entryEx = Element as RoundedEditor;
            UpdateBackground();
            

        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (Element == null)
            {
                return;
            }

            if(e.PropertyName == RoundedEditor.BorderWidthProperty.PropertyName||e.PropertyName == RoundedEditor.BorderColorProperty.PropertyName||e.PropertyName == RoundedEditor.BorderRadiusProperty.PropertyName||e.PropertyName == RoundedEditor.CornerRadiusProperty.PropertyName||e.PropertyName==VisualElement.BackgroundColorProperty.PropertyName)
            {
                UpdateBackground();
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
                if (_gradientBackground != null)
                {
                    _gradientBackground.Dispose();
                    _gradientBackground = null;
                }
            }
        }

        private void UpdateBackground()
        {
            // Frees the objects from a previous call first, so repeated property changes do not
            // leave them undisposed.
            if (_renderer != null)
            {
                _renderer.Dispose();
                _renderer = null;
            }

            if (_gradientBackground != null)
            {
                _gradientBackground.Dispose();
                _gradientBackground = null;
            }

            _renderer = new BorderRenderer();

            // Copies the control's current layout params into margin params with 2 px on every
            // side, then applies them to both this renderer and the control.
            var lp = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
            lp.SetMargins(2, 2, 2, 2);
            LayoutParameters = lp;
            _gradientBackground = new GradientDrawable();
            // The fill is transparent, so the visible edge comes only from the outline that Draw
            // strokes.
            _gradientBackground.SetColor((int)Android.Graphics.Color.Transparent);

            Control.Background = _gradientBackground;
            Control.LayoutParameters = lp;




        }
        /// <summary>
        /// Converts dp to pixels with the display density; for example, 10 dp at density 2.0 gives
        /// 20 px.
        /// </summary>
        public static float DpToPixels(Context context, float valueInDp)
        {
            Android.Util.DisplayMetrics metrics = context.Resources.DisplayMetrics;
            return Android.Util.TypedValue.ApplyDimension(global::Android.Util.ComplexUnitType.Dip, valueInDp, metrics);
        }

        public override void Draw(Canvas canvas)
        {
           
                // The base drawing comes first so that the outline is painted over the editor's
                // content.
                base.Draw(canvas);
            SetClipChildren(true);
                SetClipToPadding(true);
             
                DrawOutline(canvas, canvas.Width, canvas.Height, (float)entryEx.CornerRadius);
          

            
        }

        private void DrawOutline(Canvas canvas, int width, int height, float cornerRadius)
        {
            SetClipChildren(true);
            SetClipToPadding(true);
            using (var paint = new Paint { AntiAlias = true })
            using (var path = new Android.Graphics.Path())
            using (var direction = Android.Graphics.Path.Direction.Cw)
            using (var style = Paint.Style.Stroke)
            using (var rectangle = new RectF(0, 0, width, height))
            {
                // The corner radius is given in dp and converted to pixels here, and the rectangle
                // spans the whole canvas.
                float radiusPx = Context.ToPixels(cornerRadius);
                path.AddRoundRect(rectangle, radiusPx, radiusPx, direction);
                // The stroke is centred on the path, which runs along the canvas edge, so half its
                // width lies outside the canvas. For example, BorderWidth 2 gives a 6 px stroke
                // with about 3 px inside.
                paint.StrokeWidth = entryEx.BorderWidth*3;
                paint.SetStyle(style);
                paint.Color = entryEx.BorderColor.ToAndroid();
                Console.WriteLine(paint.StrokeWidth);
                canvas.DrawPath(path, paint);
            }
            
            
        }
    }
}
