/*
 * Base for pages shown inside tabs: it sets the background and, after each size allocation,
 * applies a tab-bar padding adjustment on top of the base page's.
 */
using CyvaZa.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyvaZa.Views.Base
{
    public class TabPageBase : ContentPageBase
    {
        /// <summary>
        /// Read once at type initialization, so the TBBlue resource must exist before the first tab
        /// page is created.
        /// </summary>
        private static readonly Color DefaultBackgroundColor = (Color)Application.Current.Resources["TBBlue"];

        protected TabPageBase()
        {
            BackgroundColor = DefaultBackgroundColor;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            this.FixTabBarPaddingsOnIOs();
        }
    }
}
