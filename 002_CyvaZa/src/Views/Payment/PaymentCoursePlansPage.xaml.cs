/*
 * Shows subscription plans fetched from the API in a swipeable list and opens a card-entry popup
 * for the plan at the list's current position. Every time the page appears, OnAppearing runs
 * InitializeControls, which loads the plans and then fills the tutoring and group-class minute
 * labels from the current user. A custom plan changes three things: the request URL gets its Id
 * appended, swiping and indicators are turned off, and its Code is passed on with the purchase.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.entity;
using static CyvaZa.entity.BalanceEntity;
using CyvaZa.entity.Payment;
using CyvaZa.net;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.Views.Base;

namespace CyvaZa.Views.Payment
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PaymentCoursePlansPage : TabPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly App _application;
        private readonly CustomPlan _customPlan;
        private int? _courseId;
        private SubPlansList _subPlansList;

        /// <summary>
        /// Stays null until a load returns a plan list, and gets a new collection on each
        /// successful load.
        /// </summary>
        public ObservableCollection<SubProductCell> SubProductLists { get; private set; }

        public PaymentCoursePlansPage(CustomPlan customPlan, int? courseId)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _application = (App)Application.Current;
            _customPlan = customPlan;
            // Only passed through to CardAddingPage when a purchase starts.
            _courseId = courseId;
            InitializeComponent();
            HideToolbar();

            Timeline.Items.Add(DewCore.Xamarin.Localization._.GetString("sub_m_one"));
            Timeline.Items.Add(DewCore.Xamarin.Localization._.GetString("sub_m_two"));

            BackButton.Text = _customPlan != null ? DewCore.Xamarin.Localization._.GetString("CourseDetails") : DewCore.Xamarin.Localization._.GetString("Payments");
        }

        private async Task InitializeControls()
        {
            // Reads the task's Result, so this waits synchronously for GetUser to finish.
            UserInfo userInfo = _application.GetUser().Result;

            if (_customPlan != null)
            {
                // Turned off only for a custom plan; the default list keeps its XAML settings.
                SubPListView.ShowIndicators = false;
                SubPListView.IsSwipeEnabled = false;

            }
            await LoadSubPlansData();
            // Set after the load even when it returned nothing.
            IndMinuteText.Text = userInfo.account.minutes_of_tutoring.ToString();
            GroupMinuteText.Text = userInfo.account.minutes_of_group_class.ToString();
            
        }

        private async Task LoadSubPlansData()
        {
            IsLoadingIndicator.IsRunning = true;
            // For example, a custom plan with Id 7 requests SUBPLANS followed by "/7".
            string url = _customPlan == null ? UrlConstant.SUBPLANS : UrlConstant.SUBPLANS + string.Format("/{0}", _customPlan.Id);
            _subPlansList = await _apiClient.GetAsync<SubPlansList>(new Uri(url));
            // On a null response only the spinner stops, so the previous SubProductLists and
            // ItemsSource stay in place.
            if (_subPlansList == null)
            {
                IsLoadingIndicator.IsRunning = false;
                return;
            }

            SubProductLists = new ObservableCollection<SubProductCell>();
           
            foreach (var item in _subPlansList.plans)
            {
                // Converts from the smallest currency unit to whole units before formatting as US
                // dollars, as Currency below says, whatever the device culture.
                var prodPrice = (item.amount / 100.0).ToString("C", CultureInfo.GetCultureInfo("en-US"));
                // Trim runs after the bullet is prefixed, so it strips only trailing whitespace
                // from the feature text.
                var featureList = item.features
                    .Select(feature => "• " + feature)
                    .Select(formattedFeature => formattedFeature.Trim())
                    .ToList();

                var featureExplanations = item.feature_description
                .Select(explanation => "- " + explanation)
                .Select(formattedExplanation => formattedExplanation.Trim())
                .ToList();

                // Each row is given 42 units, so 3 features give a height of 126.
                var featureHeight = (featureList.Count * 42);
                var featureExplanationHeight = (featureExplanations.Count * 42);
                // Qty keeps the raw amount: an amount of 1999 gives Qty 1999 and Price "$19.99".
                // DescriptionHeight is sized from the explanations, not from Description.
                SubProductLists.Add(new SubProductCell() { Name = item.plan_name, Description = item.description, Price = (prodPrice), Currency = "USD", ProdId = item.id, Qty = item.amount, Features = featureList, FeatureHeight = featureHeight, FeatureExplanations = featureExplanations, DescriptionHeight = featureExplanationHeight });
            }

            SubPListView.ItemsSource = SubProductLists;
            IsLoadingIndicator.IsRunning = false;
        }

        private async void OnPurchaseButtonClicked(Object sender, EventArgs e)

        {
            // The plan bought is the one at the list's current swipe position, not a tapped item.
            var subP = SubProductLists[SubPListView.Position];

            var code = _customPlan != null ? _customPlan.Code : string.Empty;

            await PopupNavigation.Instance.PushAsync(new CardAddingPage(subP.ProdId, subP.Qty, subP.Price, subP.Currency, subP, code, _courseId),true);
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            // Going back works only when this page sits in a NavigationPage that is itself inside
            // a TabbedPageBase. Otherwise the click does nothing, and the pop runs on the tabbed
            // page's navigation stack.
            var navPage = Parent as NavigationPage;
            if (navPage == null)
            {
                return;
            }

            var tabbedPage = navPage.Parent as TabbedPageBase;
            if (tabbedPage == null)
            {
                return;
            }
            await tabbedPage.Navigation.PopAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so the plans and minute labels are fetched again each
            // time.
            await InitializeControls();
        }
    }
}
