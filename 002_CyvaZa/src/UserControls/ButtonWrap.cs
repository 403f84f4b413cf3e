/*
 * A Xamarin.Forms Button subclass whose only addition is a parameterless constructor calling the
 * base.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace CyvaZa.UserControls
{
    public class ButtonWrap : Button
    {
        public ButtonWrap()
            : base()
        {
        }
    }
}
