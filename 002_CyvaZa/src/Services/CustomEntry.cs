using Xamarin.Forms;

namespace CyvaZa.Services
{
    public class CustomEntry : Entry
    {
        /// <summary>
        /// When unset, the border is Color.Default with zero width, and the corner radius and
        /// padding are zero.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Default);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(float), typeof(CustomEntry), 0f);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CustomEntry), 0d);

        public static readonly BindableProperty TextPaddingProperty =
            BindableProperty.Create(nameof(TextPadding), typeof(double), typeof(CustomEntry), 0d);

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// Typed float, unlike the double radius and padding, so the default is 0f and the getter
        /// casts to float.
        /// </summary>
        public float BorderWidth
        {
            get => (float)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double TextPadding
        {
            get => (double)GetValue(TextPaddingProperty);
            set => SetValue(TextPaddingProperty, value);
        }
    }
}
