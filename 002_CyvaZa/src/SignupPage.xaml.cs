/*
 * Runs the sign-up form: it fills the language picker, sets up the clear buttons and writes every
 * visible text in the chosen language. When the user submits, all fields are checked locally and
 * every failed rule is gathered into one alert. Only a form with no errors reaches the auth
 * service, and a loading overlay stays up during that call. The result then decides the next step:
 * open the verification page, go back to login, or show the server's message. Picking another
 * language rewrites the texts, and tapping a terms or policy link opens a web view.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Plugin.InputKit.Shared.Controls;
using CyvaZa.Extensions;
using CyvaZa.Helpers;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Auth;
using CyvaZa.Services.Localization;
using CyvaZa.UserControls;
using CyvaZa.Views;
using CyvaZa.Views.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignupPage : ContentPageBase
    {
        /// <summary>
        /// Loading overlay service. The server call and the link handler each show it and then hide
        /// it again.
        /// </summary>
        private readonly ILodingPageService _lodingPageService;
        private readonly IAuthService _authService;
        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// The services are resolved before InitializeComponent. InitializeControls must run after
        /// it, because it uses both the named controls and the localization service.
        /// </summary>
        public SignupPage()
        {
            _lodingPageService = DependencyService.Get<ILodingPageService>();
            _authService = DependencyService.Get<IAuthService>();
            _localizationService = DependencyService.Get<ILocalizationService>();
            InitializeComponent();
            InitializeControls();
        }

        private void InitializeControls()
        {
            // The picker gets a fresh collection from the service and is then preselected with the
            // current language.
            LanguagesPicker.ItemsSource = new ObservableCollection<LanguageObject>(_localizationService.GetLanguages());
            LanguagesPicker.SelectedItem = _localizationService.GetCurrentLanguage();
            SetCleaningButton(FirstNameEntry);
            SetCleaningButton(LastNameEntry);
            SetCleaningButton(EmailEntry);
            SetCleaningButton(PasswordEntry);
            SetCleaningButton(ConfirmPasswordEntry);
            SetCleaningButton(PhoneNumberEntry);
            SetCleaningButton(SchoolCodeEntry);
            UpdateLocalizationsStrings();
        }

        /// <summary>
        /// This runs at construction and after every language change. Any localized text not set
        /// here will stay in the old language after a switch.
        /// </summary>
        private void UpdateLocalizationsStrings()
        {
            FirstNameEntry.Placeholder = _.GetString("First_Name");
            LastNameEntry.Placeholder = _.GetString("Last_Name");
            EmailEntry.Placeholder = _.GetString("Email");
            PasswordEntry.Placeholder = _.GetString("Password");
            ConfirmPasswordEntry.Placeholder = _.GetString("Confirm_Password");
            PhoneNumberEntry.Placeholder = _.GetString("Phone_Number");
            SchoolCodeEntry.Placeholder = _.GetString("School_Code");
            AgreeTermsCheckBox.Text = _.GetString("I_agree_to_the_Terms_of_Use");
            SignupButton.Text = _.GetString("SignUp");
            ByCreatingAnAccountSpan.Text = _.GetString("By_Creating_An_Account");
            TermsOfUseSpan.Text = _.GetString("Terms_of_use");
            AndSpan.Text = _.GetString("_and_");
            PrivacyPolicySpan.Text = _.GetString("Privacy_Policy");
        }

        /// <summary>
        /// The lambda captures this entry, so each trailing icon clears only its own field.
        /// </summary>
        private void SetCleaningButton(IconEntry iconEntry)
        {
            iconEntry.TrailingIconSource = ImageSource.FromFile("Clear.png");
            iconEntry.TrailingIconClicked += (_, __) => { iconEntry.Text = string.Empty; };
        }

        /// <summary>
        /// Any picked item that is not a LanguageObject is ignored. ConfigureAwait(true) resumes on
        /// the UI thread, which the control updates below need.
        /// </summary>
        private async void OnLanguagePicked(object sender, object item)
        {
            if (!(item is LanguageObject lang)) return;
            await _localizationService.SetLanguageAsync(lang).ConfigureAwait(true);
            UpdateLocalizationsStrings();
        }

        /// <summary>
        /// Validation does not stop at the first failure. Each failed rule adds its own line, so
        /// one alert lists every problem. The school code is not checked and is sent as entered.
        /// </summary>
        private async void OnSave(object sender, EventArgs e)
        {
            var str = new StringBuilder();

            if (!AgreeTermsCheckBox.IsChecked)
                str.AppendLine("You must agree to our Terms of Service before continuing.");
            if (string.IsNullOrWhiteSpace(FirstNameEntry.Text)) str.AppendLine("First Name cannot be blank.");
            if (string.IsNullOrWhiteSpace(LastNameEntry.Text)) str.AppendLine("Last Name cannot be blank.");

            // The local part may hold word characters, dots, hyphens and plus signs. The domain
            // starts with one label without dots, followed by one or more dot-suffixes of 2 to 5
            // word characters. For example, a domain of mail, then .co, then .uk passes, while a
            // final suffix of one character fails.
            if (string.IsNullOrWhiteSpace(EmailEntry.Text))
            {
                str.AppendLine("Email cannot be blank.");
            }
            else if (!Regex.Match(EmailEntry.Text,
                @"^([\w\.\-\+]+)@([\w\-]+)((\.(\w){2,5})+)$").Success)
            {
                str.AppendLine("Please enter a valid email.");
            }

            if (string.IsNullOrWhiteSpace(PasswordEntry.Text)) str.AppendLine("Password cannot be blank.");
            // The mismatch check only runs when the confirm field is filled. With an empty
            // password and a confirm value of "x", both "Password cannot be blank." and "Passwords
            // do not match." are added.
            if (string.IsNullOrWhiteSpace(ConfirmPasswordEntry.Text))
                str.AppendLine("Confirm password cannot be blank.");
            else if (PasswordEntry.Text != ConfirmPasswordEntry.Text)
                str.AppendLine("Passwords do not match.");
            if (string.IsNullOrWhiteSpace(PhoneNumberEntry.Text)) str.AppendLine("Phone number cannot be blank.");

            // Any collected message blocks the server call.
            if (str.Length > 0)
            {
                await DisplayAlert("Sign up error", str.ToString(), "OK")
                    .ConfigureAwait(true);
                return;
            }

            await SignUpServerCallAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// The finally block hides the overlay on every path: success, each alert branch, and any
        /// exception.
        /// </summary>
        private async Task SignUpServerCallAsync()
        {
            try
            {
                _lodingPageService.ShowLoadingPage();
                var result = await _authService.SignUpAsync(FirstNameEntry.Text, LastNameEntry.Text,
                    EmailEntry.Text, PasswordEntry.Text, ConfirmPasswordEntry.Text,
                    PhoneNumberEntry.Text, SchoolCodeEntry.Text).ConfigureAwait(true);

                switch (result.Type)
                {
                    case SignUpResultType.SignUpped:
                        // The typed email is passed on so the verification step can use it.
                        await Navigation.PushModalAsync(new VerificationPage(EmailEntry.Text))
                            .ConfigureAwait(true);
                        break;
                    case SignUpResultType.UserExists:
                        Analytics.TrackEvent("Signup Failed");
                        // The two-button DisplayAlert returns true only for "OK". Only then does
                        // the page pop back, and Cancel keeps the user on the form.
                        if (await DisplayAlert("User already exists", "Please use the login page to access your account.",
                            "OK", "Cancel").ConfigureAwait(true))
                            await Navigation.PopAsync().ConfigureAwait(true);
                        break;
                    case SignUpResultType.BadResponse:
                        Analytics.TrackEvent("Signup Failed.");
                        Console.WriteLine(result.Message);
                        await DisplayAlert("Account Creation Failed", result.Message, "OK").ConfigureAwait(true);
                        break;
                    default:
                        // An unknown result type throws here. The catch below reports it and shows
                        // its message like any other failure.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception ex)
            {
                // The error is reported, written to the console and shown to the user, so the page
                // stays open after any failure.
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    {"File: SignUp", "Method: OnSave"}
                });
                Console.WriteLine("========================" + ex);
                await DisplayAlert("Account Creation Failed", ex.Message, "OK").ConfigureAwait(true);
            }
            finally
            {
                _lodingPageService.HideLoadingPage();
            }
        }

        private async void ClickCommand(object sender, EventArgs args)
        {
            _lodingPageService.ShowLoadingPage();
            // The cast requires a tap gesture. Its parameter is appended to UrlConstant.HOST to
            // build the page address.
            var argument = ((TappedEventArgs) args).Parameter;

            await Navigation.PushModalAsync(new CustomWebView(UrlConstant.HOST + argument.ToString())).ConfigureAwait(true);
            _lodingPageService.HideLoadingPage();
        }


        /// <summary>
        /// The extension runs after the base layout, on every size change.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }

        public class ErrObj
        {
            public int status { get; set; }
            public string detail { get; set; }
            public string title { get; set; }
            public Source source { get; set; }
        }

        public class Source
        {
            public string pointer { get; set; }
        }
    }
}
