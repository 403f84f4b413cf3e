/*
 * Runs the confirmation page for buying credits. The constructor stores the product, quantity,
 * payment type and token along with the current user, and fills the two price labels. Pressing the
 * purchase button first checks, for WeChat only, that the app can be opened, then calls
 * OrderPlacement. OrderPlacement signs and posts a pre-pay order and parses the reply into
 * _orderResponse. For Stripe it then closes the modal; for Alipay or WeChat it opens the returned
 * redirect URL and leaves the page open.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using CyvaZa.entity;
using CyvaZa.Extensions;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.util;
using CyvaZa.Views.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views {
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfirmCredits : ContentPageBase {
        
        private readonly IApiClient _apiClient;
        
        private readonly int _prodId;
        
        private readonly string _paymentType;
        
        private readonly int _qty;
        
        private readonly string _token;
        
        private readonly UserInfo user;
        
        private BalanceEntity.Order _orderResponse;
        
        private string uriString = "";
        
        private string _signature = "";
        
        /// <summary>
        /// The label text is set only after InitializeComponent, since the labels exist from that
        /// point on; for qty 50 the text is the localized prefix, then "50", then the localized
        /// suffix.
        /// </summary>
        public ConfirmCredits(int prodId, int qty, string paymentType, string price, string token) {
            _apiClient = DependencyService.Get<IApiClient>();
            App app = (App)Application.Current;
            user = app.GetUser().Result;
            InitializeComponent();
            _prodId = prodId;
            _qty = qty;
            _paymentType = paymentType;
            _token = token;
            CreditText.Text = _.GetString("YouArePurchasing_") + _qty.ToString() + _.GetString("_Credits");
            CreditPriceText.Text = price;
        }
        
        private async Task OrderPlacement(int prodId, string actOrigin) {
            // Maps the origin to the server code: "stripe" gives 4, "wechat" gives 1, and any
            // other value, including "alipay", keeps 2.
            string payType = "2";
            if (actOrigin.Equals("stripe")) {
                payType = "4";
            }
            if (actOrigin.Equals("wechat")) {
                payType = "1";
            }
            // Unix seconds, and the same string goes into both the signature and the body, so the
            // server can check one against the other.
            string timestamp = DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
            // Field order and the absence of separators must match what the server rebuilds to
            // check the sign. The literal 1 is the same value passed as the last URL argument
            // below.
            _signature = prodId.ToString() + timestamp + 1.ToString() + user.Id + "YOUR_SIGNING_SALT" + user.Token;
            // The sign is the MD5 of the concatenated string, and user.Id must parse as an int for
            // the body below.
            string sign = FileUtil.CreateMD5(_signature);
            var body = new {
                user_id = int.Parse(user.Id),
                timestamp = timestamp,
                sign = sign,
                payment_type = int.Parse(payType),
                token = _token
            };
            // The three format arguments fill the URL template in order: "ielts", the product id,
            // then 1.
            string url = string.Format(UrlConstant.PRE_PAY_ORDER_URL, "ielts", prodId, 1);
            HttpResponseMessage response;
            // Only HttpRequestException and TaskCanceledException are turned into a null response;
            // any other exception propagates to the click handler.
            try { response = await _apiClient.PostAsync(new Uri(url), body); }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException) { response = null; }
            // On a failed status or no answer the page stays open and no order is stored, so the
            // user can press Confirm again.
            if (response == null || !response.IsSuccessStatusCode) {
                await DisplayAlert("Alert", "Payment Failed", "ok");
                return;
            }
            string json = await response.Content.ReadAsStringAsync();
            _orderResponse = JsonConvert.DeserializeObject<BalanceEntity.Order>(json);
            // An origin other than these three cases does nothing after a successful response.
            switch (actOrigin) {
                case "stripe":
                    await DisplayAlert("Note", "Stripe payments may take a few moments to update your credit balance", "OK");
                    await Navigation.PopModalAsync();
                    break;
                case "alipay":
                case "wechat":
                    // The page is not popped here, so the user comes back to it after paying in
                    // the external app.
                    uriString = _orderResponse.redirect_url;
                    await Launcher.TryOpenAsync(uriString);
                    await DisplayAlert("Note", "Payments may take a few moments to update your credit balance", "OK");
                    break;
            }
        }
        
        private async void OnPurchaseButtonClicked(object sender, EventArgs e) {
            // The app probe runs only for WeChat; the weixin scheme is used to detect whether the
            // app is installed.
            bool missingWeChat = _paymentType == "wechat";
            if (missingWeChat) {
                missingWeChat = !await Launcher.CanOpenAsync("weixin://wxpay/");
            }
            if (missingWeChat) {
                await DisplayAlert("APP Needed", "You need WeChat installed on your device to use WeChat Pay", "OK");
                return;
            }
            await OrderPlacement(_prodId, _paymentType);
        }
        
        /// <summary>
        /// Runs the base layout first, then adjusts the iOS tab bar padding for this modal page.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height) {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
