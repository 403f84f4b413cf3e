/*
 * Home screen as a bottom-tabbed page that ties its tabs to the app's message bus. "Home",
 * "Message" and "Class" messages from content pages select the matching tab. Selecting certain
 * tabs broadcasts a message so other code can load that tab's data. Each time the page appears it
 * sends "PreventLandscape".
 */
namespace CyvaZa.Views
{
  
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
    using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
    using Xamarin.Forms.Xaml;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedHomePage : Xamarin.Forms.TabbedPage
    {
        public TabbedHomePage()
        {
            // Builds the XAML-defined tabs; the tab fields used below are assigned here.
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Tab bar placement is set per platform; other platforms keep their default.
            On<Windows>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.WindowsSpecific.ToolbarPlacement.Bottom);
           this.On<Android>().SetToolbarPlacement(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.ToolbarPlacement.Bottom);
            //Subscribe to the home message and switch to the home page when triggered
 MessagingCenter.Subscribe<ContentPage>(this, "Home",
                delegate (ContentPage sender)
                {
                    this.CurrentPage = HomeButtonTab;
                });
            MessagingCenter.Subscribe<ContentPage>(this, "Message",
                delegate (ContentPage sender)
                {
                    this.CurrentPage = MessagingButtonTab;
                });
            MessagingCenter.Subscribe<ContentPage>(this, "Class",
                delegate (ContentPage sender)
                {
                    this.CurrentPage = ClassButtonTab;
                });
            CurrentPageChanged += PageChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, "PreventLandscape");
        }

        /// <summary>
        /// Sends with sender type TabbedPage, so the ContentPage-typed "Home" subscription in the
        /// constructor does not receive this page's own "Home" message. Tabs not listed, such as
        /// the messaging tab, send nothing.
        /// </summary>
        private void PageChanged(object sender, System.EventArgs e)
        {
            if(CurrentPage == ClassButtonTab)
            {
                MessagingCenter.Send<Xamarin.Forms.TabbedPage>(this, "LoadSchedule");
            }
            else if(CurrentPage == ContentButtonTab)
            {
                MessagingCenter.Send<Xamarin.Forms.TabbedPage>(this, "Course");
            }
            else if(CurrentPage == MenuButtonTab)
            {
                MessagingCenter.Send<Xamarin.Forms.TabbedPage>(this, "MenuLoad");
            }
            else if(CurrentPage == HomeButtonTab)
            {
                MessagingCenter.Send<Xamarin.Forms.TabbedPage>(this, "Home");
            }
        }
    }
}
