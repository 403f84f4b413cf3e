/*
 * Base page whose event handlers are shared by derived pages. The handlers toggle the
 * master-detail menu, open the FAQ or chat URL in a modal web view, and navigate back. Each
 * handler reports caught exceptions to App Center Crashes twice, once plain and once tagged with
 * file and method names. Only the navigation-stack branch of Back is wrapped in try.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using CyvaZa.net;
using CyvaZa.Services;
using Xamarin.Forms;

namespace CyvaZa.Views
{
    public class BaseContentPage : ContentPage
    {

        /// <summary>
        /// Expects this page two levels below a MasterController. An invalid cast or a null parent
        /// is caught and reported, and flipping IsPresented shows a hidden menu or hides a shown
        /// one.
        /// </summary>
        public void Toggle_Menu(object sender, EventArgs e)
        {
            try
            {
                // Get the master detail page, and show/hide the menu
                MasterController mdp = (MasterController)(this.Parent.Parent);
                mdp.IsPresented = !mdp.IsPresented;
            } catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var properties = new Dictionary<string, string> {
                        { "File: StudyProfile", "Method: Toggle_Menu" }
                    };
                Crashes.TrackError(ex, properties);
            }
        }

        public void FAQ_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Get the HTML FAQ URL, and open to display in WebView
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                // The loading overlay is shown here and not hidden in this method.
                String url = UrlConstant.FAQ_HTML_URL;
                // PushModalAsync is not awaited, so the catch sees only exceptions thrown before
                // the returned task is handed back.
                Navigation.PushModalAsync(new CustomWebView(url));
            } catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var properties = new Dictionary<string, string> {
                        { "File: BaseContentPage", "Method: FAQ_Tapped" }
                    };
                Crashes.TrackError(ex, properties);
            }
        }

        public void CHAT_Tapped(object sender, EventArgs e)
        {
            try
            {
                DependencyService.Get<ILodingPageService>().ShowLoadingPage();
                // Same flow as FAQ_Tapped, but with the chat URL.
                String url = UrlConstant.CHAT_URL;
                Navigation.PushModalAsync(new CustomWebView(url));
            } catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var properties = new Dictionary<string, string> {
                        { "File: BaseContentPage", "Method: CHAT_Tapped" }
                    };
                Crashes.TrackError(ex, properties);
            }
            
        }

        /// <summary>
        /// Pops the top modal page, and any exception from the pop is caught and reported under the
        /// name "Back".
        /// </summary>
        public async void ModalBack(object sender, EventArgs eventArgs)
        {
            try
            {
                // Go back to the last modal
                await Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var properties = new Dictionary<string, string> {
                        { "File: BaseContentPage", "Method: Back" }
                    };
                Crashes.TrackError(ex, properties);
            }
        }

        public async void Back(object sender, EventArgs eventArgs)
        {
            // A modal pop takes priority whenever any modal is open, and only the PopAsync branch
            // below is inside try.
            if (Navigation.ModalStack.Count > 0)
            {
                // Go back from modal
                await Navigation.PopModalAsync();
            }
            else
            {
                // Remove the current page and return to navigation
                try {
                    await Navigation.PopAsync();
                } catch (Exception ex)
                {
                    Crashes.TrackError(ex);
                    var properties = new Dictionary<string, string> {
                        { "File: BaseContentPage", "Method: Back" }
                    };
                    Crashes.TrackError(ex, properties);
                }
            }
        }
    }
}
