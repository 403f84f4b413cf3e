/*
 * Xamarin.Forms page whose content comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class IELTSPracticeTest : ContentPage
	{
		public IELTSPracticeTest()
		{
			// Builds the XAML-declared controls.
			InitializeComponent();
		}
	}
}
