/*
 * Code-behind for a modal page whose BackToRoot event handler closes it by popping the modal
 * navigation stack.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentModalPage : BaseContentPage
    {
        public PaymentModalPage()
        {
            InitializeComponent();
        }

        public async void BackToRoot(object sender, EventArgs e)
        {
            // Removes just the topmost modal page, returning to whatever page opened it.
            await Navigation.PopModalAsync();
        }

    }
}
