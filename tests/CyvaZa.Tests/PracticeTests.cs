/*
 * Drives the practice screens for one exam from the study dashboard and checks what reaches the
 * server's study records, uploads, goals and grades. Most tests start at Dashboard, which logs a
 * new user in and walks Content → Study → the exam button. State the app should find, such as
 * goals, past records or graded essays, is written into the store first with InStore, AddRecord or
 * GradedEssay. After the app submits, Record reads back the user's newest record of a category.
 * AnswerReadingSet, AnswerListeningSet, GradeDetail and OpenGraded take the phone through shared
 * steps and hand it back at a known screen, so the caller can continue from there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CyvaZa.Device;
using Server;
using Xunit;

namespace CyvaZa.Tests
{
    /// <summary>
    /// Shares the one Backend with the other device tests; each test uses its own new user, so
    /// records and goals from other tests do not mix in.
    /// </summary>
    [Collection("device")]
    public class PracticeTests
    {
        readonly Backend backend;

        public PracticeTests(Backend backend) => this.backend = backend;

        /// <summary>Content tab → Study → IELTS: the test dashboard.</summary>
        Driver Dashboard(User user)
        {
            var phone = backend.LoggedIn(user);
            phone.Tap("Tab Content");
            phone.Tap("Tab Study");
            phone.Tap("ieltsButton");
            // Waiting for the focus text means the caller gets the dashboard only after that line
            // shows.
            Assert.True(phone.WaitFor("FocusText: "), phone.Screen());
            return phone;
        }

        /// <summary>
        /// Returns the newest record in store order for this user and category; Last throws if the
        /// app has not submitted one.
        /// </summary>
        StudyRecord Record(User user, string category) => backend.InStore(s => s.StudyRecords.Last(r => r.UserId == user.Id && r.Category == category));

        StudyRecord AddRecord(User user, string category, string setId, Action<Store, StudyRecord> fill) => backend.InStore(s =>
        {
            // The id follows the store's current largest id. The caller's callback fills the
            // record before it is added, while the gate is still held, so scores, answers, uploads
            // or GradedAt can be set.
            var record = new StudyRecord { Id = s.StudyRecords.Max(r => r.Id) + 1, UserId = user.Id, Test = "ielts", QuestionSetId = setId, Category = category, CreatedAt = DateTime.UtcNow };
            fill(s, record);
            s.StudyRecords.Add(record);
            return record;
        });

        StudyRecord GradedEssay(User user) => backend.InStore(s =>
        {
            var key = "essay-" + user.Id;
            // The essay text is stored as an upload under a key for this user, and the record
            // lists that key. The grade detail then shows this text.
            s.StudyUploads[key] = new StudyUpload { UserId = user.Id, Uuid = "W301-Q1", QuestionSetId = "301", ContentType = "text/plain", Data = Encoding.UTF8.GetBytes("Online study saves time.") };
            var record = new StudyRecord { Id = s.StudyRecords.Max(r => r.Id) + 1, UserId = user.Id, Test = "ielts", QuestionSetId = "301", Category = "writing", CreatedAt = DateTime.UtcNow, Uploads = { key } };
            s.StudyRecords.Add(record);
            // GradeSubmission grades the record with a 6.5 band, one criterion and written
            // feedback. The record it returns is what P11 later marks as paid.
            return s.GradeSubmission(record.Id, "6.5", new Dictionary<string, string> { ["Task Achievement"] = "0.7" }, "Give one example per view.", 1);
        });

        Driver GradeDetail(User user)
        {
            var phone = Dashboard(user);
            phone.Tap("[Results]");
            phone.Tap("WritingButton");
            // The list row reads GRADED once the record has a grade.
            Assert.True(phone.WaitFor("Label: GRADED"), phone.Screen());
            phone.Tap("GRADED");
            // Seeing the essay text proves that this record's detail has opened.
            Assert.True(phone.WaitFor("Online study saves time."), phone.Screen());
            return phone;
        }

        [Fact]
        public void P1_TestDashboard_ShowsGoalsGradedCountAndFocus()
        {
            var user = backend.NewUser();
            // Goal ids are 900 plus the user's id, so goals of different test users never share an
            // id.
            backend.InStore(s => s.StudyGoals.Add(new StudyGoal { Id = 900 + user.Id, UserId = user.Id, Test = "ielts", Score = 6, Section = "reading", Expires = DateTime.UtcNow.AddMonths(1) }));
            var phone = Dashboard(user);
            var screen = phone.Screen();
            Assert.Contains("GoalLabel: Score 6 points overall on Reading", screen);
            // No graded work exists yet, so the count is 0 and the focus text says so for the
            // goal's section.
            Assert.Contains("GradedQuestionsLabel: 0 new questions graded", screen);
            Assert.Contains("FocusText: You have no graded reading practice yet.", screen);
        }

        [Fact]
        public void P2_AddGoal_RejectsAnOutOfRangeScoreThenSaves()
        {
            var user = backend.NewUser();
            var phone = Dashboard(user);
            phone.Tap("[Create goal]");
            // A score of 12 is refused with an alert; the save button is found by its icon label.
            phone.Type("ScoreEntry", "12");
            phone.Tap("FontAwesomeLabelRegular");
            Assert.Contains("ALERT Alert: Entry invalid.", phone.Screen());
            phone.Answer("OK");
            phone.Type("ScoreEntry", "7");
            phone.Tap("ReadingButton");
            phone.Tap("FontAwesomeLabelRegular");
            Assert.True(phone.WaitFor("GoalLabel: Score 7 points overall on Reading"), phone.Screen());
            // Single also proves that the refused score saved nothing.
            var goal = backend.InStore(s => s.StudyGoals.Single(g => g.UserId == user.Id));
            Assert.Equal((7, "reading"), (goal.Score, goal.Section));
        }

        [Fact]
        public void P3_DeleteGoal_AfterConfirmItIsGone()
        {
            var user = backend.NewUser();
            backend.InStore(s => s.StudyGoals.Add(new StudyGoal { Id = 900 + user.Id, UserId = user.Id, Test = "ielts", Score = 5, Section = "writing", Expires = DateTime.UtcNow.AddMonths(1) }));
            var phone = Dashboard(user);
            // Deleting needs the confirm answer. After it, the dashboard shows the create prompt
            // and the store holds no goal for the user.
            phone.Tap("GoalDeleteButton");
            phone.Answer("OK");
            Assert.True(phone.WaitFor("NoGoalsLabel: Create goal"), phone.Screen());
            Assert.DoesNotContain("GoalLabel", phone.Screen());
            Assert.False(backend.InStore(s => s.StudyGoals.Any(g => g.UserId == user.Id)));
        }

        [Fact]
        public void P4_RefreshGradedCount_ShowsANewGrade()
        {
            var user = backend.NewUser();
            var phone = Dashboard(user);
            Assert.Contains("GradedQuestionsLabel: 0 new questions graded", phone.Screen());
            // The grade is added on the server while the dashboard is open, so the test depends on
            // the refresh button to pick it up.
            GradedEssay(user);
            phone.Tap("RefreshGradesButton");
            Assert.True(phone.WaitFor("GradedQuestionsLabel: 1 new questions graded"), phone.Screen());
        }

        [Fact]
        public void P5_Reading_SubmitsScoresAndAnswersThenNextSet()
        {
            var user = backend.NewUser();
            var phone = AnswerReadingSet(user);
            // Tapping next after the set's last check submits the whole set.
            phone.Tap("NextAnswerButton");
            Assert.True(phone.WaitFor("Upload Complete!"), phone.Screen());
            var record = Record(user, "reading");
            // Summed over its items, the first set scores 2 of 3 points, and each answer is stored
            // as a list under its question's uuid.
            Assert.Equal((2, 3), (record.Scores.Sum(s => s.Score), record.Scores.Sum(s => s.Possible)));
            Assert.Equal(new[] { "one" }, record.Answers["R101-Q1"]);
            Assert.Equal(new[] { "How old the queen is" }, record.Answers["R101-Q2"]);

            // The next set loads in place, and its passage must not carry the first set's image.
            phone.Tap("Next Question");
            Assert.True(phone.WaitFor("The first public libraries"), phone.Screen());
            phone.Tap("[Activity]");
            Assert.DoesNotContain("passage-101.png", phone.Screen());
            // The first item of this set takes two choices before the check.
            phone.Tap("Computers");
            phone.Tap("Classes");
            phone.Tap("CheckAnswerButton");
            phone.Tap("NextAnswerButton");
            phone.Type("EntryQuestion", "1850s");
            phone.Tap("CheckAnswerButton");
            phone.Tap("NextAnswerButton");
            Assert.True(phone.WaitFor("Upload Complete!"), phone.Screen());
            record = Record(user, "reading");
            Assert.Equal("102", record.QuestionSetId);
            Assert.Equal(new[] { "R102-Q1", "R102-Q2" }, record.Scores.Select(s => s.Uuid));
            // The scores follow question order, and every point is earned here: 3 of 3.
            Assert.Equal((3, 3), (record.Scores.Sum(s => s.Score), record.Scores.Sum(s => s.Possible)));
            Assert.Equal(new[] { "1850s" }, record.Answers["R102-Q2"]);
        }

        [Fact]
        public void P6_Listening_PlaysTheAudioAndSubmits()
        {
            var user = backend.NewUser();
            var phone = AnswerListeningSet(user);
            phone.Tap("Submit");
            Assert.True(phone.WaitFor("Upload Complete!"), phone.Screen());
            var record = Record(user, "listening");
            // One of the two items is answered wrongly, so the score is 1 of 2; the write-in is
            // stored as typed.
            Assert.Equal((1, 2), (record.Scores.Sum(s => s.Score), record.Scores.Sum(s => s.Possible)));
            Assert.Equal(new[] { "card" }, record.Answers["L201-Q2"]);
        }

        [Fact]
        public void P7_Writing_CountsWordsAndUploadsTheEssay()
        {
            var user = backend.NewUser();
            var phone = Dashboard(user);
            phone.Tap("[Writing]");
            Assert.True(phone.WaitFor("study at home online"), phone.Screen());
            phone.Tap("[Activity]");
            phone.Tap("[Submit]");
            // Submitting with nothing typed is refused with an alert.
            Assert.Contains("ALERT Alert: Entry Empty", phone.Screen());
            phone.Answer("OK");
            phone.Type("RoundedTextEditor", "Schools give students daily contact");
            // The count follows the typed text: five words give "Word Count: 5".
            Assert.Contains("Word Count: 5", phone.Screen());
            phone.Tap("[Submit]");
            // Submitting asks for confirmation, which is answered Yes.
            phone.Answer("Yes");
            Assert.True(phone.WaitFor("Upload Complete!"), phone.Screen());
            var record = Record(user, "writing");
            // The record holds exactly one upload key, and that upload's bytes must decode as
            // UTF-8 to the typed essay.
            Assert.Equal("Schools give students daily contact", backend.InStore(s => Encoding.UTF8.GetString(s.StudyUploads[record.Uploads.Single()].Data)));
            phone.Tap("Next Question");
            // The next prompt shows both a chart image and a passage image.
            Assert.True(phone.WaitFor("building more roads & bridges"), phone.Screen());
            Assert.Contains("chart-201.png", phone.Screen());
            Assert.Contains("passage-101.png", phone.Screen());
        }

        [Fact]
        public void P8_Speaking_RecordsAndUploadsTheAnswer()
        {
            var user = backend.NewUser();
            var phone = Dashboard(user);
            phone.Tap("[Speaking]");
            Assert.True(phone.WaitFor("Listen to the question"), phone.Screen());
            phone.Tap("[Activity]");
            phone.Tap("[Ready]");
            Assert.True(phone.WaitFor("Get ready to Record your response!"), phone.Screen());
            phone.Tap("FontAwesomeLabelSolid");
            // Recording and uploading pass an explicit timeout of 30000 to WaitFor.
            Assert.True(phone.WaitFor("Upload Complete!", 30000), phone.Screen());
            var record = Record(user, "speaking");
            // The stored audio must be more than 44 bytes long.
            Assert.True(backend.InStore(s => s.StudyUploads[record.Uploads.Single()].Data.Length) > 44);
        }

        [Fact]
        public void P9_GradeHistory_ListsScoresAndHoldsBackUngradedRows()
        {
            var user = backend.NewUser();
            // This record is graded with 2 of 3 points, so its row shows the score.
            AddRecord(user, "reading", "101", (s, r) => { r.Scores.Add(new ItemScore { Uuid = "R101-Q1", Score = 2, Possible = 3 }); r.GradedAt = r.CreatedAt; });
            // This writing record has an upload key but no GradedAt, so its row stays Processing
            // and tapping it only brings up an alert.
            AddRecord(user, "writing", "301", (s, r) => r.Uploads.Add("pending-" + user.Id));
            var phone = Dashboard(user);
            phone.Tap("[Results]");
            phone.Tap("ReadingButton");
            Assert.True(phone.WaitFor("Label: 2/3"), phone.Screen());
            phone.Tap("WritingButton");
            Assert.True(phone.WaitFor("Label: Processing"), phone.Screen());
            phone.Tap("Processing");
            Assert.Contains("ALERT Please Wait: These results will be available soon", phone.Screen());
        }

        [Fact]
        public void P8_Speaking_TwoPromptsUploadTheOneRecording()
        {
            var user = backend.NewUser();
            // With a speaking record for set 401 already stored, the test expects the app to serve
            // a set with two prompts.
            AddRecord(user, "speaking", "401", (s, r) => { });
            var phone = Dashboard(user);
            phone.Tap("[Speaking]");
            Assert.True(phone.WaitFor("Listen to both questions"), phone.Screen());
            phone.Tap("[Activity]");
            phone.Tap("[Ready]");
            Assert.True(phone.WaitFor("Get ready to Record your response!", 30000), phone.Screen());
            phone.Tap("FontAwesomeLabelSolid");
            Assert.True(phone.WaitFor("Upload Complete!", 30000), phone.Screen());
            var record = Record(user, "speaking");
            var upload = backend.InStore(s => s.StudyUploads[record.Uploads.Single()]);
            // Both prompts are answered in one recording, stored as a single upload under the uuid
            // of set 402's first question.
            Assert.Equal("S402-Q1", upload.Uuid);
            Assert.True(upload.Data.Length > 44);
        }

        [Fact]
        public void P10_WritingGradeDetail_ShowsQuestionAnswerAndTeacher()
        {
            var user = backend.NewUser();
            GradedEssay(user);
            var phone = GradeDetail(user);
            phone.Tap("Ms Grace Hall");
            Assert.True(phone.WaitFor("TeacherDegree: "), phone.Screen());
            phone.Back();
            Assert.True(phone.WaitFor("Ms Grace Hall"), phone.Screen());
            var screen = phone.Screen();
            // Splitting on the question text and dropping the first part leaves one part per
            // occurrence, so Single means the question appears exactly once after returning from
            // the teacher page.
            Assert.Single(screen.Split("Some people think that students should study at home online").Skip(1));
            Assert.Contains("Ms Grace Hall", screen);
            // Until the grade is paid, the feedback stays behind the purchase prompt.
            Assert.Contains("Purchase credits to unlock teacher feedback.", screen);
        }

        [Fact]
        public void P11_Unlock_StaysLockedUntilPaid()
        {
            var user = backend.NewUser();
            var grade = GradedEssay(user);
            var phone = GradeDetail(user);
            // Tapping unlock before the grade is paid changes nothing: the button stays and the
            // feedback text stays hidden.
            phone.Tap("[Unlock]");
            Assert.Contains("[Unlock]", phone.Screen());
            Assert.DoesNotContain("Give one example per view.", phone.Screen());
            // Once the server marks the grade paid, the same tap shows the feedback and the
            // criterion.
            backend.InStore(s => s.MarkGradePaid(grade.Id));
            phone.Tap("[Unlock]");
            Assert.True(phone.WaitFor("Give one example per view."), phone.Screen());
            Assert.Contains("Task achievement", phone.Screen());
            Assert.DoesNotContain("[Unlock]", phone.Screen());
        }

        [Fact]
        public void P12_TeacherProfile_OpensFromTheGrade()
        {
            var user = backend.NewUser();
            GradedEssay(user);
            var phone = GradeDetail(user);
            phone.Tap("Ms Grace Hall");
            Assert.True(phone.WaitFor("TeacherDegree: MA Applied Linguistics"), phone.Screen());
            Assert.Contains("TeacherUni: University of Leeds", phone.Screen());
        }

        [Fact]
        public void P13_ReadingReview_ShowsQuestionsAndChoices()
        {
            var user = backend.NewUser();
            // The record holds one wrong answer for the second question, so the review has a
            // chosen option to show.
            AddRecord(user, "reading", "101", (s, r) => { r.Scores.Add(new ItemScore { Uuid = "R101-Q2", Score = 0, Possible = 1 }); r.Answers["R101-Q2"] = new List<string> { "How old the queen is" }; r.GradedAt = r.CreatedAt; });
            var phone = OpenGraded(user, "ReadingButton", "Honeybees live in colonies");
            // The passage text must appear on exactly one line.
            Assert.Single(phone.Screen().Split('\n'), l => l.Contains("Honeybees live in colonies"));
            phone.Tap("[Activity]");
            Assert.True(phone.WaitFor("What does the waggle dance tell other workers?"), phone.Screen());
            Assert.Contains("Where to find flowers", phone.Screen());
            Assert.DoesNotContain("How many queens", phone.Screen());
        }

        [Fact]
        public void P14_QuestionImage_OpensFullScreenAndBackKeepsTheQuestion()
        {
            var user = backend.NewUser();
            var phone = Dashboard(user);
            phone.Tap("[Reading]");
            Assert.True(phone.WaitFor("Honeybees live in colonies"), phone.Screen());
            phone.Tap("[Activity]");
            // The image is tapped by the start of its source text.
            phone.Tap("Uri: http://");
            Assert.True(phone.WaitFor("LessonImage: Uri: "), phone.Screen());
            Assert.Contains("passage-101.png", phone.Screen());
            // Back must return to the same question rather than restart the set.
            phone.Back();
            Assert.True(phone.WaitFor("Question 1:"), phone.Screen());
            phone.Type("EntryQuestion", "one");
            phone.Tap("CheckAnswerButton");
            phone.Tap("NextAnswerButton");
            phone.Tap("Where to find flowers");
            phone.Tap("Uri: http://");
            Assert.True(phone.WaitFor("LessonImage: Uri: "), phone.Screen());
            phone.Back();
            Assert.True(phone.WaitFor("Question 2:"), phone.Screen());
            phone.Tap("CheckAnswerButton");
            phone.Tap("NextAnswerButton");
            // Reaching question 3 shows the set went on normally after both image views.
            Assert.True(phone.WaitFor("Question 3:"), phone.Screen());
        }

        /// <summary>Reading: the first set answered up to its last check (a write-in, a wrong choice, an insertion).</summary>
        Driver AnswerReadingSet(User user)
        {
            var phone = Dashboard(user);
            phone.Tap("[Reading]");
            Assert.True(phone.WaitFor("Honeybees live in colonies"), phone.Screen());
            phone.Tap("[Activity]");
            phone.Type("EntryQuestion", "one");
            phone.Tap("CheckAnswerButton");
            // Checking the write-in shows the item's explanation.
            Assert.Contains("The passage says each colony has a single queen", phone.Screen());
            phone.Tap("NextAnswerButton");
            phone.Tap("How old the queen is");
            phone.Tap("CheckAnswerButton");
            phone.Tap("NextAnswerButton");
            phone.Tap("[B] After the sentence about the colony.");
            phone.Tap("CheckAnswerButton");
            // The set is left just after its last check, so the caller's next tap decides whether
            // the set is submitted normally or after sign-in ends.
            return phone;
        }

        /// <summary>Listening: the audio played and the set answered up to its last check (a wrong choice, a write-in).</summary>
        Driver AnswerListeningSet(User user)
        {
            var phone = Dashboard(user);
            phone.Tap("[Listening]");
            Assert.True(phone.WaitFor("Listen to a student asking"), phone.Screen());
            phone.Tap("FontAwesomeLabelSolid");
            // After the play icon is tapped, the screen must hold two lines with that icon label.
            Assert.Equal(2, phone.Screen().Split('\n').Count(l => l.Contains("FontAwesomeLabelSolid")));
            phone.Tap("[Activity]");
            phone.Tap("At noon");
            phone.Tap("Check Answer");
            phone.Tap("Next Question");
            phone.Type("EntryQuestion", "card");
            phone.Tap("Check Answer");
            return phone;
        }

        /// <summary>Results → the skill's list → its graded row, until the review shows the given text.</summary>
        Driver OpenGraded(User user, string skillButton, string shown)
        {
            var phone = Dashboard(user);
            phone.Tap("[Results]");
            phone.Tap(skillButton);
            Assert.True(phone.WaitFor("Label: GRADED"), phone.Screen());
            phone.Tap("GRADED");
            // Waiting for the given text means the graded review itself has opened.
            Assert.True(phone.WaitFor(shown), phone.Screen());
            return phone;
        }

        /// <summary>The sign-in ends on the server before the set is submitted: the upload fails, and so does the next set's download.</summary>
        void SubmitAfterSignInEnds(Driver phone, User user, string submit)
        {
            // The tokens are not restored, so this user stays signed out on the server for the
            // rest of the test.
            backend.EndSignIns(user);
            phone.Tap(submit);
            // The failed submit shows the server error instead of completion, and the next set's
            // download then fails for the same reason.
            Assert.True(phone.WaitFor("There was a server error. Please try again later."), phone.Screen());
            Assert.DoesNotContain("Upload Complete!", phone.Screen());
            phone.Tap("Next Question");
            Assert.True(phone.WaitFor("There was an error downloading the file.  Please try again later."), phone.Screen());
        }

        [Fact]
        public void P5_Reading_AFailedUploadOrDownloadIsShown()
        {
            var user = backend.NewUser();
            SubmitAfterSignInEnds(AnswerReadingSet(user), user, "NextAnswerButton");
        }

        [Fact]
        public void P6_Listening_AFailedUploadOrDownloadIsShown()
        {
            var user = backend.NewUser();
            SubmitAfterSignInEnds(AnswerListeningSet(user), user, "Submit");
        }

        [Fact]
        public void P10_SpeakingGradeDetail_DownloadsTheRecording()
        {
            var user = backend.NewUser();
            backend.InStore(s =>
            {
                var key = "speech-" + user.Id;
                // A four-byte recording is stored as the speaking upload for set 401 and then
                // graded, so the review has a recording to offer.
                s.StudyUploads[key] = new StudyUpload { UserId = user.Id, Uuid = "S401-Q1", QuestionSetId = "401", ContentType = "audio/mp4", Data = new byte[] { 1, 2, 3, 4 } };
                var record = new StudyRecord { Id = s.StudyRecords.Max(r => r.Id) + 1, UserId = user.Id, Test = "ielts", QuestionSetId = "401", Category = "speaking", CreatedAt = DateTime.UtcNow, Uploads = { key } };
                s.StudyRecords.Add(record);
                s.GradeSubmission(record.Id, "6", new Dictionary<string, string> { ["Fluency and Coherence"] = "0.6" }, "Speak a little slower.", 1);
            });
            OpenGraded(user, "SpeakingButton", "Describe a place in your town");
            // The test expects opening the review to save the recording in the user's documents
            // folder, named by the question uuid with a .webm extension.
            var recording = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "S401-Q1.webm");
            // Polls every 100 ms for up to 10 seconds; if the file never appears, ReadAllBytes
            // below throws.
            for (var end = DateTime.UtcNow.AddSeconds(10); !File.Exists(recording) && DateTime.UtcNow < end; System.Threading.Thread.Sleep(100)) { }
            // The saved file must hold exactly the four stored bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(recording));
        }

        [Fact]
        public void P13_ReadingReview_ShowsAQuestionLeftUnanswered()
        {
            var user = backend.NewUser();
            // The record has only a score of 0 of 2 and no answers, so the review must show the
            // item unanswered, with its choices listed.
            AddRecord(user, "reading", "102", (s, r) => { r.Scores.Add(new ItemScore { Uuid = "R102-Q1", Score = 0, Possible = 2 }); r.GradedAt = r.CreatedAt; });
            var phone = OpenGraded(user, "ReadingButton", "The first public libraries");
            phone.Tap("[Activity]");
            Assert.True(phone.WaitFor("Choose TWO things that modern libraries offer"), phone.Screen());
            Assert.Contains("Book shops", phone.Screen());
        }
    }
}
