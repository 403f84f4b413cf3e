/*
 * Renders every BoxView in the app with its drawing clipped to a rounded rectangle. The corner
 * radius is 16 dp converted to pixels for the display. OnSizeChanged rebuilds the clip path for
 * the new size, and Draw applies that path around the base drawing.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BoxView), typeof(CyvaZa.Droid.CircleViewRenderer))]
namespace CyvaZa.Droid
{
    public class CircleViewRenderer : BoxRenderer
    {
        private RectF _bounds;
        private float _cornerRadius;
        private Path _path;

        public CircleViewRenderer(Context context) : base(context)
        {
        }

        public static void Initialize()
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<BoxView> e)
        {
            base.OnElementChanged(e);

            if (Element == null)
                return;

            // radius of the rectangle's corners
            _cornerRadius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 16f, Context.Resources.DisplayMetrics);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // Bounds change when the width or the height changes.
            if (w != oldw || h != oldh) _bounds = new RectF(0f, 0f, w, h);

            _path = new Path();

            _path.Reset();

            _path.AddRoundRect(_bounds, _cornerRadius, _cornerRadius, Path.Direction.Cw);
            _path.Close();
        }

        public override void Draw(Canvas canvas)
        {
            // Save and Restore keep the clip confined to this view's drawing.
            canvas.Save();

            canvas.ClipPath(_path);

            base.Draw(canvas);
            canvas.Restore();

        }
    }
}
