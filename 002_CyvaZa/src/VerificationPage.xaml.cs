/*
 * Verifies the account for the email passed to the constructor with a one-time code. The user
 * chooses SMS or email delivery and requests a code. A successful request stores the returned
 * verification id and reveals the code entry area. The code is then submitted either by completing
 * the pin control or by tapping the verify button, and both routes end in Verify. A successful
 * submission stores the token and user on the App, sends messaging-center notices and switches to
 * the main view, so a request must come before any submission.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaZa.Extensions;
using CyvaZa.Helpers;
using CyvaZa.Services.Auth;
using CyvaZa.Services;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationPage : ContentPageBase
    {
        /// <summary>
        /// Resolved through DependencyService when the page is built, so implementations must be
        /// registered before this page is created.
        /// </summary>
        private readonly IAuthService _authService;
        private readonly ILodingPageService _loadingPageService;
        private readonly App _application;

        private readonly string _email;

        private readonly Color _seaBlue;
        private readonly Color _white;

        /// <summary>
        /// Stays null until a code request succeeds, and Verify sends whatever is stored here.
        /// </summary>
        private string _verificationId;

        /// <summary>
        /// Chooses the "sms" or "email" string sent when a code is requested, and starts as Sms
        /// through the constructor.
        /// </summary>
        private VerificationMethod _method;

        public VerificationPage(string email)
        {
            _authService = DependencyService.Get<IAuthService>();
            _loadingPageService = DependencyService.Get<ILodingPageService>();
            _application = (App)Application.Current;

            _email = email;

            // InitializeComponent must run first, because InitializeControls subscribes to
            // PinCodeControl, which is created from the XAML.
            InitializeComponent();
            InitializeControls();

            // Uses the app resource "TBSeaBlue" when present, with DodgerBlue as the fallback, and
            // the cast expects that resource to be a Color.
            if (_application.Resources.TryGetValue("TBSeaBlue", out var seaBlue))
            {
                _seaBlue = (Color)seaBlue;
            }
            else
            {
                _seaBlue = Color.DodgerBlue;
            }

            _white = Color.White;

            // Runs after both colors are set, because it reads _seaBlue and _white to highlight
            // the default SMS choice.
            SelectSms();
        }

        private void InitializeControls()
        {
           
            PinCodeControl.OnDone += OnPinCodeInputDone;
            PinCodeControl.OnPinCodeChanged += OnPinCodeChanged;
        }

        /// <summary>
        /// The chosen option is drawn in sea blue and the other in white, and _method is updated to
        /// match.
        /// </summary>
        private void SelectEmail()
        {
            EmailIcon.TextColor = _seaBlue;
            EmailLabel.TextColor = _seaBlue;
            SmsIcon.TextColor = _white;
            SmsLabel.TextColor = _white;
            _method = VerificationMethod.Email;
        }

        private void SelectSms()
        {
            // Every value SelectEmail sets is reassigned below, so the result is the SMS highlight
            // with _method set to Sms.
            SelectEmail();

            EmailIcon.TextColor = _white;
            EmailLabel.TextColor = _white;
            SmsIcon.TextColor = _seaBlue;
            SmsLabel.TextColor = _seaBlue;
            _method = VerificationMethod.Sms;
        }

        private void OnSmsClicked(object sender, EventArgs e)
        {
            SelectSms();
        }

        private void OnEmailClicked(object sender, EventArgs e)
        {
            SelectEmail();
        }

        private void OnPinCodeChanged(object sender, EventArgs e)
        {
            // Keeps the verify button disabled until the pin control reports a valid code.
            VerifyButton.IsEnabled = PinCodeControl.IsValid;
        }

        /// <summary>
        /// Catches all exceptions because it is async void, and the finally block hides the loading
        /// overlay, including after the early return on a failed result.
        /// </summary>
        private async void Verify(string code)
        {
            try
            {
                _loadingPageService.ShowLoadingPage();

                // ConfigureAwait(true) resumes on the UI thread, which the later alert, App and
                // messaging calls rely on.
                var result = await _authService.SubmitVerificationCode(_verificationId, code).ConfigureAwait(true);
                if (!result.IsSuccessful)
                {
                    await DisplayAlert("Error", result.Message, "OK")
                        .ConfigureAwait(true);
                    return;
                }

                var info = result.Value;

                // Remember-me and the token are set before SetUser is awaited, and navigation
                // happens only after all three.
                _application.SetRememberMe(true); // Set to RememberMe = True
                _application.SetAuthToken(info.Token);

                await _application.SetUser(info)
                    .ConfigureAwait(true);

                Analytics.TrackEvent("Signup Success.");

                // The sender type here is ContentPage, while "AllowLandscape" below uses
                // VerificationPage, so each subscriber must use the matching type.
                MessagingCenter.Send<ContentPage>(this, "Login");
                _application.CallMain();
                MessagingCenter.Send(this, "AllowLandscape");
            }
            catch (Exception ex)
            {
                // Reports the error twice, once without properties and once tagged with file and
                // method names.
                Crashes.TrackError(ex);
                var properties = new Dictionary<string, string> {
                        { "File: Verification", "Method: OnSubmitVerification" }
                    };
                Crashes.TrackError(ex, properties);
                Console.WriteLine("========================" + ex);
                await DisplayAlert("Submit Verification Failed", ex.Message, "OK")
                    .ConfigureAwait(true);
            }
            finally
            {
                _loadingPageService.HideLoadingPage();
            }
        }

        private async void OnRequestCodeClicked(object sender, EventArgs e)
        {
            try
            {
                _loadingPageService.ShowLoadingPage();

                // Clears any earlier digits so a code typed for an old verification id is not
                // submitted with the new one.
                PinCodeControl.Clear();

                // Has no default arm, so a value outside both members would throw
                // SwitchExpressionException, which the catch below handles.
                string method = _method switch
                {
                    VerificationMethod.Sms => "sms",
                    VerificationMethod.Email => "email"
                };

                var result = await _authService.RequestVerificationCode(_email, method).ConfigureAwait(true);
                if (!result.IsSuccessful)
                {
                    await DisplayAlert("Error", result.Message, "OK")
                        .ConfigureAwait(true);
                    return;
                }

                // Saves the id for Verify, then shows the code area and fades it to full opacity
                // over 250 ms.
                _verificationId = result.Value.VerificationId;
                CodeStackLayout.IsVisible = true;
                await CodeStackLayout.FadeTo(1, 250)
                    .ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                var properties = new Dictionary<string, string> {
                        { "File: Verification", "Method: OnRequestVerification" }
                    };
                Crashes.TrackError(ex, properties);
                Console.WriteLine("========================" + ex);
                await DisplayAlert("Request Verification Failed", ex.Message, "OK")
                    .ConfigureAwait(true);
            }
            finally
            {
                _loadingPageService.HideLoadingPage();
            }
        }

        /// <summary>
        /// Handles the pin control's done event by passing the finished code straight to Verify.
        /// </summary>
        private void OnPinCodeInputDone(object sender, string code)
        {
            Verify(code);
        }

        private void OnVerifyCodeClicked(object sender, EventArgs e)
        {
            Verify(PinCodeControl.PinCode);
        }

        /// <summary>
        /// Applies the tab bar padding extension each time the page is given a new size.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }

        private enum VerificationMethod
        {
            Sms,
            Email
        }
    }
}
