/*
 * Shows a popup that the back button and background taps cannot close; tapped links open host
 * pages in the browser, and tapping a frame broadcasts a yes/no choice before closing all popups.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.net;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TOSPopup : PopupPage
    {
        public TOSPopup()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        public void ClickCommand(object sender, EventArgs e)
        {
            // The cast requires a tap gesture; the parameter is appended to the host URL as a
            // path.
            var param = ((TappedEventArgs) e).Parameter;
            var str = param.ToString();
            Browser.OpenAsync(UrlConstant.HOST + str);
        }

        public async void TappedLabel(object sender, EventArgs e)
        {
            // Only okFrame yields true; any other tapped element sends false.
            bool yesOrNo = sender == okFrame;
            MessagingCenter.Send(this, "yesOrNo", yesOrNo);
            await PopupNavigation.Instance.PopAllAsync();
        }
    }
}
