/*
 * Lets a user request a password reset by email. The typed address must be non-blank and match a
 * pattern before the auth service is called. Services are fetched from the DependencyService
 * before the XAML is built, and the entry's return key runs the same handler as the button. A
 * loading page covers the request. A successful reset fades in a check-email frame that can open
 * the device mail app.
 */
using System;
using System.Text.RegularExpressions;
using Microsoft.AppCenter.Crashes;
using CyvaZa.Extensions;
using CyvaZa.Helpers;
using CyvaZa.Services;
using CyvaZa.Services.Auth;
using CyvaZa.Services.Email;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordPage : ContentPageBase
    {
        private const string EmailRegex = "^([\\w\\.\\-\\+]+)@([\\w\\-]+)((\\.(\\w){2,5})+)$";

        private readonly ILodingPageService _lodingPageService;
        private readonly IAuthService _authService;
        private readonly IEmailService _emailService;

        public ForgotPasswordPage()
        {
            _lodingPageService = DependencyService.Get<ILodingPageService>();
            _authService = DependencyService.Get<IAuthService>();
            _emailService = DependencyService.Get<IEmailService>();
            InitializeComponent();

            // Passing this page and empty args lets the keyboard return key reuse the click
            // handler unchanged.
            EmailEntry.ReturnCommand = new Command(() => Forgot_Password_HandlerAsync(this, EventArgs.Empty));
        }

        async void Forgot_Password_HandlerAsync(object sender, EventArgs e)
        {
            // Hides the frame from any earlier success so a new attempt does not show the old
            // result.
            CheckEmailFrame.Opacity = 0;
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                await DisplayAlert("Alert", "Email cannot be blank", "OK").ConfigureAwait(true);
                return;
            }
            if (!Regex.Match(EmailEntry.Text, EmailRegex).Success)
            {
                await DisplayAlert("Alert", "Please enter a valid email.", "OK").ConfigureAwait(true);
                return;
            }
            try
            {
                _lodingPageService.ShowLoadingPage();
                var result = await _authService.ResetPasswordAsync(EmailEntry.Text).ConfigureAwait(true);
                if (result.IsSuccessful)
                {
                    // Opacity was set to 0 above, so fading to 1 reveals the check-email prompt.
                    await CheckEmailFrame.FadeTo(1).ConfigureAwait(true);
                }
                else
                {
                    await DisplayAlert("Error", result.Message, "OK");
                }
                Console.WriteLine("userData ============" + EmailEntry.Text);

            }
            catch (Exception ex)
            {
                // A thrown exception is only reported, so the user sees no alert for it.
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> {
                    { "File: ForgotPasswordPage" ,"Method: Forgot_Password_HandlerAsync" }
                });
            }
            finally
            {
                // Runs after success, error alert or exception; the validation returns above exit
                // before the loading page is shown, so they need no hiding.
                _lodingPageService.HideLoadingPage();
            }
        }

        void ClearEmail(object sender, EventArgs e)
        {
            EmailEntry.Text = string.Empty;
        }

        async void OnCheckEmailClicked(object sender, EventArgs e)
        {
            try
            {
                _emailService.OpenEmailApp();
            }
            catch (Exception)
            {
                // Turns any failure to open the mail app into an alert instead of letting it
                // escape this async void handler.
                await DisplayAlert("Error", "Couldn't open email app", "OK").ConfigureAwait(true);
            }
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
