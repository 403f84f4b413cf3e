using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.Views.Base;

namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CourseSearchPage : ContentPageBase
	{
        /// <summary>
        /// Builds the row template for search results: each row shows only the bound Title,
        /// vertically centred in the full row height.
        /// </summary>
        object LoadDataTemplate()
        {
            DataTemplate template = new DataTemplate(() =>
            {
                Label label = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                // Binds by property name, so the item objects must expose a public Title; without
                // it the row stays blank.
                label.SetBinding(Label.TextProperty, "Title");

                StackLayout layout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        label,
                    }
                };
                
                // ListView rows must be Cells, so the layout is wrapped in a ViewCell.
                ViewCell cell = new ViewCell
                {
                    View = layout
                };
                return cell;
            });
            return template;
        }
    }
}
