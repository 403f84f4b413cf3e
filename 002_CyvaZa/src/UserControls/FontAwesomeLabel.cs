using Xamarin.Forms;

namespace CyvaZa.UserControls
{
    /// <summary>
    /// A Button, despite the name, so icons can take taps; the font name must match the family
    /// registered in the app.
    /// </summary>
    public class FontAwesomeLabelSolid : Button
    {
        public FontAwesomeLabelSolid()
        {
            // Set per instance; the static Typeface property is not read here.
            FontFamily = FontAwesomeNameSolid;
        }
        public static string Typeface
        {
            get; internal set;
        }

        public static readonly string FontAwesomeNameSolid = "FontAwesome5Pro-Solid";
    }

    public class FontAwesomeLabelLight : Button
    {
        public FontAwesomeLabelLight()
        {
            FontFamily = FontAwesomeNameLight;
        }

        public static string Typeface
        {
            get; internal set;
        }

        public static readonly string FontAwesomeNameLight = "FontAwesome5Pro-Light";
    }

    public class FontAwesomeLabelRegular : Button
    {
        public FontAwesomeLabelRegular()
        {
            FontFamily = FontAwesomeNameRegular;
        }

        public static string Typeface
        {
            get; internal set;
        }

        public static readonly string FontAwesomeNameRegular = "FontAwesome5Pro-Regular";
    }
}
