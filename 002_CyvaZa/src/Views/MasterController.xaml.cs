/*
 * Builds a master-detail page from its compiled XAML and hides the navigation bar a parent
 * navigation page would show.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterController : MasterDetailPage
    {
        public MasterController()
        {
            InitializeComponent();

            // This only has an effect when the page is hosted inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
