using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.Services.Auth;
using CyvaZa.Services.Email;
using CyvaZa.Services.Localization;
using CyvaZa.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Keys in Application.Properties; the user entry holds the serialized UserInfo, including
        /// its token.
        /// </summary>
        private const string UserKey = "User";
        private const string ProfilePicKey = "ProfilePic";

        private UserInfo _user;
        private string _token;
        private bool _rememberMe;
        private Notif _push;
        private string _azureId;

        public static NavigationPage NavigationPage { get; private set; }

        public App()
        {
            InitializeComponent();

            DependencyService.Register<IApiClient, ApiClient>();
            DependencyService.Register<IAuthService, AuthService>();
            DependencyService.Register<ILodingPageService, LoadingPageService>();
            DependencyService.Register<ILocalizationService, LocalizationService>();
            DependencyService.Register<IEmailService, EmailService>();
            Stripe.StripeConfiguration.StripeClient = new Stripe.StripeClient("pk_test_YOUR_PUBLISHABLE_KEY", apiBase: Environment.GetEnvironmentVariable("CYVAZA_STRIPE_HOST"));

            // A stored user means remember-me was on, since StoreUserAsync writes that entry only
            // then.
            if (Properties.TryGetValue(UserKey, out var user))
            {
                _rememberMe = true;
                _user = JsonConvert.DeserializeObject<UserInfo>((string)user);
                SetAuthToken(_user.Token);
            }
            // Also runs with no user; no language then matches, so the current one is kept.
            ApplyLanguage(_user);

            // The push token can arrive before or after login. Both events call RegisterPush,
            // which waits until a token and a user are both present.
            MessagingCenter.Subscribe<object, Dictionary<string, string>>(this, "SetToken", (s, e) =>
            {
                _push = new Notif { Token = e["token"], Platform = e["platform"] };
                RegisterPush();
            });
            MessagingCenter.Subscribe<ContentPage>(this, "Login", s => RegisterPush());
            MessagingCenter.Subscribe<object, string>(this, "Azure_Id", (s, e) => _azureId = e);

            CallMain();
        }

        public void CallMain()
        {
            MainPage = NavigationPage = new NavigationPage(new TabbedHomePage());
        }

        private void RegisterPush()
        {
            if (_push == null || _user == null)
                return;
            _push.Email = _user.Email;
            DependencyService.Get<IApiClient>().PostAsync(new Uri(UrlConstant.UPDATE_N_TOKEN), _push);
            // Only the platform "BAIDU" selects the Baidu message; any other value goes to Google.
            MessagingCenter.Send<object, Notif>(this, _push.Platform == "BAIDU" ? "Baidu_Register" : "Google_Register", _push);
        }

        public Task<UserInfo> GetUser() => Task.FromResult(_user);

        public async Task SetUser(UserInfo user)
        {
            // A user object with no token inherits the current one, so saving it keeps the
            // session.
            if (user != null && user.Token == null) user.Token = _token;
            _user = user;
            await ApplyLanguage(user);
            await StoreUserAsync();
        }

        /// <summary>
        /// Matches by exact culture name, such as "zh-CN"; a null user or no match leaves the
        /// language unchanged.
        /// </summary>
        private static Task ApplyLanguage(UserInfo user)
        {
            var localization = DependencyService.Get<ILocalizationService>();
            var language = localization.GetLanguages().FirstOrDefault(l => l.CultureInfo.Name == user?.language);
            return language == null ? Task.CompletedTask : localization.SetLanguageAsync(language);
        }

        public void SetRememberMe(bool rememberMe)
        {
            _rememberMe = rememberMe;
            StoreUserAsync();
        }

        public void SetAuthToken(string token)
        {
            _token = token;
            DependencyService.Get<IApiClient>().SetAuthToken(token);
        }

        /// <summary>
        /// Returns a new client on each call; with a token the header reads "Token
        /// token=&lt;value&gt;".
        /// </summary>
        public HttpClient GetHttpClient()
        {
            var client = new HttpClient();
            if (_token != null)
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Token", $"token={_token}");
            return client;
        }

        public async Task ClearCurrentUser()
        {
            // Logout is posted while the token is still set, before it is cleared below.
            await DependencyService.Get<IApiClient>().PostAsync(new Uri(UrlConstant.LOGINOUT_ACCOUNT_URL), new { });
            _user = null;
            SetAuthToken(null);
            Properties.Remove(ProfilePicKey);
            await StoreUserAsync();
        }

        public string GetCulture() => DependencyService.Get<ILocalizationService>().GetCurrentLanguage().CultureInfo.Name;

        public Task<StripeAccount> GetStripeAccount() =>
            DependencyService.Get<IApiClient>().GetAsync<StripeAccount>(new Uri(UrlConstant.CUSTOMER));

        public ImageSource GetProfilePic()
        {
            // Falls back to the bundled image when no path is stored or the file no longer exists.
            if (Properties.TryGetValue(ProfilePicKey, out var path) && File.Exists((string)path))
                return ImageSource.FromFile((string)path);
            return ImageSource.FromFile("student.png");
        }

        public void SetProfilePic(string path)
        {
            Properties[ProfilePicKey] = path;
            SavePropertiesAsync();
        }

        /// <summary>
        /// Turning remember-me off removes any saved copy, so the next start has no stored login.
        /// </summary>
        private Task StoreUserAsync()
        {
            if (_rememberMe && _user != null)
                Properties[UserKey] = JsonConvert.SerializeObject(_user);
            else
                Properties.Remove(UserKey);
            return SavePropertiesAsync();
        }
    }
}
