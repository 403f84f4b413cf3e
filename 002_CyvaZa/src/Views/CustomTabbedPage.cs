/*
 * A tabbed page that hides the navigation bar when shown inside a NavigationPage.
 */
using Xamarin.Forms;

namespace CyvaZa.Views
{
    public class CustomTabbedPage : TabbedPage
    {
        public CustomTabbedPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
