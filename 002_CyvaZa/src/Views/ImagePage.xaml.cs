/*
 * Shows a single image, titled by its file name, and reruns a tab bar padding helper whenever the
 * page is resized.
 */
using CyvaZa.Views.Base;
using CyvaZa.Extensions;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagePage : ContentPageBase
	{
		public ImagePage(string uri, string fileName)
		{
			InitializeComponent();

			// The string becomes an ImageSource through the implicit conversion.
			LessonImage.Source = uri;
			Title = fileName;
		}

		protected override void OnSizeAllocated(double width, double height)
		{
			base.OnSizeAllocated(width, height);
			// Runs after the base handler, so the page's own layout has finished before the helper
			// runs.
			this.FixTabBarPaddingsOnIOsForModal();
		}

	}
}
