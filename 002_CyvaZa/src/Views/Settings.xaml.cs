/*
 * Builds a settings page entirely in code: a rounded frame holding a scrolling list of five
 * tappable menu rows, each with an icon, a localized caption and a right arrow. Each row's tap
 * handler opens a modal page: a web view for the privacy policy, about or user guide, a language
 * list fetched from the API, or the login page after sign-out. The constructor reads the API
 * client and the App instance before building the layout, and the handlers rely on both. Margins
 * and paddings are chosen by device idiom.
 */
using System;
using System.IO;
using DewCore.Xamarin.Localization;
using CyvaZa.Services.Api;
using CyvaZa.entity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.net;
using CyvaZa.Views.Base;
using CyvaZa.Extensions;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Settings : ContentPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly App _application;
        private const string FolderName = "ProfilePic";

        #region Shared Controls

        public Grid PrivacyButton { get; set; }
        public Grid AboutButton { get; set; }
        public Grid UserGuideButton { get; set; }
        public Grid LanguageButton { get; set; }
        public Grid LogoutButton { get; set; }
        #endregion

        /// <summary>
        /// The layout is built here in code rather than loaded from markup, and the menu rows
        /// appear top to bottom in the order they are added below.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            Title = Localize("Settings");
            BackgroundColor = Resource<Color>("TBBlue");

            PrivacyButton = CreateMenuRow("PrivacyButton", UserControls.Icon.UserSecret, "Privacy_Policy", OnPrivacyPolicyButtonClicked);
            AboutButton = CreateMenuRow("AboutButton", UserControls.Icon.InfoCircle, "About", OnAboutButtonClicked);
            UserGuideButton = CreateMenuRow("UserGuideButton", UserControls.Icon.BookReader, "User_Guide", OnUserGuideButtonClicked);
            LanguageButton = CreateMenuRow("LanguageButton", UserControls.Icon.Language, "Language", OnLanguageButtonClicked);
            LogoutButton = CreateMenuRow("LogoutButton", UserControls.Icon.SignOut, "Sign_Out", OnLogoutButtonClicked);

            var menu = new StackLayout();
            menu.Children.Add(PrivacyButton);
            menu.Children.Add(AboutButton);
            menu.Children.Add(UserGuideButton);
            menu.Children.Add(LanguageButton);
            menu.Children.Add(LogoutButton);

            var scroll = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = menu
            };

            var frame = new Frame
            {
                CornerRadius = 8,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(0),
                Margin = ByIdiom(new Thickness(16), new Thickness(32)),
                Content = scroll
            };

            var root = new Grid
            {
                BackgroundColor = Resource<Color>("TBBGrey")
            };
            root.Children.Add(frame);

            Content = root;
        }

        /// <summary>
        /// A row has three columns: an auto-width icon, a star column for the caption that takes
        /// the remaining width, and an auto-width arrow. The row's StyleId is set to the given
        /// name.
        /// </summary>
        private Grid CreateMenuRow(string name, string icon, string captionKey, EventHandler tapped)
        {
            var row = new Grid
            {
                StyleId = name,
                Padding = ByIdiom(new Thickness(16), new Thickness(32, 16))
            };
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            row.ColumnDefinitions.Add(new ColumnDefinition());
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // The recognizer is attached to the whole grid, so a tap anywhere in the row, not only
            // on the caption, raises the handler.
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            row.GestureRecognizers.Add(tap);

            var iconLabel = new Label
            {
                WidthRequest = 30,
                FontFamily = Resource<string>("FAR"),
                FontSize = 24,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = icon,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(iconLabel, 0);
            row.Children.Add(iconLabel);

            var captionLabel = new Label
            {
                FontSize = 20,
                Margin = new Thickness(10, 0),
                Text = Localize(captionKey),
                VerticalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(captionLabel, 1);
            row.Children.Add(captionLabel);

            var arrowLabel = new Label
            {
                FontFamily = Resource<string>("FAR"),
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
                Text = UserControls.Icon.AngleRight,
                TextColor = Resource<Color>("TBDGrey"),
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(arrowLabel, 2);
            row.Children.Add(arrowLabel);

            return row;
        }

        /// <summary>
        /// Only phone and tablet get a value. Any other idiom falls to default(Thickness), which is
        /// zero on every side. For example, the frame margin is 16 on a phone, 32 on a tablet and 0
        /// on a desktop.
        /// </summary>
        private static Thickness ByIdiom(Thickness phone, Thickness tablet)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    return default(Thickness);
            }
        }

        private static T Resource<T>(string key)
        {
            // The cast throws if the value stored under the key is not a T.
            return (T)Application.Current.Resources[key];
        }

        private static string Localize(string key)
        {
            var extension = new DewCore.Xamarin.Localization._ { S = key };
            return ((IMarkupExtension<string>)extension).ProvideValue(null);
        }
        
        public Settings()
        {
            // The click handlers below depend on these two fields, so they must be set here.
            _apiClient = DependencyService.Get<IApiClient>();
            _application = (App)Application.Current;
            
            InitializeComponent();
        }

        async void OnPrivacyPolicyButtonClicked(object sender, EventArgs e)
        {
            var uri = UrlConstant.HOST;
            // A culture such as "zh-CN" starts with "zh" and gets HOST + "/privacy?lang=zh". Any
            // other culture gets HOST + "/privacy".
            var lang = _application.GetCulture().StartsWith("zh")
                ? "/privacy?lang=zh"
                : "/privacy";

            var customWebView = new CustomWebView(uri + lang, _.GetString("Privacy_Policy"));
            await Navigation.PushModalAsync(customWebView); 
        }

        async void OnAboutButtonClicked(object sender, EventArgs e)
        {
            var customWebView = new CustomWebView(UrlConstant.ABOUT_URL, _.GetString("About") + " Brightfield Academy");
            await Navigation.PushModalAsync(customWebView);
        }

        async void OnUserGuideButtonClicked(object sender, EventArgs e)
        {
            var uri = UrlConstant.HOST;
            var userGuide = "/student/user_guide_app";
            var customWebView = new CustomWebView(uri + userGuide);
            await Navigation.PushModalAsync(customWebView);
        }

        async void OnLanguageButtonClicked(object sender, EventArgs e)
        {
            var languageUrl = new Uri(UrlConstant.LANGUAGE_URL);
            var languages = await _apiClient.GetAsync<Language>(languageUrl);

            // A null result from the API leaves the user on this page with no language list shown.
            if (languages == null)
                return;

            var languagePage = new LanguagePage(languages);

            await Navigation.PushModalAsync(languagePage);
        }

        async void OnLogoutButtonClicked(object sender, EventArgs e)
        {
            // The user is cleared before the cached picture is deleted and before the login page
            // is shown.
            await _application.ClearCurrentUser();
            
            // clear profile
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), FolderName);
            var imagePath = Path.Combine(dir, "profile.jpg");
            // The check makes sign-out still work when no profile picture was ever saved.
            if (File.Exists(imagePath))
            {
                File.Delete(imagePath);
            }
            
            // The login page is pushed modally on top of this page rather than replacing it.
            await Navigation.PushModalAsync(new LoginPage());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The padding fix runs after the base class has handled the new size.
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
