/*
 * Shows five welcome images in a carousel on a page without a navigation bar, and pops the top
 * modal page when the button handler runs. The image list is rebuilt when the page appears and
 * again on every size allocation, each item's height being the page height minus 30, and each
 * rebuild replaces the carousel's item source.
 */
using System;
using System.Collections.ObjectModel;
using Plugin.CurrentActivity;
using CyvaZa.UserControls;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Page = Xamarin.Forms.Page;

namespace CyvaZa.Views
{
    public sealed partial class WelcomePage : BaseContentPage
    {
        private ObservableCollection<object> list;

        public WelcomePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        public void ButtonPressed(object sender, EventArgs e)
        {
            Navigation.PopModalAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Height reads -1 before the first layout, which gives items a height of -31; the
            // rebuild in OnSizeAllocated then corrects it.
            list = new ObservableCollection<object>
            {
                new {Image = "Welcome1.png", Height = Height - 30},
                new {Image = "Welcome2.png", Height = Height - 30},
                new {Image = "Welcome3.png", Height = Height - 30},
                new {Image = "Welcome4.png", Height = Height - 30},
                new {Image = "Welcome5.png", Height = Height - 30}
            };
            Carousel.ItemsSource = list;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Uses the new height argument, so a page height of 800 gives each item a height of
            // 770.
            list = new ObservableCollection<object>
            {
                new {Image = "Welcome1.png", Height = height - 30},
                new {Image = "Welcome2.png", Height = height - 30},
                new {Image = "Welcome3.png", Height = height - 30},
                new {Image = "Welcome4.png", Height = height - 30},
                new {Image = "Welcome5.png", Height = height - 30}
            };
            Carousel.ItemsSource = list;
        }
    }
}
