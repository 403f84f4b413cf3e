/*
 * A Button stripped to bare text: transparent background and border, zero margin, padding and
 * border width, and Android default padding and shadow turned off.
 */
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
	public class TextButton : Button
	{
		public TextButton()
		{
			BackgroundColor = Color.Transparent;
			BorderColor = Color.Transparent;
			Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Button.SetUseDefaultPadding(this, false);
			Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Button.SetUseDefaultShadow(this, false);
			Margin = 0;
			BorderWidth = 0;
			Padding = 0;
		}
	}
}
