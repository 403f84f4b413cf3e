using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaZa.Extensions;
using CyvaZa.Helpers;
using CyvaZa.Services;
using CyvaZa.Services.Auth;
using CyvaZa.Views.Base;
using Xamarin.Forms;

namespace CyvaZa
{
    public partial class LoginPage : ContentPageBase
    {
        #region Constants

        const bool RememberMeDefaultValue = true;

        #endregion

        #region Fields

        readonly IAuthService _authService;
        readonly ILodingPageService _loadingPageService;
        readonly App _application;

        #endregion

        #region Properties
        public bool IsExit { get; private set; }
        #endregion

        public object loginInfo;
        #region Constructors
        public LoginPage()
        {
            _authService = DependencyService.Get<IAuthService>();
            _loadingPageService = DependencyService.Get<ILodingPageService>();
            _application = (App)Application.Current;

            try
            {

                InitializeComponent();
                HideToolbar();

                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Button.SetUseDefaultPadding(ForgotButton, false);
                Xamarin.Forms.PlatformConfiguration.AndroidSpecific.Button.SetUseDefaultShadow(ForgotButton, false);

                IsExit = false;

                Email.ReturnCommand = new Command(() => Password.Focus());
                Password.ReturnCommand = new Command(() => SignInClicked(null, EventArgs.Empty));

                RememberMeCheckBox.IsChecked = RememberMeDefaultValue;
                _application.SetRememberMe(RememberMeDefaultValue);

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("Error: " + ex);
            }

        }

        #endregion

        #region Methods

        void ClearEmail(object sender, EventArgs e)
        {
            Email.Text = string.Empty;
        }

        void ClearPassword(object sender, EventArgs e)
        {
            Password.Text = string.Empty;
        }

        void OnRememberMeChecked(object sender, EventArgs e)
        {
            _application.SetRememberMe(RememberMeCheckBox.IsChecked);
        }

        async void OnSignUpClicked(object sender, EventArgs e)
        {
            SignUpButton.IsEnabled = false;
            await Navigation.PushModalAsync(new SignupPage()).ConfigureAwait(true);
            SignUpButton.IsEnabled = true;
        }
        async void OnForgotPasswordClicked(object sender, EventArgs e)
        {
            ForgotButton.IsEnabled = false;
            await Navigation.PushModalAsync(new ForgotPasswordPage()).ConfigureAwait(true);
            ForgotButton.IsEnabled = true;
        }

        async void SignInClicked(object sender, EventArgs e)
        {
            await LoginAsync().ConfigureAwait(false);
        }

        async Task LoginAsync()
        {
            if (string.IsNullOrEmpty(Email.Text))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("EmailCannotBeBlank"), _.GetString("OK")).ConfigureAwait(true);
                return;
            }
            if (string.IsNullOrEmpty(Password.Text))
            {
                await DisplayAlert(_.GetString("Error"), _.GetString("PasswordCannotBeBlank"), _.GetString("OK")).ConfigureAwait(true);
                return;
            }


            AuthResult loginResult = null;
            try
            {
                _loadingPageService.ShowLoadingPage();
                loginResult = await _authService.SignInAsync(Email.Text, Password.Text).ConfigureAwait(true);
                
                if (loginResult.IsSuccessful)
                {
                    var model = loginResult.UserInfo;
                    Analytics.TrackEvent("Login Success");
                    _application.SetAuthToken(model.Token);
                    await _application.SetUser(model);

                    MessagingCenter.Send<ContentPage>(this, "Login");
                    MessagingCenter.Send(this, "AllowLandscape");
                    _application.CallMain();
                    return;
                }
                else
                {
                    Analytics.TrackEvent("Login Failed");

                    if (loginResult.Error != AuthResult.ErrorType.VerificationRequired)
                    {

                        await DisplayAlert(_.GetString("Error"), loginResult.Message, _.GetString("OK")).ConfigureAwait(true);
                        return;
                    }
                    else
                    {
                        bool res = await DisplayAlert(_.GetString("VerifyErrorTitle"), loginResult.Message, _.GetString("ActionVerify"), _.GetString("Cancel")).ConfigureAwait(true);
                        if (res) await Navigation.PushModalAsync(new VerificationPage(Email.Text)).ConfigureAwait(true);
                    }
                }

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Dictionary<string, string> eProperties = new Dictionary<string, string>() { { "File: LoginPage", "Method: OnSaveAsync" } };
                Crashes.TrackError(ex, eProperties);
            }
            finally
            {
                hideloading();
#if __IOS__
                if (loginResult?.IsSuccessful == true)
                    await DisplayAlert(_.GetString("VerifyErrorTitle"), "By closing this message, you will proceed to your home page that has empty information. Simply pull down to refresh. Sorry for the inconvenience. ", _.GetString("ActionVerify")).ConfigureAwait(true);

#endif

            }

        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            MessagingCenter.Send(this, "PreventLandscape");

            LogoImageOld.IsVisible = false;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();

        }


        protected override bool OnBackButtonPressed()
        {
            if (!IsExit && Device.RuntimePlatform == Device.Android)
            {
                IsExit = true;
                DisplayAlert("Alert", "Press Back Again to exit App.", "OK");
            }
            else if (IsExit)
            {
                DependencyService.Get<ICloseApplication>().CloseApplication();
                return base.OnBackButtonPressed();
            }
            return IsExit;

        }

        public void hideloading()
        {
            _loadingPageService.HideLoadingPage();
        }
        #endregion

        #region DTO

        public class LoginError
        {
            public List<string> non_field_errors { get; set; }
        }

        #endregion

    }
}
