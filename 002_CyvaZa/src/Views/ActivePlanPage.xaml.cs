/*
 * Shows the subscriptions returned by an API endpoint, together with the user's remaining tutoring
 * and group-class minutes, and lets the user pay for one of them. Each time the page appears it
 * fetches the subscriptions and turns each one into a display cell with a price, features and a
 * next payment date in the user's time zone. Those cells are bound to the list. A price button in
 * a cell stores that subscription's id in _orderId and asks for Alipay or WeChat. OrderPlacement
 * then posts the order and either opens the returned redirect URL or reports success, before going
 * back to the navigation root.
 */
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Net.Http;
using System.Threading.Tasks;
using static CyvaZa.entity.BalanceEntity;
using CyvaZa.entity.Payment;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.Views.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivePlanPage : ContentPageBase
    {
        /// <summary> API client interface </summary>
        private readonly IApiClient _apiClient;
        /// <summary> Application reference </summary>
        private readonly App _application;
        /// <summary> User info </summary>
        private readonly UserInfo user;
        /// <summary> Subscription List </summary>
        private SubscriptionList _subPlansList;
        /// <summary>
        /// Cells built from the fetched subscriptions and bound to SubPListView, replaced by a new
        /// collection on every successful load.
        /// </summary>
        private ObservableCollection<SubProductCell> _subProductLists;
        /// <summary> Order reponse </summary>
        private PlanOrder _orderResponse;

        /// <summary> The selected order id </summary>
        private int _orderId;

        public ActivePlanPage()
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _application = (App)Application.Current;
            // Blocks until the user is loaded; the same user object is reused on every appearance,
            // so the minute counts come from it as it was at construction.
            user = _application.GetUser().Result;
            InitializeComponent();
            // Added in the constructor rather than in OnAppearing, so the two localized entries
            // appear once per page instance and do not pile up on each return to the page.
            Timeline.Items.Add(_.GetString("active_sub_m_one"));
            Timeline.Items.Add(_.GetString("active_sub_m_two"));
        }

        private async Task InitializeControls()
        {
            IsLoadingIndicator.IsRunning = true;
            await GetSubscriptionList();
            IndMinuteText.Text = user.account.minutes_of_tutoring.ToString();
            GroupMinuteText.Text = user.account.minutes_of_group_class.ToString();
            IsLoadingIndicator.IsRunning = false;
        }

        /// <summary>
        /// Raises the appearing event.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the list and minutes are reloaded when the user comes
            // back to this page.
            await InitializeControls();
        }

        /// <summary>
        /// Gets the subscription list.
        /// </summary>
        /// <returns>The subscription list.</returns>
        private async Task GetSubscriptionList()
        {
            var uri = new Uri(UrlConstant.CURRENTSUBPLANS);
            _subPlansList = await _apiClient.GetAsync<SubscriptionList>(uri);
            // With no subscriptions the list keeps whatever ItemsSource it already had, while
            // InitializeControls still fills in the minute counts.
            if (_subPlansList.Subscriptions == null)
            {
                return;
            }
            _subProductLists = new ObservableCollection<SubProductCell>();
            foreach (var subscription in _subPlansList.Subscriptions)
            {
                _subProductLists.Add(GenerateSubProductCell(subscription));
            }
            SubPListView.ItemsSource = _subProductLists;
        }

        /// <summary> Generate a product cell from subscription </summary>
        private SubProductCell GenerateSubProductCell(Subscription sub)
        {
            // amount is in cents and formatted as US dollars, as Currency says, so 1999 shows as
            // $19.99 whatever the device culture.
            var price = (sub.Plan.amount / 100.0).ToString("C", CultureInfo.GetCultureInfo("en-US"));
            var productDescription = sub.Plan.description;

            var productFeatures = new List<string>();
            foreach (var feature in sub.Plan.features)
            {
                // A feature of "Live class " becomes "• Live class"; Trim only strips the ends, so
                // spaces between the bullet and the text remain.
                string lineWithFeatureMark = "• " + feature;
                productFeatures.Add(lineWithFeatureMark.Trim());
            }

            var productFeatureDescriptions = new List<string>();
            foreach (var feature in sub.Plan.feature_description)
            {
                string lineWithFeatureMark = "- " + feature;
                productFeatureDescriptions.Add(lineWithFeatureMark.Trim());
            }

            // Shown as-is when the subscription has no next payment date.
            var productNextPayAt = "-";

            if (sub.NextPayAt != null)
            {
                // The stored time is normalised to UTC first so that ConvertTimeFromUtc can shift
                // it into the user's time zone id before formatting it as month/day/year.
                var next = sub.NextPayAt.GetValueOrDefault().ToUniversalTime();
                productNextPayAt = TimeZoneInfo.ConvertTimeFromUtc(
                        next,
                        TimeZoneInfo.FindSystemTimeZoneById(((App)Application.Current).GetUser().Result.time_zone)
                    ).ToString("MM/dd/yyyy");
            }

            // Each feature or description line is given 40 units of height, so three features give
            // a FeatureHeight of 120; Qty carries the raw amount in cents.
            return new SubProductCell
            {
                Name = sub.Plan.plan_name,
                Description = productDescription,
                Price = price,
                Currency = "USD",
                ProdId = sub.Id,
                Qty = sub.Plan.amount,
                Features = productFeatures,
                FeatureHeight = productFeatures.Count * 40,
                FeatureExplanations = productFeatureDescriptions,
                DescriptionHeight = productFeatureDescriptions.Count * 40,
                NextPay = productNextPayAt
            };
        }

        private async void OnPriceButtonClicked(object sender, EventArgs e)
        {
            // Object sender will be the button that has been clicked
            var button = sender as Button;
            if (button == null)
            {
                return;
            }

            // Extract the id held in CommandParameter that was set in the button binding
            int orderId = 0;
            var parameter = button.CommandParameter;
            // Only a boxed int is accepted as the id; any other parameter type makes the click do
            // nothing.
            if (parameter is Int32)
            {
                orderId = (Int32)parameter;
            }
            else
            {
                return;
            }

            // Stored in a field so that OrderPlacement can read it after the action sheet is
            // awaited.
            _orderId = orderId;

            var selection = await DisplayActionSheet("Please Select a payment method",
                "Cancel", null, "Alipay", "WeChat");

            // The action sheet returns null when it is dismissed without a choice, which is
            // treated the same as Cancel.
            if (selection == null || selection == "Cancel")
            {
                return;
            }

            // The lowercased label, "alipay" or "wechat", is what gets sent as pay_type.
            await OrderPlacement(selection.ToLower());
        }

        /// <summary> Order the place. </summary>
        /// <returns>The place.</returns>
        private async Task OrderPlacement(string payType)
        {
            // The body pairs the subscription id from the last clicked price button with the
            // chosen payment type.
            var data = new
            {
                subscription_id = _orderId,
                pay_type = payType
            };

            var uri = new Uri(UrlConstant.CURRENTSUBPLANS);
            HttpResponseMessage response;
            // Network failures and cancellations become null, so they take the same alert path as
            // a non-success status code.
            try { response = await _apiClient.PostAsync(uri, data); }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException) { response = null; }

            if (response == null || !response.IsSuccessStatusCode)
            {
                await DisplayAlert("Payment Failed", "Something went wrong processing your payment.", "OK");
                return;
            }

            var content = await response.Content.ReadAsStringAsync();
            _orderResponse = JsonConvert.DeserializeObject<PlanOrder>(content);

            // A non-empty redirect_url means the payment continues in the external browser;
            // without one, the order is reported as already paid.
            if (!string.IsNullOrEmpty(_orderResponse.redirect_url))
            {
                await Browser.OpenAsync(_orderResponse.redirect_url);
            }
            else
            {
                await DisplayAlert("Payment Successful", "Your payment has been recieved.", "OK");
            }

            // Runs after either outcome, so the user leaves this page once the order has been
            // handed off or confirmed.
            await Navigation.PopToRootAsync();
        }
    }
}
