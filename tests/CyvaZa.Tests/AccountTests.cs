/*
 * End-to-end tests of the sign-in, sign-up, verification, password reset, language and exit flows,
 * driven on a simulated phone. Each test gets a fresh phone, and usually a fresh user, from the
 * shared backend fixture. It drives the UI by automation id or visible text, then checks the
 * rendered screen dump, the backend store's users and the outbox where the backend keeps the SMS
 * and mail it sends. Verification codes are read back from that outbox, so these steps depend on
 * the message text holding a six-digit number. xUnit runs the tests of the "device" collection one
 * at a time, never in parallel with each other.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Android.Content.PM;
using Android.OS;
using CyvaZa.Device;
using Xunit;

namespace CyvaZa.Tests
{
    [Collection("device")]
    public class AccountTests
    {
        readonly Backend backend;

        public AccountTests(Backend backend) => this.backend = backend;

        static void LogIn(Driver phone, string email, string password)
        {
            phone.Type("Email", email);
            phone.Type("Password", password);
            phone.Tap("SignInButton");
        }

        /// <summary>
        /// Takes the last message to that address, so after a second request the newer code wins.
        /// The code is the first run of six digits in the text. If nothing was sent to that
        /// address, Last throws; if the text has no six digits, the result is an empty string.
        /// </summary>
        string CodeSentTo(string to) => Regex.Match(backend.Store.Outbox.Last(m => m.To == to).Text, @"\d{6}").Value;

        static void EnterCode(Driver phone, string code)
        {
            // Zip pairs the six entry names with the code's characters and stops at the shorter
            // one. For example, "12345" fills First to Fifth and leaves Sixth untouched.
            foreach (var (entry, digit) in new[] { "First", "Second", "Third", "Fourth", "Fifth", "Sixth" }.Zip(code))
                phone.Type(entry + "PinCodeEntry", digit.ToString());
        }

        /// <summary>
        /// Casts the current activity to an Android Activity and reads its requested orientation;
        /// the cast throws if the current activity is of another type.
        /// </summary>
        static ScreenOrientation Orientation() => ((Android.App.Activity)Driver.CurrentActivity).RequestedOrientation;

        [Fact]
        public void A1_Start_WithoutUser_ShowsLoginOverTheTabShell()
        {
            var phone = backend.NewPhone();
            // The screen dump is passed as the message, so a failing check prints what the phone
            // showed.
            Assert.True(phone.Screen().Contains("== LoginPage"), phone.Screen());
            Assert.IsType<CyvaZa.Droid.MainActivity>(Driver.CurrentActivity);
            Assert.IsType<CyvaZa.Views.TabbedHomePage>(App.NavigationPage.CurrentPage);
        }

        [Fact]
        public void A2_LogIn_ShowsTheUsersNameOnTheDashboard()
        {
            var user = backend.NewUser();
            var phone = backend.NewPhone();
            phone.Tap("SignInButton");
            // Checked at once with Contains, whereas the server's answer to a wrong password is
            // awaited with WaitFor.
            Assert.Contains("ALERT Error: Email cannot be blank", phone.Screen());
            phone.Answer("OK");
            LogIn(phone, user.Email, "wrong");
            Assert.True(phone.WaitFor("The email or password is incorrect."), phone.Screen());
            phone.Answer("OK");
            // Only the password is retyped; the email from the failed attempt is expected to stay
            // in its field.
            phone.Type("Password", user.Password);
            phone.Tap("SignInButton");
            Assert.True(phone.WaitFor("NameLabel: " + user.FirstName + " " + user.LastName), phone.Screen());
        }

        [Fact]
        public void A2_LogIn_UnverifiedAccount_OffersVerification()
        {
            var user = backend.NewUser();
            // Set before logging in, so the login meets an unverified account and the test expects
            // a Verify choice in the alert.
            user.Verified = false;
            var phone = backend.NewPhone();
            LogIn(phone, user.Email, user.Password);
            Assert.True(phone.WaitFor("[Verify]"), phone.Screen());
            phone.Answer("Verify");
            Assert.Contains("== VerificationPage", phone.Screen());
        }

        /// <summary>
        /// With remember set to true the dashboard name must survive a restart; with it set to
        /// false the app must come back to the login page.
        /// </summary>
        [Theory]
        [InlineData(true, "NameLabel: ")]
        [InlineData(false, "== LoginPage")]
        public void A3_RememberMe_KeepsTheUserAcrossARestart(bool remember, string expected)
        {
            var user = backend.NewUser();
            var phone = backend.NewPhone();
            // Tapped only when remember is false, so the test relies on the box starting ticked.
            if (!remember)
                phone.Tap("RememberMeCheckBox");
            LogIn(phone, user.Email, user.Password);
            // Waits for the tab shell so that the login has finished before the restart.
            Assert.True(phone.WaitFor("Tab Dashboard"));
            phone.Restart();
            Assert.True(phone.WaitFor(expected), phone.Screen());
        }

        [Fact]
        public void A4_A8_SignUp_VerifyBySms_LogsTheNewUserIn()
        {
            var phone = backend.NewPhone();
            phone.Tap("SignUpButton");
            // Submitting the empty form first must raise the blank-first-name alert.
            phone.Tap("SignupButton");
            Assert.Contains("First Name cannot be blank.", phone.Screen());
            phone.Answer("OK");
            phone.Type("FirstNameEntry", "Zoe");
            phone.Type("LastNameEntry", "Wu");
            // This address must already belong to a backend user, so the first full submit is
            // refused with "User already exists".
            phone.Type("EmailEntry", "amy@example.com");
            phone.Type("PasswordEntry", "zoe-pass1");
            phone.Type("ConfirmPasswordEntry", "zoe-pass1");
            phone.Type("PhoneNumberEntry", "+15550777");
            phone.Tap("AgreeTermsCheckBox");
            phone.Tap("SignupButton");
            Assert.True(phone.WaitFor("User already exists"), phone.Screen());
            phone.Answer("OK");
            // Only the email changes; every other field keeps the value typed above for the second
            // submit.
            phone.Type("EmailEntry", "zoe@example.com");
            phone.Tap("SignupButton");
            phone.Tap("SmsLabel");
            phone.Tap("Request Code");
            Assert.True(phone.WaitFor("FirstPinCodeEntry"), phone.Screen());
            // Builds a wrong code by adding one to each digit, wrapping 9 to 0, so every digit
            // differs from the one sent. For example, 123459 becomes 234560.
            EnterCode(phone, new string(CodeSentTo("+15550777").Select(c => c == '9' ? '0' : (char)(c + 1)).ToArray()));
            Assert.True(phone.WaitFor("ALERT Error"), phone.Screen());
            phone.Answer("OK");
            Assert.Contains("== VerificationPage", phone.Screen());
            // Requests a new code; CodeSentTo then reads the latest message, so the code entered
            // is the fresh one.
            phone.Tap("Request Code");
            EnterCode(phone, CodeSentTo("+15550777"));
            Assert.True(phone.WaitFor("NameLabel: Zoe Wu"), phone.Screen());
        }

        [Fact]
        public void A5_SignUpLanguage_ChangesThePlaceholders()
        {
            var phone = backend.NewPhone();
            phone.Tap("SignUpButton");
            phone.Tap("中文");
            Assert.Contains("FirstNameEntry.Entry:  (名)", phone.Screen());
        }

        [Fact]
        public void A6_TermsOfUse_OpensTheWebViewerOnTheBackendsPage()
        {
            var phone = backend.NewPhone();
            phone.Tap("SignUpButton");
            phone.Tap("Terms of use");
            // Passes once the screen shows the /tos path of the backend's page.
            Assert.True(phone.WaitFor("/tos"), phone.Screen());
        }

        [Fact]
        public void A7_ForgotPassword_MailsANewPasswordAndOpensTheMailApp()
        {
            var user = backend.NewUser();
            var phone = backend.NewPhone();
            phone.Tap("ForgotButton");
            phone.Tap("ResetButton");
            // Any alert is accepted here; its text is not checked.
            Assert.Contains("ALERT", phone.Screen());
            phone.Answer("OK");
            phone.Type("Email", user.Email);
            phone.Tap("ResetButton");
            Assert.True(phone.WaitFor("Check email"), phone.Screen());
            // The reset mail is found in the backend's outbox by its recipient.
            Assert.Contains(backend.Store.Outbox, m => m.To == user.Email);
            phone.Tap("CheckEmailButton");
            // A notice holding a mailto: URI shows that the app asked the system to open mail.
            Assert.Contains(SystemNotices.All, n => n.Contains("mailto:"));
        }

        [Fact]
        public void A9_A10_AccountLanguage_ThenSignOut()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Settings");
            phone.Tap("Language");
            phone.Tap("中文");
            // Either translated tab label is accepted. Because of the ||, the second WaitFor runs
            // only if the first fails.
            Assert.True(phone.WaitFor("Tab 菜单") || phone.WaitFor("Tab 仪表盘"), phone.Screen());
            // The chosen language must also be saved on the backend user.
            Assert.Equal("zh-CN", user.Language);
            phone.Tap(phone.Screen().Contains("Tab 菜单") ? "Tab 菜单" : "5");
            phone.Tap("设置");
            phone.Tap("退出");
            Assert.True(phone.WaitFor("== LoginPage"), phone.Screen());
            // The restart after signing out must still land on the login page, which shows the
            // saved session was cleared.
            phone.Restart();
            Assert.True(phone.WaitFor("== LoginPage"), phone.Screen());
        }

        [Fact]
        public void A12_A13_LoginShowsTheLoadingOverlay_OrientationFollowsThePages()
        {
            var user = backend.NewUser();
            user.Verified = false;
            var phone = backend.NewPhone();
            // Modal pages are collected as they are pushed, because the loading page can already
            // be gone when the screen is read.
            var pushed = new System.Collections.Generic.List<Xamarin.Forms.Page>();
            Xamarin.Forms.Application.Current.ModalPushed += (s, e) => pushed.Add(e.Modal);
            // The login page starts locked to portrait.
            Assert.Equal(ScreenOrientation.Portrait, Orientation());
            LogIn(phone, user.Email, user.Password);
            Assert.True(phone.WaitFor("[Verify]"), phone.Screen());
            Assert.Contains(pushed, p => p is CyvaZa.Views.LoadingPage);
            phone.Answer("Verify");
            Assert.DoesNotContain("LoadingPage", phone.Screen());
            phone.Tap("Request Code");
            Assert.True(phone.WaitFor("FirstPinCodeEntry"), phone.Screen());
            EnterCode(phone, CodeSentTo(user.Phone));
            // Polls for up to 15000 ms until the orientation becomes Unspecified, which must
            // happen between entering the code and the dashboard's return to portrait.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => Orientation() == ScreenOrientation.Unspecified, 15000));
            Assert.True(phone.WaitFor("Tab Dashboard"), phone.Screen());
            Assert.Equal(ScreenOrientation.Portrait, Orientation());
        }

        [Fact]
        public void A11_BackTwiceOnLogin_ClosesTheApp()
        {
            var phone = backend.NewPhone();
            // The first Back only shows a warning; the second Back closes the app.
            phone.Back();
            Assert.Contains("Press Back Again to exit App.", phone.Screen());
            phone.Answer("OK");
            phone.Back();
            Assert.Contains("(the app is closed)", phone.Screen());
        }
    }
}
