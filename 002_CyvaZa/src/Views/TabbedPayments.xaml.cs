/*
 * Builds a tabbed page with a payment tab, then a subscriptions tab, and keeps the caller's
 * string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPayments : TabbedPage
    {
        readonly string Actorigin;
        public TabbedPayments(string actorign)
        {
            InitializeComponent();
            Actorigin = actorign;
            // Tabs follow any declared in XAML, in the order they are added.
            Children.Add(new Views.Payment.PaymentTabbedPage());
            Children.Add(new SubscriptionPayments
            {
                Title = "Subscriptions"
            });
        }
    }
}
