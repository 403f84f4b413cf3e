// Stand-in for Mono.Android's drawing and view types (Android.Graphics, Drawables, Views, Widget): they keep what the renderers set.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb) { this.argb = argb; }

        public static Color Transparent => new Color(0);

        public static implicit operator int(Color color) => color.argb;

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string asset) { Asset = asset; }

        public string Asset { get; }

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public sealed class RectF : Java.Lang.Object
    {
        public float Left, Top, Right, Bottom;

        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public class Path : Java.Lang.Object
    {
        RectF rect;
        float rx, ry;

        public void Reset() { rect = null; }

        public void Close() { }

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
            this.rect = rect;
            this.rx = rx;
            this.ry = ry;
        }

        public sealed class Direction : Java.Lang.Object
        {
            public static Direction Cw => new Direction();
        }
    }

    public class Paint : Java.Lang.Object
    {
        Style style;

        public bool AntiAlias { get; set; }
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }

        public void SetStyle(Style style) { this.style = style; }

        public sealed class Style : Java.Lang.Object
        {
            public static Style Stroke => new Style();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        int saveCount;

        public int Width { get; }
        public int Height { get; }

        public int Save() => ++saveCount;

        public void Restore() { saveCount--; }

        public bool ClipPath(Path path) => true;

        public void DrawPath(Path path, Paint paint) { }
    }

    public sealed class BlurMaskFilter : Java.Lang.Object { }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object { }

    public class GradientDrawable : Drawable
    {
        int color, strokeWidth, strokeColor;
        float cornerRadius;

        public void SetColor(int argb) { color = argb; }

        public void SetCornerRadius(float radius) { cornerRadius = radius; }

        public void SetStroke(int width, int color)
        {
            strokeWidth = width;
            strokeColor = color;
        }
    }
}

namespace Android.Views
{
    [Flags]
    public enum GravityFlags { Left = 3, CenterVertical = 16 }

    public interface IWindowManager { }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams();

        public Drawable Background { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public virtual void Draw(Canvas canvas) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
    }

    public class ViewGroup : View
    {
        bool clipChildren = true, clipToPadding = true;

        public ViewGroup(Context context) : base(context) { }

        public void SetClipChildren(bool clipChildren) { this.clipChildren = clipChildren; }

        public void SetClipToPadding(bool clipToPadding) { this.clipToPadding = clipToPadding; }

        public class LayoutParams : Java.Lang.Object { }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;

            public MarginLayoutParams(LayoutParams source) { }

            public void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left;
                TopMargin = top;
                RightMargin = right;
                BottomMargin = bottom;
            }
        }
    }
}

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public Typeface Typeface { get; set; }

        public GravityFlags Gravity { get; set; }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }
}
