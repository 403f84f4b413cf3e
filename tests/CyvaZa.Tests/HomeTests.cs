/*
 * Drives the app's home screens end to end through a Driver that taps, types and reads the screen
 * as text, against the Backend shared by the collection. Each test makes a fresh account with
 * NewUser or Student, logs it in on a new phone with LoggedIn, and asserts on lines of the screen
 * dump, passing that dump as the failure message. Tests that change shared server data, such as a
 * brochure's document, put it back in a finally block, because the fixture and its store outlive
 * each test. OpenCard finds a card by its title line and taps the element on the line below it.
 */
using System;
using System.IO;
using System.Linq;
using CyvaZa.Device;
using Server;
using Xunit;

namespace CyvaZa.Tests
{
    /// <summary>
    /// The "device" collection gives every test class in it the same Backend instance, and the
    /// assembly turns off test parallelization, so these tests run one at a time against one server
    /// and one store.
    /// </summary>
    [Collection("device")]
    public class HomeTests
    {
        readonly Backend backend;

        /// <summary>
        /// xUnit passes in the collection's Backend; this class neither creates nor disposes it.
        /// </summary>
        public HomeTests(Backend backend) => this.backend = backend;

        /// <summary>Taps the card's button (the line under its title) in the dashboard's card strip.</summary>
        static void OpenCard(Driver phone, string title)
        {
            var lines = phone.Screen().Split('\n');
            // Finds the first screen line that holds this card's title container; -1 means the
            // card is not on screen.
            var i = Array.FindIndex(lines, l => l.Contains("_textContainer: " + title));
            // On failure, the whole screen dump becomes the assertion message, which shows what
            // the phone displayed instead.
            Assert.True(i >= 0, string.Join("\n", lines));
            // The tappable element is taken to be the first space-separated word of the following
            // line, once its indentation is trimmed.
            phone.Tap(lines[i + 1].Trim().Split(' ')[0]);
        }

        [Fact]
        public void H1_TabChange_LoadsTheListeningPages()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            // NewUser names every account "Test" plus its id, with last name "User", so for id 7
            // the menu must show "StudentName: Test7 User".
            Assert.True(phone.WaitFor("StudentName: " + user.FirstName + " User"), phone.Screen());
            phone.Tap("Tab Classes");
            Assert.True(phone.WaitFor("TitleLabel: IELTS"), phone.Screen());
        }

        [Fact]
        public void H2_Dashboard_WelcomesTheUserByName()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            // Waiting for the name first gives the dashboard time to load; the welcome label is
            // then checked in a fresh dump.
            Assert.True(phone.WaitFor("NameLabel: " + user.FirstName + " User"), phone.Screen());
            Assert.Contains("Label: Welcome", phone.Screen());
        }

        /// <summary>
        /// Each row gives a quick-link tab, the title of a card in that tab, and a text that the
        /// page opened by the card must show: a page title, a navigation-stack line or a path.
        /// </summary>
        [Theory]
        [InlineData("Welcome", "Welcome to Brightfield Academy", "CustomWebView \"Welcome to Brightfield Academy\"")]
        [InlineData("Course catalogue", "View all courses", "== NavigationPage > TabbedHomePage > IconTabBarItemBase \"Dashboard\" > CourseSearchPage")]
        [InlineData("Your course content", "Algebra I", "NavigationPage \"Content\" > CourseLessonsPage")]
        [InlineData("Recommended courses", "English Composition", "> CourseDetailsPage")]
        [InlineData("Recommended content", "Ten Tips for the Speaking Test", "/featuredCL/5")]
        [InlineData("Full course catalogues", "TOEFL Preparation Catalogue", "CustomWebView \"TOEFL Preparation Catalogue\"")]
        public void H3_QuickLinks_OpenTheirPages(string tab, string card, string expected)
        {
            // Student(1) enrols the account in course 1, so the course content tab has a card to
            // open.
            var phone = backend.LoggedIn(backend.Student(1));
            // The last tab's label is awaited so the caller knows the tab strip has appeared.
            Assert.True(phone.WaitFor("Full course catalogues"), phone.Screen());
            // The welcome tab is the one shown first, so it is not tapped.
            if (tab != "Welcome")
                phone.Tap(tab);
            OpenCard(phone, card);
            Assert.True(phone.WaitFor(expected), phone.Screen());
        }

        [Fact]
        public void H3_QuickLinks_EmptyTabAndReturningToATab()
        {
            // A plain NewUser has no enrolments, which is what leaves the course content tab
            // empty.
            var phone = backend.LoggedIn(backend.NewUser());
            Assert.True(phone.WaitFor("Full course catalogues"), phone.Screen());
            phone.Tap("Your course content");
            Assert.Contains("No content at this time", phone.Screen());
            phone.Tap("Full course catalogues");
            phone.Tap("TOEFL Preparation Catalogue");
            Assert.Contains("Courses for the TOEFL iBT.", phone.Screen());
            // After leaving the catalogue tab and coming back, the test expects the other
            // catalogue's description again, not the one for the catalogue tapped before leaving.
            phone.Tap("Recommended content");
            phone.Tap("Full course catalogues");
            Assert.Contains("Courses for every IELTS band.", phone.Screen());
        }

        [Fact]
        public void H4_Menu_ShowsTheUserAndOpensEachRow()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            Assert.True(phone.WaitFor("StudentEmail: " + user.Email), phone.Screen());
            Assert.Contains("ProfilePicture: File: student.png", phone.Screen());
            // Each pair is a menu row and a text that the opened page's stack line must contain.
            // After every row, Back must land on the menu page again; otherwise the next row would
            // be tapped on the wrong page.
            foreach (var (row, page) in new[] { ("Profile", "> UserProfilePage"), ("Courses", "> CourseSearchPage"), ("Payments", "> PaymentTabbedPage"),
                ("Active Plan", "> ActivePlanPage"), ("Settings", "== Settings \"Settings\"") })
            {
                phone.Tap(row);
                // The row name is put before the dump, so a failure says which row broke.
                Assert.True(phone.WaitFor(page), row + "\n" + phone.Screen());
                phone.Back();
                Assert.True(phone.WaitFor("> MenuPage"), row + "\n" + phone.Screen());
            }
        }

        [Fact]
        public void H5_Profile_ShowsTheUsersDetails()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Profile");
            // One dump is read and all five labels are checked against it; the last name is always
            // "User" because NewUser sets it.
            var screen = phone.Screen();
            foreach (var shown in new[] { "StudentName: " + user.FirstName + " User", "NicknameLabel: " + user.FirstName, "FirstNameLabel: " + user.FirstName,
                "LastNameLabel: User", "EmailLabel: " + user.Email })
                Assert.Contains(shown, screen);
            phone.Tap("BackButton");
            Assert.Contains("> MenuPage", phone.Screen());
        }

        [Fact]
        public void H6_EditProfile_SavesAndShowsNewName()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Profile");
            // EditButton switches the page into editing here; tapped again after the fields are
            // filled, it saves.
            phone.Tap("EditButton");
            phone.Type("NicknameEditor", "Tess");
            phone.Type("FirstNameEditor", "Teresa");
            phone.Pick("GenderEditor", "Female");
            phone.Tap("EditButton");
            Assert.True(phone.WaitFor("ALERT Info Updated"), phone.Screen());
            phone.Answer("OK");
            Assert.Contains("StudentName: Teresa User", phone.Screen());
            Assert.Contains("GenderLabel: Female", phone.Screen());
            // NewUser returns the same object that sits in the store's user list, so the server's
            // update shows on it. The assertion expects "Female" to be saved as Sex 1.
            Assert.Equal(("Tess", "Teresa", 1), (user.Nickname, user.FirstName, user.Sex));
            phone.Back();
            // The menu is left and opened again, so its name label is read after the save.
            phone.Tap("Tab Dashboard");
            phone.Tap("Tab Menu");
            Assert.Contains("StudentName: Teresa User", phone.Screen());
        }

        /// <summary>
        /// The three cases are a first name of only a space, an empty last name, and no gender
        /// picked at all; null text marks the last case.
        /// </summary>
        [Theory]
        [InlineData("FirstNameEditor", " ")]
        [InlineData("LastNameEditor", "")]
        [InlineData("GenderEditor", null)]
        public void H6_EditProfile_EmptyFieldOrNoGender_AlertsAndSendsNothing(string field, string text)
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Profile");
            phone.Tap("EditButton");
            // In the blank-field cases a gender is picked first, so the blank field is the only
            // reason the form can refuse.
            if (text != null)
            {
                phone.Pick("GenderEditor", "Male");
                phone.Type(field, text);
            }
            phone.Tap("EditButton");
            Assert.True(phone.WaitFor("ALERT Info Update Failed"), phone.Screen());
            phone.Answer("OK");
            // The label still shows the old first name, and the stored user has no Sex; a new
            // account starts without one.
            Assert.Contains("FirstNameLabel: " + user.FirstName, phone.Screen());
            Assert.Null(user.Sex);
        }

        [Fact]
        public void H7_ProfilePicture_UploadsThePhotoAndShowsItInTheMenu()
        {
            var user = backend.NewUser();
            // A unique file name in the temp folder keeps separate runs from reading each other's
            // photo.
            var photo = Path.Combine(Path.GetTempPath(), "cyvaza-photo-" + Guid.NewGuid().ToString("N") + ".jpg");
            // The content is a small fixed byte array; later the test checks only that the
            // server's copy has exactly these bytes.
            File.WriteAllBytes(photo, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            phone.Tap("Profile");
            phone.Tap("Tab Dashboard");
            phone.Tap("Tab Menu");
            // The driver gets the path of the photo file before the picture is tapped.
            phone.Run("photo " + photo);
            phone.Tap("ProfilePicture");
            Assert.True(phone.WaitFor("ProfilePic/profile.jpg"), phone.Screen());
            // The server must hold exactly the bytes written to the file, under this user's id.
            Assert.Equal(File.ReadAllBytes(photo), backend.Store.ProfilePictures[user.Id]);
            phone.Tap("ProfilePicture"); // the camera again, cancelled: the picture stays
            phone.Back();
            phone.Tap("Tab Dashboard");
            phone.Tap("Tab Menu");
            // Single requires exactly one profile picture line; the saved path is the text after
            // "File: ".
            var saved = phone.Screen().Split('\n').Single(l => l.Contains("ProfilePicture: File: ")).Split("File: ")[1].Trim();
            Assert.EndsWith("ProfilePic/profile.jpg", saved);
            Assert.True(File.Exists(saved));
            phone.Tap("Settings");
            // Signing out must delete the saved picture from the phone's data, which the last
            // assertion checks.
            phone.Tap("Sign out");
            Assert.True(phone.WaitFor("== LoginPage"), phone.Screen());
            Assert.False(File.Exists(saved));
        }

        /// <summary>
        /// Each row gives a settings entry, the title of the web view it opens, and the server path
        /// that view must load.
        /// </summary>
        [Theory]
        [InlineData("Privacy Policy", "CustomWebView \"Privacy Policy\"", "/privacy")]
        [InlineData("About", "CustomWebView \"About Brightfield Academy\"", "/about")]
        [InlineData("User guide", "CustomWebView \"User Guide\"", "/student/user_guide_app")]
        public void H8_Settings_OpensTheBackendsPages(string row, string title, string path)
        {
            var phone = backend.LoggedIn(backend.NewUser());
            phone.Tap("Tab Menu");
            phone.Tap("Settings");
            phone.Tap(row);
            Assert.True(phone.WaitFor(title), phone.Screen());
            // The page must come from the test server's own address, followed by the row's path.
            Assert.Contains("WebView: " + backend.Server.Url + path, phone.Screen());
        }

        [Fact]
        public void H9_WebViewer_ShowsAPageWhoseTitleCannotBeFetched()
        {
            // The first welcome brochure is changed in the shared store. Its document is kept so
            // the finally block can restore it for later tests.
            var welcome = backend.Store.Brochures["welcome"][0];
            var document = welcome.Document;
            // Port 1 on the loopback address serves as a page whose title cannot be fetched.
            backend.InStore(s => welcome.Document = "http://127.0.0.1:1/welcome");
            var log = new StringWriter();
            var error = Console.Error;
            try
            {
                var phone = backend.LoggedIn(backend.NewUser());
                Assert.True(phone.WaitFor("Full course catalogues"), phone.Screen());
                // Error output is captured only while the card is opened, after login, so the
                // check covers what the viewer writes.
                Console.SetError(log);
                OpenCard(phone, "Welcome to Brightfield Academy");
                Assert.True(phone.WaitFor("WebView: http://127.0.0.1:1/welcome"), phone.Screen());
            }
            finally
            {
                // The console and the brochure are restored even when an assertion above throws.
                Console.SetError(error);
                backend.InStore(s => welcome.Document = document);
            }
            // The page must still open, and no unhandled exception text may reach standard error.
            Assert.DoesNotContain("Unhandled exception", log.ToString());
        }

        [Fact]
        public void H9_Viewers_ShowTheImageAndTheVideo()
        {
            var phone = backend.LoggedIn(backend.Student(1));
            phone.Tap("Tab Content");
            Assert.True(phone.WaitFor("Algebra I"), phone.Screen());
            phone.Tap("Algebra I");
            Assert.True(phone.WaitFor("Linear equations"), phone.Screen());
            phone.Tap("Linear equations");
            Assert.True(phone.WaitFor("diagram.png"), phone.Screen());
            phone.Tap("diagram.png");
            Assert.True(phone.WaitFor("== ImagePage \"diagram.png\""), phone.Screen());
            // The image and video viewers both load lesson files from the server's /files/courses
            // path.
            Assert.Contains("LessonImage: Uri: " + backend.Server.Url + "/files/courses/diagram.png", phone.Screen());
            phone.Back();
            phone.Tap("welcome.mp4");
            Assert.True(phone.WaitFor("== WebVideoPage \"welcome.mp4\""), phone.Screen());
            Assert.Contains("VideoPlayer VideoPlayer: " + backend.Server.Url + "/files/courses/welcome.mp4", phone.Screen());
        }
    }
}
