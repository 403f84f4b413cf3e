/*
 * Buttons that draw Font Awesome glyphs by setting their font family to a fixed font name. Three
 * fixed-style classes each pick one style in their constructor. FontAwesomeLabel instead picks its
 * style from a string, both when it is built and later through changeType, and getFamily reports
 * the family currently in use.
 */
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
    public class FontAwesomeLabelSolid : Button
    {
        public FontAwesomeLabelSolid()
        {
            FontFamily = FontAwesomeNameSolid;
        }
        public static string Typeface
        {
            get; internal set;
        }

        /// <summary>
        /// The platform resolves this hyphenated name at render time, and it is a different string
        /// from the names FontAwesomeLabel uses.
        /// </summary>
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

    public class FontAwesomeLabel : Button
    {
        public static string Typeface { get; internal set; }

        /// <summary>
        /// These names have no hyphen, and each constructor and changeType of this class chooses
        /// among them.
        /// </summary>
        public static readonly string FontAwesomeNameRegular = "FontAwesome5ProRegular";
        public static readonly string FontAwesomeNameSolid = "FontAwesome5ProSolid";
        public static readonly string FontAwesomeNameLight = "FontAwesome5ProLight";


        public FontAwesomeLabel()
        {
            // The background is made transparent so only the glyph shows, whereas the string
            // constructor keeps the default background.
            this.FontFamily = FontAwesomeNameRegular;
            this.BackgroundColor = Xamarin.Forms.Color.Transparent;
        }
        /// <summary>
        /// Matching is exact and case-sensitive: "solid" and "regular" pick those styles, while
        /// anything else, including null or "Solid", falls through to light.
        /// </summary>
        public FontAwesomeLabel(string type)
        {
            //Set the font family TTF name according to the FontStyle type
            if (type == "solid")
                this.FontFamily = FontAwesomeNameSolid;
            else if (type == "regular")
                this.FontFamily = FontAwesomeNameRegular;
            else
                this.FontFamily = FontAwesomeNameLight;
        }
        public string getFamily()
        {
            return this.FontFamily;
        }
        /// <summary>
        /// This uses the same mapping as the string constructor, so a built control can switch
        /// style; for example, changeType("bold") gives the light family.
        /// </summary>
        public void changeType(string type)
        {
            //Set the font family TTF name according to the FontStyle type
            if (type == "solid")
                this.FontFamily = FontAwesomeNameSolid;
            else if (type == "regular")
                this.FontFamily = FontAwesomeNameRegular;
            else
                this.FontFamily = FontAwesomeNameLight;
        }
    }
}
