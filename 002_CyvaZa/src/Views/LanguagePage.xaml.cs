/*
 * Shows a tappable list of languages and sends the chosen one to the server. Each time the page
 * appears, it reads the language JSON map into menu items and binds them to LanguagesList. Tapping
 * an item shows the loading page, posts the item's key, stores the returned user on the App and
 * switches to the main flow. The loading page is hidden on both the success path and the
 * non-success status path.
 */
using DewCore.Xamarin.Localization;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.Extensions;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.UserControls;
using entity = CyvaZa.entity;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguagePage : Base.ContentPageBase
    {
        private readonly IApiClient _apiClient;

        private readonly ILodingPageService _loadingPageService;
        private readonly App _application;
        /// <summary>
        /// Holds the JSON text (in Languages) that supplies the list entries.
        /// </summary>
        private readonly entity.Language _language;

        public LanguagePage()
        {
            InitializeComponent();
        }
        public LanguagePage(entity.Language language)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _loadingPageService = DependencyService.Get<ILodingPageService>();
            _application = (App)Application.Current;
            _language = language;
            InitializeComponent();
        }
        private void InitializeLanguagesList()
        {
            var items = new ObservableCollection<HomePageMenuItem>();
            // Expects a JSON object of string pairs. For example, {"en":"English"} yields one item
            // whose key is "en" and whose shown text is "English".
            var languages = JsonConvert.DeserializeObject<Dictionary<string, string>>(_language.Languages);
            // The key is kept as TitleName because the tap handler posts that value, not the
            // displayed Title.
            foreach (var (key, value) in languages)
            {
                items.Add(new HomePageMenuItem
                {
                    Icon = UserControls.Icon.UserAlt,
                    Title = value,
                    TitleName = key
                });
            }
            // Swaps in a new collection, so each appearance replaces the previous items rather
            // than adding to them.
            BindableLayout.SetItemsSource(LanguagesList, items);
        }
        private async void OnLanguageSelected(object item, EventArgs e)
        {
            var tappedEvent = e as TappedEventArgs;
            // Only tap gestures carry the item in Parameter. Any other event args end the handler
            // without showing the loading page.
            if (tappedEvent == null)
            {
                return;
            }
            var languageItem = tappedEvent.Parameter as HomePageMenuItem;
            if (languageItem == null)
            {
                return;
            }
            _loadingPageService.ShowLoadingPage();
            var languagePostModel = new PostModel<string>(languageItem.TitleName);
            var url = new Uri(UrlConstant.LANGUAGE_URL);
            var response = await _apiClient.PostAsync(url, languagePostModel);
            // On a non-success status the user stays unchanged and no message is shown.
            if (!response.IsSuccessStatusCode)
            {
                _loadingPageService.HideLoadingPage();
                return;
            }
            string responseString = await response.Content.ReadAsStringAsync();
            var user = JsonConvert.DeserializeObject<UserInfo>(responseString);
            // The user is awaited into the App before CallMain, so the main flow starts with the
            // updated user.
            await _application.SetUser(user);
            _application.CallMain();
            _loadingPageService.HideLoadingPage();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            InitializeLanguagesList();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
