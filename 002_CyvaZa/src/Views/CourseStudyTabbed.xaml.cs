/*
 * Code-behind for a tabbed page whose content is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;

namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CourseStudyTabbed : TabbedPageBase
	{
		public CourseStudyTabbed ()
		{
			// Loads the page's XAML-declared children.
			InitializeComponent ();
        }
	}
}
