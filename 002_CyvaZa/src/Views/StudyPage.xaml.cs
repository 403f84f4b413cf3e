/*
 * Hides the toolbar once the XAML is built, then on a click from a Grid pushes a dashboard page
 * onto the navigation stack, passing that grid's AutomationId.
 */
using System;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StudyPage : TabPageBase
    {
        public StudyPage()
        {
            InitializeComponent();
            HideToolbar();
        }

        private async void OnAnyButtonClicked(object sender, EventArgs e)
        {
            Grid grid = sender as Grid;
            // Any sender that is not a Grid is ignored, so nothing is pushed.
            if (grid == null)
            {
                return;
            }
            string automationId = grid.AutomationId;
            await Navigation.PushAsync(new dashboard(automationId));
        }
    }
}
