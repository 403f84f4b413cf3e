/*
 * A modal page shows a subscription plan's name, description, price and feature lists, and when
 * the user confirms, it posts an order to the subscription plans endpoint. The constructor fills
 * the view and keeps the order id, pay type, token, custom code and optional course id for later
 * use. The button handler first checks that WeChat is available. OrderPlacement then builds the
 * JSON body through CreateOrderObject, posts it, and opens any returned redirect URL in the system
 * browser. Depending on the returned status and whether a course id was given, it then closes the
 * modal or pushes a payment page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using static CyvaZa.entity.BalanceEntity;
using CyvaZa.Extensions;
using CyvaZa.net;
using CyvaZa.Services.Api;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CyvaZa.Views
{
    public partial class SubscriptionConfirm : Base.ContentPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly int _orderId;
        private readonly string _passedToken;
        private readonly string _payType;
        private readonly string _code;
        /// <summary>
        /// When null, the request sends mobile = true and a paid order ends with a success alert;
        /// otherwise a paid order opens PaymentModalPage.
        /// </summary>
        private readonly int? _courseId;

        private PlanOrder _orderResponse;
        private string _uriString;

        public SubscriptionConfirm(IEnumerable<string> features,
                                      IEnumerable<string> featureDesc,
                                      int fHeight, int fdHeight,
                                      string subName, string subDesc, string subPrice, int orderId, string payType, string passedToken, string customCode, int? courseId)
        {
            _apiClient = DependencyService.Get<IApiClient>();

            InitializeComponent();

            _orderId = orderId;
            _payType = payType;
            _passedToken = passedToken;
            _code = customCode;
            _courseId = courseId;

            Name.Text = subName;
            Description.Text = subDesc;
            ConfirmButton.Text = subPrice;
            this.Features.ItemsSource = features;
            this.Features.HeightRequest = fHeight;
            this.FeatureDesc.ItemsSource = featureDesc;
            // The description list gets 20 units more than the height passed in, so 100 becomes
            // 120.
            this.FeatureDesc.HeightRequest = fdHeight + 20;
        }

        private async Task OrderPlacement()
        {
            var marshalled = CreateOrderObject();

            var subPlanUri = new Uri(string.Format(UrlConstant.SUBPLANS));

            var response = await _apiClient.PostAsync(subPlanUri, new StringContent(marshalled, System.Text.Encoding.UTF8, "application/json"));

            // A failed response ends the method silently: no alert is shown and the page stays
            // open.
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            var content = await response.Content.ReadAsStringAsync();
            _orderResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<PlanOrder>(content);
            // The redirect opens before the status check, so the alerts below appear after the
            // browser has been launched.
            if(!string.IsNullOrEmpty(_orderResponse.redirect_url))
            {
                _uriString = _orderResponse.redirect_url;
                await Browser.OpenAsync(new Uri(_uriString), BrowserLaunchMode.SystemPreferred);
            }

            // Any status other than exactly "paid", including null, is treated as still pending.
            if(_orderResponse.status != "paid")
            {
                await DisplayAlert("Note", "Payments may take a few moments to update your plan", "OK");
                await Navigation.PopModalAsync();
            }
            else if(_courseId == null)
            {
                await DisplayAlert("Payment Successful", "Your payment has been recieved.", "OK");
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PushModalAsync(new PaymentModalPage());
            }
        }

        private string CreateOrderObject()
        {

            // Alipay and WeChat orders leave out pay_token; every other pay type sends the token
            // passed to the constructor.
            if(_payType == "alipay" || _payType == "wechat")
            {
                var js = new
                {
                    order_id = _orderId,
                    pay_type = _payType,
                    custom_code = string.IsNullOrEmpty(_code) ? null : _code,
                    mobile = _courseId == null,
                    course_id = _courseId
                };

                return Newtonsoft.Json.JsonConvert.SerializeObject(js);
            }
            else
            {
                var js = new
                {
                    order_id = _orderId,
                    pay_type = _payType,
                    pay_token = _passedToken,
                    custom_code = string.IsNullOrEmpty(_code) ? null : _code,
                    mobile = _courseId == null,
                    course_id = _courseId
                };

                return Newtonsoft.Json.JsonConvert.SerializeObject(js);
            }

        }

        async void OnConfirmPurchaseButtonClicked(object sender, EventArgs e)
        {
            // The order is only placed for WeChat when the weixin scheme can be opened; otherwise
            // the user is told and nothing is posted.
            if(_payType == "wechat" &&!await Launcher.CanOpenAsync("weixin://wxpay/"))
            {
                await this.DisplayAlert("APP Needed", "You need WeChat installed on your device to use WeChat Pay", "OK");
            }
            else
                await OrderPlacement();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // This runs after the base allocation on every size change, so the padding adjustment
            // follows each new layout.
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
