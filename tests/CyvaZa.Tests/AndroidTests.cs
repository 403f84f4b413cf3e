/*
 * Each test here drives the Android build of the app through a `Driver` obtained from the shared
 * `Backend` and then checks the screen text or the server store. `OnPhone` toggles the
 * `NO_GOOGLE_SERVICES` variable so that theory rows can run on phones with and without those
 * services. `TokenOf` polls the store until the login has delivered a push token. The remaining
 * tests cover incoming pushes, the speaking recorder, the back-button exit and the custom
 * renderers.
 */
using System;
using System.Linq;
using System.Threading;
using CyvaZa.Device;
using Server;
using Xunit;

namespace CyvaZa.Tests
{
    /// <summary>
    /// The "device" collection keeps these tests from running in parallel with each other, and
    /// xUnit injects the shared `Backend` through the constructor.
    /// </summary>
    [Collection("device")]
    public class AndroidTests
    {
        readonly Backend backend;

        public AndroidTests(Backend backend) => this.backend = backend;

        /// <summary>Runs on a phone with or without Google services (the device setting).</summary>
        static void OnPhone(bool google, Action test)
        {
            // A null value deletes the variable, so only the row without services sees it set. The
            // `finally` deletes it again so that later tests start from the default.
            Environment.SetEnvironmentVariable("NO_GOOGLE_SERVICES", google ? null : "1");
            try { test(); }
            finally { Environment.SetEnvironmentVariable("NO_GOOGLE_SERVICES", null); }
        }

        PushToken TokenOf(User user)
        {
            // The loop polls every 100 ms for up to ten seconds, because registration reaches the
            // server asynchronously after login. It returns null on timeout so that
            // `Assert.NotNull` reports the failure.
            for (var end = DateTime.UtcNow.AddSeconds(10); DateTime.UtcNow < end; Thread.Sleep(100))
                if (backend.InStore(s => s.PushTokens.FirstOrDefault(t => t.UserId == user.Id)) is PushToken token)
                    return token;
            return null;
        }

        [Theory]
        [InlineData(true, "GOOGLE", "fcm-")]
        [InlineData(false, "BAIDU", ";")]
        public void D2_PushRegistration_TokenReachesServerAfterLogin(bool google, string platform, string tokenPart) => OnPhone(google, () =>
        {
            var user = backend.NewUser();
            backend.LoggedIn(user);
            var token = TokenOf(user);
            Assert.NotNull(token);
            // Comparing both values as a single tuple shows both of them in one failure message.
            Assert.Equal((platform, user.Email), (token.Platform, token.Email));
            Assert.Contains(tokenPart, token.Token);
        });

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void D3_IncomingPush_ShowsUnreadMessage(bool google) => OnPhone(google, () =>
        {
            var phone = backend.NewPhone();
            // The row's boolean is appended to the text ("True" or "False"), so each row looks for
            // its own message.
            phone.Run("push Class moved to 5pm " + google);
            Assert.Contains("Unread Message: Class moved to 5pm " + google, phone.Screen());
        });

        [Fact]
        public void D4_Speaking_PlaysThePromptAndRecordsTwice()
        {
            var phone = backend.LoggedIn(backend.NewUser());
            foreach (var target in new[] { "Tab Content", "Tab Study", "ieltsButton", "Speaking" })
                phone.Tap(target);
            // The failure message of each assert is the current screen dump.
            Assert.True(phone.WaitFor("[Activity]"), phone.Screen());
            phone.Tap("Activity");
            phone.Tap("Ready");
            Assert.True(phone.WaitFor("Get ready to Record your response!", 30000), phone.Screen());
            var log = new System.IO.StringWriter();
            var console = Console.Out;
            // Console output is captured only across the two record and stop cycles, so that any
            // crash report written there can be checked at the end.
            Console.SetOut(log);
            try
            {
                for (int i = 0; i < 2; i++)
                {
                    phone.Tap("FontAwesomeLabelSolid");
                    Assert.Contains("Label: Test", phone.Screen());
                    phone.Tap("FontAwesomeLabelSolid");
                }
            }
            finally { Console.SetOut(console); }
            Assert.Contains("Get ready to Record your response!", phone.Screen());
            Assert.DoesNotContain("[Crashes]", log.ToString());
        }

        [Fact]
        public void D5_BackTwiceOnDashboard_ClosesTheApp()
        {
            var phone = backend.LoggedIn(backend.NewUser());
            // The first Back only raises the exit prompt, and the app closes on the second Back
            // after the prompt is dismissed.
            phone.Back();
            Assert.Contains("ALERT Alert: Press Back Again to exit App.", phone.Screen());
            phone.Answer("OK");
            phone.Back();
            Assert.Equal("(the app is closed)", phone.Screen());
        }

        [Fact]
        public void D6_Renderers_ShowOnTheirElements()
        {
            var user = backend.NewUser();
            // An unverified user stops at the verify prompt after sign-in, which is the page that
            // holds the SMS icon being checked.
            user.Verified = false;
            var phone = backend.NewPhone();
            Assert.Contains("CustomEntry Email.Entry:  (Email) {background fill #FFFFFFFF}", phone.Screen());
            Assert.Contains("BoxView {clip round 0,0,656,2 r32}", phone.Screen());
            phone.Type("Email", user.Email);
            phone.Type("Password", user.Password);
            phone.Tap("SignInButton");
            Assert.True(phone.WaitFor("[Verify]"), phone.Screen());
            phone.Answer("Verify");
            Assert.Contains("FontAwesomeLabelLight SmsIcon: [] {typeface fa-light-300.otf}", phone.Screen());
        }
    }
}
