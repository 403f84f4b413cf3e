/*
 * These tests follow the Content and Menu tabs from course lists to lessons, files, homework,
 * quizzes and grades. `Open` is the common step: it waits for a text, taps it and waits for the
 * next page. `AlgebraLessons` and `Catalogue` build on it to reach the lessons of course 1 or the
 * course catalogue. Tests that change shared store data, such as a course or a quiz window, put it
 * back in a `finally` block so later tests see the seeded state.
 */
using System;
using System.IO;
using System.Linq;
using CyvaZa.Device;
using Server;
using Xunit;

namespace CyvaZa.Tests
{
    [Collection("device")]
    public class CourseTests
    {
        readonly Backend backend;

        public CourseTests(Backend backend) => this.backend = backend;

        static void Open(Driver phone, string text, string shows)
        {
            // Every wait fails with the screen dump, so a stalled step shows what the phone
            // displayed.
            Assert.True(phone.WaitFor(text), phone.Screen());
            phone.Tap(text);
            Assert.True(phone.WaitFor(shows), phone.Screen());
        }

        /// <summary>Content tab, then Algebra I: the lessons page of course 1.</summary>
        Driver AlgebraLessons(User user = null)
        {
            // Without a user argument, a new student enrolled in course 1 is used.
            var phone = backend.LoggedIn(user ?? backend.Student(1));
            phone.Tap("Tab Content");
            Open(phone, "Algebra I", "Label: Grades");
            return phone;
        }

        Driver Catalogue(User user)
        {
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Menu");
            Open(phone, "Courses", "Algebra I");
            return phone;
        }

        [Fact]
        public void C1_MyCourses_ListsEnrolledCoursesOrNotice()
        {
            var phone = backend.LoggedIn(backend.Student());
            phone.Tap("Tab Content");
            // A student created without course ids has no enrolled courses and sees the notice.
            Assert.True(phone.WaitFor("No content at this time"), phone.Screen());

            phone = backend.LoggedIn(backend.Student(1, 2));
            phone.Tap("Tab Content");
            Assert.True(phone.WaitFor("World History"), phone.Screen());
            Assert.Contains("Label: Algebra I", phone.Screen());
            Assert.Contains("09/01 08:00 am", phone.Screen());
        }

        [Fact]
        public void C2_CourseLessons_MergesLessonsAndQuizzesByDateThenGrades()
        {
            var screen = AlgebraLessons().Screen();
            var rows = new[] { "Linear equations", "Unit 1 quiz", "Inequalities", "Grades" }.Select(t => screen.IndexOf("Label: " + t)).ToList();
            // `IndexOf` returns -1 for a missing label, so `> 0` catches absent rows. The order
            // check then requires lessons and quizzes interleaved by date, with Grades last.
            Assert.True(rows.All(i => i > 0) && rows.SequenceEqual(rows.OrderBy(i => i)), screen);
        }

        [Fact]
        public void C3_CatalogueSearch_FiltersByThePicks()
        {
            var phone = Catalogue(backend.Student());
            Assert.DoesNotContain("World History", phone.Screen());
            phone.Tap("History");
            phone.Tap("Grade 10");
            Assert.True(phone.WaitFor("World History"), phone.Screen());
            Assert.DoesNotContain("Algebra I", phone.Screen());
        }

        [Fact]
        public void C4_CourseDetails_ShowsTheCourseOrAlertsWhenItCannotLoad()
        {
            var phone = Catalogue(backend.Student());
            Open(phone, "Algebra I", "Duration: 120 Class Hours");
            var screen = phone.Screen();
            Assert.Contains("Grade 9 Mathematics Algebra I", screen);
            Assert.Contains("files/courses/banner.png", screen);
            Assert.Contains("files/courses/logo.png", screen);
            Assert.Contains("Ann Lee", screen);

            // A course taken off the server after the list was shown: the page says so.
            phone = Catalogue(backend.Student());
            var course = backend.Store.Courses[0];
            // The course is removed after the catalogue list was shown, so opening it fails on the
            // server side.
            backend.InStore(s => s.Courses.Remove(course));
            try
            {
                phone.Tap("Algebra I");
                Assert.True(phone.WaitFor("ALERT Alert: Something went wrong"), phone.Screen());
            }
            finally { backend.InStore(s => s.Courses.Insert(0, course)); }
        }

        [Theory]
        [InlineData(false, "Purchase One on One Course")]
        [InlineData(true, "Contact your Manager")]
        public void C5_Purchase_OpensTheCoursePlan_EnterpriseContactsManager(bool enterprise, string button)
        {
            var phone = Catalogue(enterprise ? backend.Store.FindUser("cara@example.com") : backend.Student());
            Open(phone, "Algebra I", button);
            phone.Tap(button);
            // `WaitFor` returns false only after its timeout, so the row that expects no plan page
            // uses a shorter wait.
            Assert.Equal(!enterprise, phone.WaitFor("One on One Course: Algebra I", enterprise ? 3000 : 15000));
        }

        [Fact]
        public void C6_LessonContent_ListsHomeworkThenFiles_EvenWithoutHomework()
        {
            var phone = AlgebraLessons();
            Open(phone, "Linear equations", "glossary.txt");
            var screen = phone.Screen();
            // On the lesson page, homework must be listed above the files.
            Assert.True(screen.IndexOf("Equations practice") < screen.IndexOf("diagram.png"), screen);
            phone.Tap("BackButton");
            // This lesson has no homework but must still list its files.
            Open(phone, "Inequalities", "notes.pdf");
        }

        [Fact]
        public void C7_LessonFile_OpensTheViewerForItsType()
        {
            var phone = AlgebraLessons();
            Open(phone, "Linear equations", "glossary.txt");
            foreach (var (file, page, url) in new[] { ("diagram.png", "ImagePage", "Image LessonImage: Uri: http"), ("welcome.mp4", "WebVideoPage", "VideoPlayer: http"),
                ("notes.pdf", "CustomWebView", "viewer.html?file=http%3A%2F%2F"), ("worksheet.docx", "CustomWebView", "embed.aspx?wdDownloadButton=0&wdPrint=0&src=http%3A%2F%2F"),
                ("glossary.txt", "CustomWebView", "WebView: http") })
            {
                phone.Tap(file);
                // Each file type must open its own page titled with the file name, and the screen
                // must contain the address form expected for that viewer.
                Assert.True(phone.WaitFor($"== {page} \"{file}\"") && phone.Screen().Contains(url), phone.Screen());
                // Back returns to the lesson page for the next file.
                phone.Back();
            }
        }

        [Fact]
        public void C8_Homework_ListsItsFiles()
        {
            var phone = AlgebraLessons();
            Open(phone, "Linear equations", "Equations practice");
            Open(phone, "Equations practice", "BackButton: [Homework]");
            Open(phone, "worksheet.docx", "/op/embed.aspx?");
        }

        [Fact]
        public void C9_UploadHomework_SendsTheFileAndListsIt()
        {
            var user = backend.Student(1);
            var phone = AlgebraLessons(user);
            Open(phone, "Linear equations", "Equations practice");
            Open(phone, "Equations practice", "BackButton: [Homework]");
            // The user id in the file name keeps the name unique to this student.
            var path = Path.Combine(Path.GetTempPath(), $"essay-{user.Id}.txt");
            File.WriteAllText(path, "x = 2");
            phone.Run("file " + path);
            phone.Tap("UploadButton");
            Assert.True(phone.WaitFor(Path.GetFileName(path)), phone.Screen());
            // The uploaded bytes are read from the store by this user and homework id 21 and must
            // equal the text written to the file.
            backend.InStore(s => Assert.Equal("x = 2", System.Text.Encoding.UTF8.GetString(s.Uploads.Single(u => u.UserId == user.Id && u.HomeworkId == 21).Bytes)));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void C10_Quiz_ShowsTitleAndNotice_AlertOutsideItsWindow(bool open)
        {
            var quiz = backend.Store.Courses[0].Quizzes[0];
            // The quiz dates are saved so the `finally` block can restore them for other tests.
            var (date, end) = (quiz.Date, quiz.EndDate);
            if (open)
                backend.InStore(s => (quiz.Date, quiz.EndDate) = (DateTime.Now.AddHours(-1), DateTime.Now.AddHours(1)));
            try
            {
                var phone = AlgebraLessons();
                phone.Tap("Unit 1 quiz");
                Assert.Equal(!open, phone.WaitFor("ALERT Quiz: You cannot currently take the quiz at this time", 2000));
                if (!open)
                {
                    phone.Answer("Cancel");
                    // After Cancel, the quiz page must not appear at all.
                    Assert.False(phone.WaitFor("QuizTitleLabel", 2000), phone.Screen());
                    return;
                }
                Assert.True(phone.WaitFor("QuizTitleLabel: Unit 1 quiz"), phone.Screen());
                Assert.Contains("This feature isn't available yet", phone.Screen());
            }
            finally { backend.InStore(s => (quiz.Date, quiz.EndDate) = (date, end)); }
        }

        [Fact]
        public void C11_Grades_ShowsHomeworkQuizAndOverall()
        {
            var user = backend.Student(1);
            // One homework grade of 7 is added before login, so the page shows "7/10" and an
            // overall 70%.
            backend.InStore(s => s.HomeworkGrades.Add(new Grade(user.Id, 21, 7, "Good")));
            var phone = AlgebraLessons(user);
            Open(phone, "Grades", "7/10");
            var screen = phone.Screen();
            Assert.True(screen.IndexOf("Equations practice") < screen.IndexOf("Unit 1 quiz") && screen.Contains("Label: 70%"), screen);
        }
    }
}
