/*
 * These tests cover the Classes and Messaging tabs end to end. They seed or change data through
 * `backend.InStore`, drive the phone, and then assert on both the screen and the store. Helpers
 * build on each other: `Choose` and `TapLine` do single UI steps, `Scheduling` goes from login to
 * a chosen course and subject, `Booked`, `MyClasses` and `Details` create a booking and open its
 * list or detail page, and `Thread` and `Chat` do the same for message threads. Times are built in
 * local time from `Day` and converted to UTC before they are stored.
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
    public class ClassesTests
    {
        readonly Backend backend;

        public ClassesTests(Backend backend) => this.backend = backend;

        /// <summary>
        /// Midnight of the local day three days ahead, computed once and shared by every test in
        /// the class. `Day.AddHours(n)` is therefore n o'clock local time, and bookings on it lie
        /// outside the 24-hour window that blocks cancelling.
        /// </summary>
        static readonly DateTime Day = DateTime.Now.Date.AddDays(3);

        /// <summary>Taps the first (or last) line of the screen that matches.</summary>
        static void TapLine(Driver phone, Func<string, bool> match, bool last = false)
        {
            // `First` and `Last` throw when no line matches, so a missing element fails the test
            // at this point.
            var lines = phone.Screen().Split('\n').Where(match);
            var line = last ? lines.Last() : lines.First();
            // The tapped target is the first space-separated word of the trimmed line, for example
            // "X" for a line "  X Button: [5]".
            phone.Tap(line.Trim().Split(' ')[0]);
        }

        static void Choose(Driver phone, string dropdown, string item)
        {
            // The dropdown opens through its header label, and the list item becomes tappable only
            // after that.
            phone.Tap(dropdown + ".HeaderTitleLabel");
            phone.Tap(item);
        }

        static void TapDay(Driver phone, DateTime day)
        {
            // This advances by at most one month. Every date the tests use is at most nine days
            // ahead, so it lies in this month or the next.
            if (day.Month != DateTime.Now.Month)
                phone.Tap("NextMonthButton");
            // The bracket in the suffix keeps day 2 from matching "Button: [12]" or "Button:
            // [22]", because those end in "[12]" and "[22]".
            TapLine(phone, l => l.TrimEnd().EndsWith("Button: [" + day.Day + "]"));
        }

        (User, Driver) Scheduling(string course = "IELTS", string subject = "Speaking")
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Classes");
            // The title label appears only after the course list has loaded from the server, so
            // choosing earlier would find no item.
            Assert.True(phone.WaitFor("TitleLabel: " + course), phone.Screen());
            Choose(phone, "AssessmentDropdown", course);
            Choose(phone, "SubjectDropdown", subject);
            return (user, phone);
        }

        /// <summary>A tutor who teaches no subject, so no list of free slots shows them.</summary>
        Tutor NewTutor(string lastName, string photo) => backend.InStore(s =>
        {
            // The new id is one more than the current maximum, so it cannot collide with seeded
            // tutors.
            var tutor = new Tutor { Id = s.Tutors.Max(t => t.Id) + 1, FirstName = "Tom", LastName = lastName, Photo = photo };
            s.Tutors.Add(tutor);
            return tutor;
        });

        /// <summary>
        /// The start time is converted to UTC because the store keeps class times in UTC and the
        /// app shows them in local time.
        /// </summary>
        Booking Booked(User user, DateTime start) => backend.InStore(s => s.Book(user.Id, 1, 1, 3, null, start.ToUniversalTime(), 60, ""));

        Driver MyClasses(User user)
        {
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Classes");
            // The Classes tab is tapped first, and then the last screen line mentioning "Tab
            // Classes", which the tests use to reach the list of the user's own bookings.
            TapLine(phone, l => l.Contains("Tab Classes"), last: true);
            return phone;
        }

        Driver Details(User user, DateTime start, out Booking booking)
        {
            // The booking is made before login so that the list loaded on the phone already
            // contains it. It is returned through `out` so that callers can check its status
            // afterwards.
            booking = Booked(user, start);
            var phone = MyClasses(user);
            // The list shows the tutor's first name and last-name initial, and tapping that name
            // opens the detail page.
            phone.Tap("Ann L");
            Assert.True(phone.WaitFor("TestLabel: IELTS"), phone.Screen());
            return phone;
        }

        [Fact]
        public void K1_ClassesTab_CourseDropDownFilledFromServer()
        {
            var phone = backend.LoggedIn(backend.NewUser());
            phone.Tap("Tab Classes");
            Assert.True(phone.WaitFor("TitleLabel: TOEFL"), phone.Screen());
            // The header still shows its placeholder, because loading the course items does not
            // select one.
            Assert.Contains("AssessmentDropdown.HeaderTitleLabel: Course", phone.Screen());
        }

        [Fact]
        public void K2_CourseSubjectAndDay_ShowsFreeSlotsOfThatDay()
        {
            var (_, phone) = Scheduling();
            TapDay(phone, Day);
            Assert.True(phone.WaitFor("NameLabel: Ann Lee"), phone.Screen());
            // The free slot of the seeded tutor starts at midnight, shown as "12:00 am" after the
            // dd/MM date.
            Assert.Contains("DateLabel: " + Day.ToString("dd/MM") + "   12:00 am", phone.Screen());
        }

        [Fact]
        public void K2_DayWithoutFreeTutor_ShowsNoClasses()
        {
            var (_, phone) = Scheduling("TOEFL", "Listening");
            // Days 3 to 9 ahead are seven consecutive dates, so exactly one is a Sunday and
            // `First` always finds it.
            var sunday = Enumerable.Range(3, 7).Select(i => DateTime.Now.Date.AddDays(i)).First(d => d.DayOfWeek == DayOfWeek.Sunday);
            TapDay(phone, sunday);
            Assert.True(phone.WaitFor("No classes at this date and time"), phone.Screen());
        }

        [Fact]
        public void K2_DayBeforeCourseAndSubject_Alerts()
        {
            var phone = backend.LoggedIn(backend.NewUser());
            phone.Tap("Tab Classes");
            Assert.True(phone.WaitFor("TitleLabel: IELTS"), phone.Screen());
            TapDay(phone, Day);
            Assert.Contains("ALERT Warning: Please choose an course and subject first", phone.Screen());
        }

        [Fact]
        public void K2_SecondCourse_ListsItsOwnSubjects()
        {
            var (_, phone) = Scheduling();
            Choose(phone, "AssessmentDropdown", "TOEFL");
            Assert.Contains("TitleLabel: Listening", phone.Screen());
            Assert.DoesNotContain("TitleLabel: Writing", phone.Screen());
        }

        [Fact]
        public void K3_ClearFilter_ClearsCourseSubjectAndSlots()
        {
            var (_, phone) = Scheduling();
            TapDay(phone, Day);
            Assert.True(phone.WaitFor("NameLabel: Ann Lee"), phone.Screen());
            phone.Tap("Clear filter");
            Assert.Contains("AssessmentDropdown.HeaderTitleLabel: Course", phone.Screen());
            Assert.Contains("SubjectDropdown.HeaderTitleLabel: Subject", phone.Screen());
            Assert.DoesNotContain("Ann Lee", phone.Screen());
        }

        [Fact]
        public void K4_TutorPhoto_OpensTeacherProfile()
        {
            var (_, phone) = Scheduling();
            TapDay(phone, Day);
            Assert.True(phone.WaitFor("NameLabel: Ann Lee"), phone.Screen());
            phone.Tap("Image");
            Assert.Contains("TeacherUni: University of Toronto", phone.Screen());
            Assert.Contains("TeacherDegree: MA Applied Linguistics", phone.Screen());
        }

        [Fact]
        public void K5_BookIndividualClass_StoredAndListed()
        {
            // User id 2 takes tutor 1 from 01:00 for 120 minutes, that is until 03:00. A
            // three-hour slot from midnight would overlap it, so the picker must not offer
            // 12:00AM-03:00AM.
            backend.InStore(s => s.Book(2, 1, 1, 3, null, Day.AddHours(1).ToUniversalTime(), 120, ""));
            var (user, phone) = Scheduling();
            TapDay(phone, Day);
            Assert.True(phone.WaitFor("NameLabel: Ann Lee"), phone.Screen());
            phone.Tap("Ann Lee");
            Choose(phone, "DurationPicker", "3 hours");
            phone.Tap("StartTimePicker.HeaderTitleLabel");
            Assert.DoesNotContain("TitleLabel: 12:00AM-03:00AM", phone.Screen());
            // Back closes the open picker without choosing anything.
            phone.Back();
            phone.Tap("03:00 am");
            Choose(phone, "DurationPicker", "1 hour");
            Choose(phone, "StartTimePicker", "03:00AM-04:00AM");
            phone.Type("AdditionalNotesEntry", "Part 2");
            phone.Tap("SubmitButton");
            Assert.True(phone.WaitFor("== NavigationPage"), phone.Screen());
            var booking = backend.InStore(s => s.Bookings.Single(b => b.UserId == user.Id));
            // Only the one-hour 03:00 booking is expected: tutor 1, `Day` plus three hours in UTC,
            // 60 minutes and the typed notes.
            Assert.Equal((1, Day.AddHours(3).ToUniversalTime(), 60, "Part 2"), (booking.TutorId, booking.ClassTime, booking.Duration, booking.Notes));
            phone.Tap("Tab Dashboard");
            // Leaving the tab and coming back reloads the list of bookings from the server.
            phone.Tap("Tab Classes");
            TapLine(phone, l => l.Contains("Tab Classes"), last: true);
            Assert.True(phone.WaitFor("DateLabel: " + Day.ToString("dd/MM") + "   03:00 am"), phone.Screen());
        }

        [Fact]
        public void K5_SlotTakenMeanwhile_AlertsAndStaysOnThePage()
        {
            var day = Day.AddDays(2);
            var (user, phone) = Scheduling("IELTS", "Writing");
            TapDay(phone, day);
            Assert.True(phone.WaitFor("NameLabel: Ann Lee"), phone.Screen());
            phone.Tap("Ann Lee");
            Choose(phone, "StartTimePicker", "05:00AM-06:00AM");
            // The same slot is taken in the store after it was picked but before it is submitted,
            // so the server refuses the request.
            backend.InStore(s => s.Book(2, 1, 1, 4, null, day.AddHours(5).ToUniversalTime(), 60, ""));
            phone.Tap("SubmitButton");
            Assert.True(phone.WaitFor("ALERT Warning: The class could not be booked"), phone.Screen());
            Assert.Contains("ScheduleConfirmPage", phone.Screen());
            // The refused request must leave no booking for this user.
            Assert.Equal(0, backend.InStore(s => s.Bookings.Count(b => b.UserId == user.Id)));
        }

        [Fact]
        public void K6_BookGroupClass_StoredOnTheClass()
        {
            var group = backend.InStore(s =>
            {
                // A group class for tutor 2 at 10:00 with room for five.
                var g = new GroupClass { Id = s.GroupClasses.Max(x => x.Id) + 1, Title = "Test club", TutorId = 2, AssessmentId = 1, SubjectId = 3, StartAt = Day.AddHours(10).ToUniversalTime(), Duration = 60, Capacity = 5 };
                s.GroupClasses.Add(g);
                return g;
            });
            var (user, phone) = Scheduling();
            // Switching to group mode lists group classes only, so the individual tutor must
            // disappear.
            Choose(phone, "GroupDropdown", "Group");
            TapDay(phone, Day);
            Assert.True(phone.WaitFor("NameLabel: David Park"), phone.Screen());
            Assert.DoesNotContain("Ann Lee", phone.Screen());
            phone.Tap("David Park");
            // The label is built from the class's `Duration` of 60 minutes.
            Assert.Contains("DurationValueLabel: 1 hours 0 minutes", phone.Screen());
            phone.Tap("SubmitButton");
            Assert.True(phone.WaitFor("== NavigationPage"), phone.Screen());
            Assert.Equal(1, backend.InStore(s => s.Bookings.Count(b => b.UserId == user.Id && b.GroupClassId == group.Id)));
            // The seeded `group` object is checked directly, so booking must have raised its
            // `Reserved` count from 0 to 1.
            Assert.Equal(1, group.Reserved);
        }

        GroupClass NewGroupClass(int subjectId, DateTime start, int reserved) => backend.InStore(s =>
        {
            // Capacity is two, so passing `reserved` as 2 makes a full class.
            var g = new GroupClass { Id = s.GroupClasses.Max(x => x.Id) + 1, Title = "Test club", TutorId = 2, AssessmentId = 1, SubjectId = subjectId, StartAt = start.ToUniversalTime(), Duration = 60, Capacity = 2, Reserved = reserved };
            s.GroupClasses.Add(g);
            return g;
        });

        [Fact]
        public void K6_FullGroupClasses_NoClassesShownOnceAndNotBooked()
        {
            NewGroupClass(4, Day.AddHours(11), 2);
            NewGroupClass(4, Day.AddHours(12), 2);
            var (_, phone) = Scheduling("IELTS", "Writing");
            Choose(phone, "GroupDropdown", "Group");
            TapDay(phone, Day);
            Assert.True(phone.WaitFor("No classes at this date and time"), phone.Screen());
            // Two full classes on the same day must give a single notice, not one per class.
            Assert.Single(phone.Screen().Split('\n'), l => l.Contains("No classes at this date and time"));

            // The next day gets a class with one of its two seats taken, and a new user and phone
            // are used for it.
            var group = NewGroupClass(4, Day.AddDays(1).AddHours(13), 1);
            (_, phone) = Scheduling("IELTS", "Writing");
            Choose(phone, "GroupDropdown", "Group");
            TapDay(phone, Day.AddDays(1));
            Assert.True(phone.WaitFor("NameLabel: David Park"), phone.Screen());
            phone.Tap("David Park");
            // The last seat is filled in the store after the class was opened, so submitting is
            // refused.
            backend.InStore(s => group.Reserved = group.Capacity);
            phone.Tap("SubmitButton");
            Assert.True(phone.WaitFor("ALERT Warning: The class could not be booked"), phone.Screen());
            Assert.Contains("ScheduleConfirmPage", phone.Screen());
        }

        [Fact]
        public void K7_ClassesTab_ListsMyClassesOrTheHint()
        {
            var user = backend.NewUser();
            // A user with no bookings sees the hint in place of a list.
            Assert.True(MyClasses(user).WaitFor("Once you have classes, they will show here"));
            Booked(user, Day.AddHours(9));
            var phone = MyClasses(user);
            Assert.True(phone.WaitFor("NameLabel: Ann L"), phone.Screen());
            Assert.Contains("DateLabel: " + Day.ToString("dd/MM") + "   09:00 am", phone.Screen());
        }

        [Fact]
        public void K7_TutorWithoutLastNameOrPhoto_AllClassesListed()
        {
            var user = backend.NewUser();
            // A tutor with an empty last name, and below one without a photo, each booked around
            // the 09:00 class of the seeded tutor.
            var tutor = NewTutor("", "tutor-1.png");
            backend.InStore(s => s.Book(user.Id, tutor.Id, 1, 3, null, Day.AddHours(8).ToUniversalTime(), 60, ""));
            var unpictured = NewTutor("Reed", null);
            backend.InStore(s => s.Book(user.Id, unpictured.Id, 1, 3, null, Day.AddHours(10).ToUniversalTime(), 60, ""));
            Booked(user, Day.AddHours(9));
            var phone = MyClasses(user);
            Assert.True(phone.WaitFor("NameLabel: Ann L"), phone.Screen());
            // With no last name there is no initial, so the trimmed label ends right after the
            // first name.
            Assert.Contains(phone.Screen().Split('\n'), l => l.TrimEnd().EndsWith("NameLabel: Tom"));
            Assert.Contains("NameLabel: Tom R", phone.Screen());
        }

        [Fact]
        public void K8_ClassDetails_ShowsTheClassAndTogglesInstructions()
        {
            var phone = Details(backend.NewUser(), Day.AddHours(9), out _);
            Assert.Contains("SubjectLabel: Speaking", phone.Screen());
            // The detail page writes the date as MM/dd, unlike the dd/MM used in the lists.
            Assert.Contains("ClassTimeLabel: " + Day.ToString("MM/dd") + " 09:00AM", phone.Screen());
            phone.Tap("ComputerInstrctionsFrame");
            Assert.Contains("ComputerInstruction:", phone.Screen());
            phone.Tap("MobileInstructionsFrame");
            // Opening the mobile instructions hides the computer ones.
            Assert.DoesNotContain("ComputerInstruction:", phone.Screen());
            Assert.Contains("MobileInstruction:", phone.Screen());
        }

        [Fact]
        public void K9_JoinClass_InItsWindow_OpensTheMeeting()
        {
            // A class ten minutes away lies inside its join window, so the join button opens the
            // meeting address that carries the booking's classroom id.
            var phone = Details(backend.NewUser(), DateTime.Now.AddMinutes(10), out var booking);
            phone.Tap("JoinClass");
            Assert.Contains("Browser opens https://meetings.example/j/" + booking.ClassRoomId, phone.Screen());
        }

        [Fact]
        public void K10_CancelClass_CancelledOnServer()
        {
            var phone = Details(backend.NewUser(), Day.AddHours(9), out var booking);
            phone.Tap("CancelClass");
            Assert.True(phone.WaitFor("ALERT Alert: Class was canceled successfully"), phone.Screen());
            // The tutor and booking objects come from the store, so the cancellation is seen
            // directly on the returned `booking`.
            Assert.Equal(Store.Cancelled, booking.Status);
        }

        [Fact]
        public void K10_CancelClass_Within24Hours_DoesNothing()
        {
            var phone = Details(backend.NewUser(), DateTime.Now.AddHours(3), out var booking);
            // Three hours ahead falls inside the 24-hour window. The driver throws when tapping
            // the cancel button, and the booking stays booked.
            Assert.Throws<InvalidOperationException>(() => phone.Tap("CancelClass"));
            Assert.Equal(Store.Booked, booking.Status);
        }

        [Fact]
        public void K10_CancelClass_RefusedByServer_ShowsError()
        {
            var phone = Details(backend.NewUser(), Day.AddHours(9), out var booking);
            // Cancelling the booking in the store first makes the server refuse the cancel that
            // the app sends.
            backend.InStore(s => booking.Status = Store.Cancelled);
            phone.Tap("CancelClass");
            Assert.True(phone.WaitFor("ALERT Alert: there was an error in canceling the class"), phone.Screen());
        }

        MessageThread Thread(User user, int tutorId = 1) => backend.InStore(s =>
        {
            // Message ids continue after the largest id across all threads, which keeps them
            // unique in the store.
            var id = s.Threads.SelectMany(t => t.Messages).Max(m => m.Id);
            var thread = new MessageThread
            {
                Id = s.Threads.Max(t => t.Id) + 1, UserId = user.Id, TutorId = tutorId, Title = "Test", CreatedAt = DateTime.UtcNow.AddDays(-1),
                Messages = { new ThreadMessage { Id = id + 1, CreatedAt = DateTime.UtcNow.AddDays(-1), Message = "Hello from Ann", SenderType = "1" },
                             new ThreadMessage { Id = id + 2, CreatedAt = DateTime.UtcNow.AddHours(-1), Message = "Hello from me", SenderType = "0" } }
            };
            s.Threads.Add(thread);
            return thread;
        });

        Driver Chat(User user, out MessageThread thread)
        {
            thread = Thread(user);
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Messaging");
            Assert.True(phone.WaitFor("DialogTitle: Ann Lee"), phone.Screen());
            phone.Tap("Ann Lee");
            // Waiting for the newest message ensures the chat history has loaded before the caller
            // asserts on it.
            Assert.True(phone.WaitFor("Label: Hello from me"), phone.Screen());
            return phone;
        }

        [Fact]
        public void M1_Messaging_ListsThreadsOrTheHint()
        {
            var user = backend.NewUser();
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Messaging");
            Assert.True(phone.WaitFor("You have no messages"), phone.Screen());
            var thread = Thread(user);
            phone.Tap("Tab Dashboard");
            phone.Tap("Tab Messaging");
            Assert.True(phone.WaitFor("DialogTitle: Ann Lee"), phone.Screen());
            // The time is shown in local time and in lower case, for example "09/14 03:05 pm".
            Assert.Contains("DialogTime: " + thread.CreatedAt.ToLocalTime().ToString("MM/dd hh:mm tt").ToLower(), phone.Screen());
        }

        [Fact]
        public void M1_TutorWithoutPhoto_AllThreadsListed()
        {
            var user = backend.NewUser();
            // A tutor without a photo must not keep the other thread out of the list.
            Thread(user, NewTutor("Nophoto", null).Id);
            Thread(user);
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Messaging");
            Assert.True(phone.WaitFor("DialogTitle: Ann Lee"), phone.Screen());
            Assert.Contains("DialogTitle: Tom Nophoto", phone.Screen());
        }

        [Fact]
        public void M2_OpenThread_ShowsBothSides()
        {
            var phone = Chat(backend.NewUser(), out _);
            Assert.Contains("Label: Hello from Ann", phone.Screen());
            Assert.Contains("ChatPage \"Ann Lee\"", phone.Screen());
        }

        [Fact]
        public void M3_SendText_StoredAndShown_EmptyAlerts()
        {
            var phone = Chat(backend.NewUser(), out var thread);
            phone.Type("SendMessage", "See you Tuesday");
            phone.Tap("SendButton");
            Assert.True(phone.WaitFor("Label: See you Tuesday"), phone.Screen());
            // The new message is stored last with the user's sender type "0".
            Assert.Equal(("See you Tuesday", "0"), backend.InStore(s => (thread.Messages.Last().Message, thread.Messages.Last().SenderType)));
            phone.Tap("SendButton");
            Assert.Contains("ALERT Alert: Nothing", phone.Screen());
            // Sending with an empty field only alerts, so the count stays at the two seeded
            // messages plus the one just sent.
            Assert.Equal(3, thread.Messages.Count);
        }

        [Fact]
        public void M3_SendRefused_KeepsTheTypedText()
        {
            var phone = Chat(backend.NewUser(), out var thread);
            phone.Type("SendMessage", "See you Friday");
            // Removing the thread from the store makes the send fail, and the typed text must
            // remain in the entry.
            backend.InStore(s => s.Threads.Remove(thread));
            phone.Tap("SendButton");
            Assert.Contains("SendMessage: See you Friday", phone.Screen());
        }

        [Fact]
        public void M4_SendFile_StoredAndShownAsAttachment()
        {
            var phone = Chat(backend.NewUser(), out var thread);
            // Six hex characters of a new GUID keep the temp file name unique between runs.
            var file = Path.Combine(Path.GetTempPath(), "essay-" + Guid.NewGuid().ToString("N")[..6] + ".txt");
            File.WriteAllText(file, "my essay");
            // The path is handed to the phone's file picker before the attach button is tapped.
            phone.Run("file " + file);
            phone.Tap("FontAwesomeLabelRegular");
            Assert.True(phone.WaitFor("Label: " + Path.GetFileName(file)), phone.Screen());
            // The upload is found through the `UploadId` of the newest message in the thread.
            var upload = backend.InStore(s => s.Uploads.Single(u => u.Id == thread.Messages.Last().UploadId));
            Assert.Equal(("my essay", Path.GetFileName(file)), (System.Text.Encoding.UTF8.GetString(upload.Bytes), upload.Name));
        }
    }
}
