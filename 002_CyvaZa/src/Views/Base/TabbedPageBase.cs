/*
 * Tabbed page with no navigation bar, exposing an UnderlineColor that defaults to the TBSeaBlue
 * application resource, read once at type initialization.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyvaZa.Views.Base
{
    public class TabbedPageBase : TabbedPage
    {
        private static readonly Color DefaultUnderlineColor = (Color)Application.Current.Resources["TBSeaBlue"];

        public Color UnderlineColor { get; set; } = DefaultUnderlineColor;

        protected TabbedPageBase()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
