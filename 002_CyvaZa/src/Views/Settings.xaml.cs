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
        
        public Settings()
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _application = (App)Application.Current;
            
            InitializeComponent();
        }

        async void OnPrivacyPolicyButtonClicked(object b, EventArgs __)
        {
            var uri = UrlConstant.HOST;
            // Any culture starting with "zh" gets the Chinese policy, e.g. "zh-CN" and "zh-TW";
            // every other culture gets the default page.
            var lang = _application.GetCulture().StartsWith("zh")
                ? "/privacy?lang=zh"
                : "/privacy";

            var customWebView = new CustomWebView(uri + lang, _.GetString("Privacy_Policy"));
            await Navigation.PushModalAsync(customWebView); 
        }

        async void OnAboutPolicyButtonClicked(object b, EventArgs __)
        {
            var customWebView = new CustomWebView(UrlConstant.ABOUT_URL, _.GetString("About") + " Brightfield Academy");
            await Navigation.PushModalAsync(customWebView);
        }

        async void OnUserGuideButtonClicked(object b, EventArgs __)
        {
            var uri = UrlConstant.HOST;
            var userGuide = "/student/user_guide_app";
            var customWebView = new CustomWebView(uri + userGuide);
            await Navigation.PushModalAsync(customWebView);
        }

        async void OnLanguageButtonClicked(object b, EventArgs __)
        {
            var languageUrl = new Uri(UrlConstant.LANGUAGE_URL);
            var languages = await _apiClient.GetAsync<Language>(languageUrl);

            // A null result leaves the user on this screen with no language page and no message.
            if (languages == null)
                return;

            var languagePage = new LanguagePage(languages);

            await Navigation.PushModalAsync(languagePage);
        }

        async void OnLogoutButtonClicked(object b, EventArgs __)
        {
            await _application.ClearCurrentUser();
            
            // clear profile
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), FolderName);
            // Must match the folder and file name the profile picture is saved under, or logout
            // leaves the old user's picture on the device.
            var imagePath = Path.Combine(dir, "profile.jpg");
            if (File.Exists(imagePath))
            {
                // Deleted only after ClearCurrentUser has completed, so the next login starts
                // without the previous profile picture.
                File.Delete(imagePath);
            }
            
            // Login is pushed as a modal over this page instead of replacing the navigation stack.
            await Navigation.PushModalAsync(new LoginPage());
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs after the base layout so the tab bar paddings are applied to the final size.
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
