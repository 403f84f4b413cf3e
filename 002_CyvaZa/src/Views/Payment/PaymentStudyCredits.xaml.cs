/*
 * Shows the credit products fetched from the API with the account's current balance, and opens a
 * card-entry popup for the product the user taps. Each time the page appears it fetches the
 * product list again and rebuilds the list view. A null response only stops the spinner, so the
 * list and balance shown before stay as they were. The back button pops navigation only when the
 * page sits inside a NavigationPage whose parent is a TabbedPageBase.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using Rg.Plugins.Popup.Services;
using CyvaZa.entity;
using static CyvaZa.entity.BalanceEntity;
using CyvaZa.entity.Payment;
using CyvaZa.net;
using CyvaZa.Services.Api;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views.Payment {
    /// <summary>
    /// PaymentStudyCredits
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentStudyCredits : TabPageBase {
        private readonly IApiClient _apiClient;

        /// <summary>
        /// Holds the latest response and is replaced on every load.
        /// </summary>
        private ProductList _productlist;

        public PaymentStudyCredits(CustomPlan customPlan = null) {
            _apiClient = DependencyService.Get<IApiClient>();
            InitializeComponent();
            HideToolbar();
            Timeline.Items.Add(_.GetString("cred_m_one"));
            Timeline.Items.Add(_.GetString("cred_m_two"));
            // The customPlan argument only sets the back button's label.
            BackButton.Text = customPlan != null ? _.GetString("CourseDetails") : _.GetString("Payments");
        }

        private async Task InitializeControls() {
            IsLoadingIndicator.IsRunning = true;
            var uri = new Uri(UrlConstant.PRODUCT_LIST_URL);
            _productlist = await _apiClient.GetAsync<ProductList>(uri);
            if (_productlist == null) {
                IsLoadingIndicator.IsRunning = false;
                return;
            }
            var productsList = new ObservableCollection<ProductCell>();
            // Each product becomes one cell, and its price text joins the amount and the currency
            // with a space, for example 9.99 and USD give "9.99 USD".
            _productlist.products.ForEach(product => {
                productsList.Add(new ProductCell {
                    Name = product.name,
                    Price = string.Format(product.price + " " + product.currency),
                    Currency = product.currency,
                    ProdId = product.id,
                    Qty = product.credits
                });
            });
            PListView.ItemsSource = productsList;
            TotalCreditsCount.Text = _productlist.account.balance.ToString();
            IsLoadingIndicator.IsRunning = false;
        }

        private async void OnCreditsItemSelected(object sender, ItemTappedEventArgs e) {
            var product = (ProductCell)e.Item;
            // Passes the tapped cell's id, credit count, price text and currency, with the last
            // three arguments left null.
            await PopupNavigation.Instance.PushAsync(new CardAddingPage(product.ProdId, product.Qty, product.Price, product.Currency, null, null, null), true);
        }

        private async void OnBackButtonClicked(object sender, EventArgs e) {
            // If the page is hosted any other way, the click does nothing.
            if (!(Parent is NavigationPage navigationPage)) {
                return;
            }
            if (!(navigationPage.Parent is TabbedPageBase tabbedPage)) {
                return;
            }
            await tabbedPage.Navigation.PopAsync();
        }

        protected override async void OnAppearing() {
            base.OnAppearing();
            await InitializeControls();
        }
    }
}
