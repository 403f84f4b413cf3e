/*
 * Shows a URL in a WebView and closes the page once the WebView starts navigating to a URL
 * beginning with "uelearn". If no title was passed in, OnAppearing fetches the same URL again with
 * HtmlAgilityPack and sets the page title from the HTML title element. Load failures are reported
 * to App Center Crashes and leave the title unchanged.
 */
using HtmlAgilityPack;
using System;
using Microsoft.AppCenter.Crashes;
using CyvaZa.Extensions;
using CyvaZa.Views.Base;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomWebView : ContentPageBase
    {
        readonly string _url;

        /// <summary>
        /// An empty title makes OnAppearing take the title from the fetched page.
        /// </summary>
        public CustomWebView(string url) : this(url, string.Empty)
        {
        }

        public CustomWebView(string url, string title)
        {
            _url = url;

            InitializeComponent();
            WebView.Source = url;
            WebView.Navigating += OnWebViewNavigating;
            Title = title;
        }

        async void OnWebViewNavigating(object sender, Xamarin.Forms.WebNavigatingEventArgs e)
        {
            if (e.Url.StartsWith("uelearn"))
            {
                // Unsubscribing first means later navigation events do not call Close again.
                WebView.Navigating -= OnWebViewNavigating;

                await Close();
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            var web = new HtmlWeb();
            HtmlDocument document;
            try
            {
                // This is a separate HTTP request from the WebView's own load.
                document = await web.LoadFromWebAsync(_url);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                return;
            }

            var titleNode = document.DocumentNode.SelectSingleNode("//title");

            // Once a title is set, later appearances still fetch the page but leave the title
            // alone.
            if (string.IsNullOrEmpty(Title))
            {
                if (titleNode == null)
                {
                    return;
                }

                if (HtmlEntity.DeEntitize(titleNode.InnerHtml.Trim()).Contains("Sample Training Hub"))
                {
                    var decodedString = HtmlEntity.DeEntitize(titleNode.InnerHtml.Trim());
                    // For example, "Intro · Sample Training Hub" splits on the middle dot and
                    // becomes "Intro".
                    Title = decodedString.Split('·')[0].Trim();
                    return;
                }

                Title = HtmlEntity.DeEntitize(titleNode.InnerHtml.Trim());
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // This runs on every size change, such as a rotation.
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
