/*
 * Adds five bindable styling values to the stock Editor: corner radius, fill colour, border
 * colour, border width and border radius. The class only stores them and does not apply them
 * itself.
 */
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
  public class RoundedTextEditor : Editor
  {
    public double CornerRadius

    {

      get { return (double)GetValue(CornerRadiusProperty); }
      set { SetValue(CornerRadiusProperty, value); }

    }
    /// <summary>
    /// FillColor is a string, not a Color, so whatever reads it has to turn the text into a colour.
    /// </summary>
    public string FillColor

    {

      get { return (string)GetValue(FillColorProperty); }
      set { SetValue(FillColorProperty, value); }

    }
    public Color BorderColor

    {

      get { return (Color)GetValue(BorderColorProperty); }
      set { SetValue(BorderColorProperty, value); }

    }
    public float BorderWidth

    {

      get { return (float)GetValue(BorderWidthProperty); }
      set { SetValue(BorderWidthProperty, value); }

    }
    /// <summary>
    /// BorderRadius is a float that exists alongside the double CornerRadius; the two are stored
    /// separately and neither affects the other.
    /// </summary>
    public float BorderRadius

    {

      get { return (float)GetValue(BorderRadiusProperty); }
      set { SetValue(BorderRadiusProperty, value); }

    }

    /// <summary>
    /// Each default must match the declared type, because the getters cast GetValue directly: 0.0
    /// for double here and 0f for the float properties below.
    /// </summary>
    public static readonly BindableProperty CornerRadiusProperty =
      BindableProperty.Create("CornerRadius", typeof(double), typeof(RoundedTextEditor), 0.0);

    public static readonly BindableProperty FillColorProperty =
      BindableProperty.Create("FillColor", typeof(string), typeof(RoundedTextEditor), null);

    public static readonly BindableProperty BorderColorProperty =
      BindableProperty.Create("BorderColor", typeof(Color), typeof(RoundedTextEditor), Color.Transparent);

    public static readonly BindableProperty BorderWidthProperty =
      BindableProperty.Create("BorderWidth", typeof(float), typeof(RoundedTextEditor), 0f);

    public static readonly BindableProperty BorderRadiusProperty =
        BindableProperty.Create("BorderRadius", typeof(float), typeof(RoundedTextEditor), 0f);
  }
}
