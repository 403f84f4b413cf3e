/*
 * Code-behind for a tabbed page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassesTabbedPage : Base.TabbedPageBase
    {
        public ClassesTabbedPage()
        {
            // Builds the page's XAML-defined content.
            InitializeComponent();
        }
    }
}
