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

        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) =>
            mgr.Exists(path) ? new Typeface(path) : throw new Java.Lang.RuntimeException("Font asset not found " + path);

        public override string ToString() => Asset;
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

        public override string ToString() => Left + "," + Top + "," + Right + "," + Bottom;
    }

    public class Path : Java.Lang.Object
    {
        RectF rect;
        float rx, ry;

        public void Reset() { rect = null; }

        public void Close() { }

        /// <summary>
        /// Each call replaces the one stored rectangle, whereas Android's Path adds a contour per
        /// call; Reset clears it and Close does nothing here.
        /// </summary>
        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
            this.rect = rect ?? throw new NullReferenceException("Attempt to read from field 'float android.graphics.RectF.left' on a null object reference");
            this.rx = rx;
            this.ry = ry;
        }

        public override string ToString() => rect == null ? "empty" : "round " + rect + " r" + rx;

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

        public override string ToString() => "width " + StrokeWidth + " " + Color;

        public sealed class Style : Java.Lang.Object
        {
            public static Style Stroke => new Style();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly System.Collections.Generic.List<string> drawn = new System.Collections.Generic.List<string>();
        int saveCount;

        public Canvas(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        public int Save() => ++saveCount;

        /// <summary>
        /// Only the counter drops and earlier clips stay recorded, whereas Android's Restore undoes
        /// clips made since the matching Save and throws when no Save is left.
        /// </summary>
        public void Restore() { saveCount--; }

        public bool ClipPath(Path path)
        {
            drawn.Add("clip " + (path ?? throw new NullReferenceException("Attempt to invoke virtual method on a null object reference (Path)")));
            return true;
        }

        public void DrawPath(Path path, Paint paint) => drawn.Add("stroke " + path + " " + paint);

        public override string ToString() => string.Join(", ", drawn);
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

        public override string ToString() => "fill " + new Color(color) + (cornerRadius > 0 ? " corner " + cornerRadius : "") + (strokeWidth > 0 ? " border " + strokeWidth + " " + new Color(strokeColor) : "");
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

        public int Width { get; private set; }
        public int Height { get; private set; }

        public void Layout(int l, int t, int r, int b)
        {
            int oldw = Width, oldh = Height;
            Width = r - l;
            Height = b - t;
            if (Width != oldw || Height != oldh)
                OnSizeChanged(Width, Height, oldw, oldh);
        }

        /// <summary>
        /// This is empty here, whereas Android's View.Draw paints the background, the content and
        /// the children.
        /// </summary>
        public virtual void Draw(Canvas canvas) { }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }
    }

    public class ViewGroup : View
    {
        bool clipChildren = true, clipToPadding = true;

        public ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// Both flags are only stored and no drawing here reads them, while on Android they decide
        /// whether children may paint outside their bounds and the padding.
        /// </summary>
        public void SetClipChildren(bool clipChildren) { this.clipChildren = clipChildren; }

        public void SetClipToPadding(bool clipToPadding) { this.clipToPadding = clipToPadding; }

        public class LayoutParams : Java.Lang.Object { }

        public class MarginLayoutParams : LayoutParams
        {
            public int LeftMargin, TopMargin, RightMargin, BottomMargin;

            /// <summary>
            /// The source is ignored here; Android copies its width and height, and margins start
            /// at zero in both.
            /// </summary>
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
