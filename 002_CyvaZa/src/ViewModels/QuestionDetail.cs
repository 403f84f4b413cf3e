/*
 * A view model for one graded question. It downloads the grade record and the question XML, builds
 * colored score bars, teacher feedback and the question text, and drives a per-platform audio
 * player over the downloaded recordings. Writing and speaking grades flow through LoadDataBoth,
 * then LoadGradeInfo, then SetupQaUI and SetupQAQuestion. Reading and listening grades flow
 * through LoadRLData, then DownloadRLData and ParseRLData, which calls SetupRLQuestions and
 * SetupRLUi to build one card per question. These paths share the parsed QuestionData, the
 * moredata and rlData records, the destination list of audio files, audioIndex, and totalBytes,
 * which ProgressChanged reads for every download. SetupAudioPlayer must assign the platform player
 * before any play, pause or resume handler runs.
 */
using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CyvaZa.entity;
using static CyvaZa.entity.QuestionArchiveEntity;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.util;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CyvaZa.ViewModels

{
    /// <summary>
    /// Implements INotifyPropertyChanged so bound views refresh. Every property setter below
    /// returns without raising the event when the new value equals the stored one.
    /// </summary>
    public class QuestionDetail : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled by SortAudio with one local file name for each entry of audioUrl, at the same
        /// index, and read by DownloadAudioAsync.
        /// </summary>
        private readonly List<string> audioName = new List<string>();
        /// <summary>
        /// Remote recordings to fetch, in play order, as queued by SortAudio.
        /// </summary>
        private readonly List<string> audioUrl = new List<string>();
        /// <summary>
        /// Receives a loading indicator and an image for each matching resource found by
        /// DownloadPromptImages.
        /// </summary>
        public BindableStackLayout InstructionsImageStack = new BindableStackLayout();
        /// <summary>
        /// True while no track is playing as far as this class tracks it. SetupAudioPlayer and the
        /// finish callback set it, the play calls clear it, and OnDisappearing stops the player
        /// only while it is false.
        /// </summary>
        bool _isStopped;
        /// <summary>
        /// Assigned by SetupAudioPlayer on Android and stays null on other platforms.
        /// </summary>
        public IAudioPlayerService AndroidPlayer;
        /// <summary>
        /// Set by activityType to "Type 1" or "Type 2" and read by SpeakingPrompt to choose between
        /// the stem text and the standard instruction.
        /// </summary>
        string aType;

        /// <summary>
        /// Index into destination of the track to play. Current_MediaFinished advances it and
        /// returns it to 0 after the last track.
        /// </summary>
        int audioIndex = 0;

        /// <summary>
        /// Grade detail filled by LoadDataBoth. The other methods read only its id, for log lines.
        /// </summary>
        public GradeDetail data = new GradeDetail();
        public HttpClientManager httpClientManager = new HttpClientManager();
        public IAudioPlayerService iosAudioPlayer;
        /// <summary>
        /// Grade info from LoadGradeInfo. It supplies the scores JSON, the response URL, the notes,
        /// the evaluator, the category, the paid flag and the audio URLs used throughout.
        /// </summary>
        public gradeinfo moredata = new gradeinfo();
        /// <summary>
        /// Reading or listening grade from LoadRLData. It supplies the question set metadata and,
        /// per question, the answers that were submitted.
        /// </summary>
        public ReadingListeningGrades rlData = new ReadingListeningGrades();
        /// <summary>
        /// Parsed question XML. Every Setup method indexes into its first content item, so it must
        /// be loaded before any of them runs.
        /// </summary>
        public RWLS_QA QuestionData;
        /// <summary>
        /// One bar per score entry. SetupQaUI replaces it as a whole instead of editing it in
        /// place.
        /// </summary>
        public ObservableCollection<Scores> scoreList = new ObservableCollection<Scores>();
        /// <summary>
        /// Source of the last image matched by DownloadPromptImages.
        /// </summary>
        ImageSource tempImageSrc;
        public string tempImageUrl;
        /// <summary>
        /// The accumulator that the XmlTextBuilder appends to. It is shared by the writing,
        /// speaking and reading/listening setups, so several callers reset it before they build.
        /// </summary>
        FormattedString tempActivity = new FormattedString();
        /// <summary>
        /// DownloadPromptImages matches the entries of its resources list against paragraph media
        /// references. It is readonly and is created empty here.
        /// </summary>
        readonly RWLS_Entity TempListeningResponse = new RWLS_Entity();
        /// <summary>
        /// Collects the question stem text in SetupWritingQuestion.
        /// </summary>
        FormattedString tempQuestion = new FormattedString();
        public XmlTextBuilder TextBuilder = new XmlTextBuilder();
        /// <summary>
        /// Set by LoadDataBoth and LoadRLData from the app.
        /// </summary>
        UserInfo user;
        public string score;
        public FormattedString question;
        public string studentresonse;
        public string teachersnotes;
        bool undervis;
        bool undervis2;
        /// <summary>
        /// Backing field for LblInstructions, which SetupSpeakingQuestion sets when there is no
        /// stem.
        /// </summary>
        FormattedString lblinstructions = new FormattedString();
        public BindableStackLayout ImageStack = new BindableStackLayout();
        /// <summary>
        /// Local paths of the downloaded audio, in play order. DownloadRLData and
        /// DownloadAudioAsync append to it, and the player reads it by audioIndex.
        /// </summary>
        public List<string> destination = new List<string>();
        /// <summary>
        /// Download ratio from 0 to 1, rounded to two places by ProgressChanged.
        /// </summary>
        float progress;
        string progressPercent;
        /// <summary>
        /// Starts at 100. SetupSpeakingQuestion sets it to 0 when the question has a stem with
        /// text.
        /// </summary>
        int studentresponseheight = 100;
        /// <summary>
        /// Content-Length of the file currently being downloaded, read before each download so that
        /// ProgressChanged can compute a ratio.
        /// </summary>
        float totalBytes;
        /// <summary>
        /// Last byte count reported by a WebClient progress event.
        /// </summary>
        float bytesReceived;
        /// <summary>
        /// Starts true. The load paths set it false and set UnderVis true once the content is
        /// built.
        /// </summary>
        bool overvis = true;
        string teachername;
        string teacherprofilepicture;
        /// <summary>
        /// Visibility flags for the audio buttons. At first only the start button shows, and the
        /// click handlers swap them.
        /// </summary>
        bool audioresumevis;
        bool audiopausevis;
        bool audiostopvis;
        bool audioplayervis;
        bool audiostartvis = true;
        /// <summary>
        /// Visibility flags for the question stack, the student response, the teacher notes, the
        /// purchase prompt and the chart. All start visible until SetupQaUI or a payment response
        /// sets them.
        /// </summary>
        bool qstackvis = true;
        bool studentresponsevis = true;
        bool teachersnotesvis = true;
        bool feedbackvis = true;
        bool chartvis = true;
        /// <summary>
        /// Holds the single enlarged image that TapControllerQP builds.
        /// </summary>
        public BindableStackLayout ImageBoxStack = new BindableStackLayout();
        /// <summary>
        /// Scale that images are reset to when the enlarged view opens and closes.
        /// </summary>
        readonly double MIN_Scale = 1;
        public ImageControl iControl = new ImageControl();
        /// <summary>
        /// Whether the enlarged image box is showing. The tap handler reads it to decide whether to
        /// open or close.
        /// </summary>
        bool imagebvis;
        readonly int numberOfQuestions;
        bool bottomcontrolvis = false;
        /// <summary>
        /// True while the enlarged image is shown, and set back to false when it closes.
        /// </summary>
        public bool back = false;

        /// <summary>
        /// Text of one answer choice. SetupRLUi builds it and then clears it for each choice.
        /// </summary>
        FormattedString tempAnswer = "";
        /// <summary>
        /// Paragraph count of the current question stem, set by ParseRLData and SpeakingPrompt.
        /// </summary>
        int tempNum;
        /// <summary>
        /// Paragraph count of the shared passage, used by ParseRLData.
        /// </summary>
        int promptNum;
        /// <summary>
        /// Choice count of the current question. SetupRLQuestions sets it before SetupRLUi reads
        /// it.
        /// </summary>
        int answerNum;
        FormattedString tempPrompt = "";
        /// <summary>
        /// Hosts questionsStack once the first question card exists.
        /// </summary>
        public BindableStackLayout QuestionGrid = new BindableStackLayout();
        /// <summary>
        /// ParseRLData adds the passage label to this grid.
        /// </summary>
        public BindableStackLayout PromptGrid = new BindableStackLayout {BackgroundColor = Color.White, IsVisible = true};
        /// <summary>
        /// SetupRLUi appends one frame per question card to this stack.
        /// </summary>
        readonly StackLayout questionsStack = new StackLayout {Spacing = 16};

        /// <summary>
        /// Stops the player for the current platform when the page goes away, and marks it stopped
        /// first. The player field may still be null if SetupAudioPlayer never ran, hence the null
        /// checks. Platforms other than iOS and Android fall through the switch and nothing
        /// happens.
        /// </summary>
        public void OnDisappearing()
        {
        
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    if (!_isStopped)
                    {
                        _isStopped = true;
                        if (iosAudioPlayer != null)
                        {
                            iosAudioPlayer.Stop();
                        }
                    }

                    break;
                case Device.Android:
                    if (!_isStopped)
                    {
                        _isStopped = true;
                        if (AndroidPlayer != null)
                            AndroidPlayer.Stop();
                    }

                    break;
            }
        }

        /// <summary>
        /// Parses moredata.scores as a JSON object that maps each score name to a number string and
        /// builds one colored bar per entry. It then downloads the student's response text and sets
        /// the feedback visibility from the paid flag. Any exception, such as bad JSON, a
        /// non-numeric score or a failed request, is logged and the rest of the method is skipped.
        /// </summary>
        public async Task SetupQaUI(string assessment)
        {
            try
            {
                var ieltsMaxScore = 9;
                var defaultMaxScore = 4;
                Dictionary<string, string> scoreList = JsonConvert.DeserializeObject<Dictionary<string, string>>(moredata.scores);
                var newList = new ObservableCollection<Scores>();
                // The maximum is 9 only for an exact match of "ielts". Any other assessment,
                // including "IELTS", gets 4.
                var maxScore = assessment == "ielts" ? ieltsMaxScore : defaultMaxScore;
                for (var i = 0; i < scoreList.Count; i++)
                {
                    // Entries are taken in the order in which the dictionary enumerates them.
                    var kvp = scoreList.ElementAt(i);
                    // The label is looked up with spaces turned into underscores, so "Task
                    // Response" becomes "Task_Response".
                    var key = _.GetString(kvp.Key.Replace(" ", "_"));
                    string barColor;
                    // A non-numeric value throws here, and the catch leaves the previous scoreList
                    // in place.
                    var score = float.Parse(kvp.Value);
                    // The thresholds compare the raw score, not its ratio to maxScore. So 0.15
                    // gets the first color, 0.5 gets the third, and any value above 0.6, such as
                    // 3, gets the last.
                    if (score <= 0.2)
                        barColor = "#eb5757";
                    else if (score <= 0.4)
                        barColor = "#f2994a";
                    else if (score <= 0.6)
                        barColor = "#f2c94c";
                    else
                        barColor = "#6cb344";

                    newList.Add(new Scores {ScoreLabel = key, Color = barColor, MaxScore = maxScore, Score = score});
                }

                // The new collection is swapped in only after the loop finishes, so a failure part
                // way through keeps the old bars.
                this.scoreList = newList;
                // The response at moredata.url is fetched as a string and shown as the student's
                // text.
                StudentResponse = await new WebClient().DownloadStringTaskAsync(new Uri(moredata.url));
                // Paid grades show the notes when they are not blank, show the chart and hide the
                // purchase prompt. Unpaid grades show a fixed message, hide the chart and show the
                // prompt. The evaluator's name and picture are set in both cases.
                if (moredata.paid)
                {
                    TeachersNotes = moredata.notes;
                    TeacherName = moredata.evaluator.nickname;
                    TeacherProfilePicture = moredata.evaluator.head_img_url;
                    TeachersNotesVis = !string.IsNullOrWhiteSpace(TeachersNotes);
                    ChartVis = true;
                    FeedbackVis = false;
                }
                else
                {
                    TeachersNotes = "Purchase credits to unlock teacher feedback.";
                    TeacherName = moredata.evaluator.nickname;
                    TeacherProfilePicture = moredata.evaluator.head_img_url;
                    TeachersNotesVis = true;
                    ChartVis = false;
                    FeedbackVis = true;
                }
            }
            catch (Exception qae)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: SetupQaUI"}
                };
                Crashes.TrackError(qae);
                Crashes.TrackError(qae, attributes);
                Console.WriteLine(qae);
            }
        }

        /// <summary>
        /// Branches on moredata.category. Writing builds the question text. Speaking builds the
        /// prompt, switches from the text response to the audio player, queues the recordings and
        /// downloads them. Any other category is only logged. After the switch, the view moves from
        /// the loading state to the content state, unless an exception reached the catch first.
        /// </summary>
        public async Task SetupQAQuestion()
        {
            try
            {
                switch (moredata.category)
                {
                    case "writing":

                        SetupWritingQuestion();
                        break;
                    case "speaking":
                        SetupSpeakingQuestion();
                        StudentResponseVis = false;
                        AudioPlayerVis = true;
                        // SortAudio must fill audioUrl and audioName before TimedDownload reads
                        // them.
                        SortAudio();
                        // Waits until every recording has downloaded or ten minutes have passed,
                        // whichever comes first.
                        await TimedDownload();
                        Console.WriteLine("Speaking was selected.");
                        break;
                    default:
                        Console.WriteLine("Invalid Category");
                        break;
                }


                // This runs for an unknown category too, so the content area shows with no
                // question set.
                OverVis = false;
                UnderVis = true;
            }
            catch (Exception ex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: SetupQAQuestion"}
                };
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, attributes);
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds the writing prompt. Stimulus paragraphs come from passageB when it exists and
        /// otherwise directly from stimulusB, and each paragraph is appended through the
        /// TextBuilder. Stem paragraphs are gathered into tempQuestion, while Question receives the
        /// stimulus text. A null anywhere on the index path throws to the caller's catch.
        /// </summary>
        public void SetupWritingQuestion()
        {
            // Reset so that repeated calls do not append to text from an earlier question.
            tempActivity = new FormattedString();
            if (QuestionData.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0].passageB !=
                null)
            {
                var tempNum = QuestionData.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0]
                    .stimulusB[0].passageB[0].para.Length;
                for (var i = 0; i < tempNum; i++)
                    tempActivity = TextBuilder.XTB_TextOrElement(
                        QuestionData.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0]
                            .passageB[0].para[i], tempActivity);
            }
            else
            {
                var tempNum = QuestionData.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0]
                    .stimulusB[0].para.Length;
                for (var i = 0; i < tempNum; i++)
                    tempActivity = TextBuilder.XTB_TextOrElement(
                        QuestionData.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0]
                            .para[i], tempActivity);
            }

            // The stem is optional. Without one, tempQuestion keeps whatever it held before.
            if (QuestionData.QScontentItemName[0].QSMember[0].questionStem != null)
            {
                var tempNum = QuestionData.QScontentItemName[0].QSMember[0].questionStem[0].para.Length;
                for (var i = 0; i < tempNum; i++)
                    tempQuestion = TextBuilder.XTB_TextOrElement(
                        QuestionData.QScontentItemName[0].QSMember[0].questionStem[0].para[i], tempQuestion);
            }

            Question = tempActivity;
        }

        /// <summary>
        /// Builds the speaking prompt. When a stem exists and its first paragraph has text, each
        /// paragraph is flattened to trimmed plain text, and StudentResponseHeight is set to 0.
        /// When there is no stem, a single-space span is placed in LblInstructions. Question
        /// receives tempDirections in both cases.
        /// </summary>
        public void SetupSpeakingQuestion()
        {
            FormattedString tempDirections = new FormattedString();
            if (QuestionData.QScontentItemName[0].QSMember[0].questionStem != null)
            {
                // Only the first paragraph's text decides whether the stem is used. A stem whose
                // first paragraph has no text leaves tempDirections empty.
                if (QuestionData.QScontentItemName[0].QSMember[0].questionStem[0].para[0].paraText != null)
                {
                    var tempNum = QuestionData.QScontentItemName[0].QSMember[0].questionStem[0].para.Length;
                    FormattedString tempString = new FormattedString();
                    for (var i = 0; i < tempNum; i++)
                    {
                        // The builder's result is turned into trimmed plain text, which converts
                        // back to a FormattedString with one span. tempDirections is reassigned on
                        // each pass, not appended to.
                        tempDirections = TextBuilder
                            .XTB_TextOrElement(
                                QuestionData.QScontentItemName[0].QSMember[0].questionStem[0].para[i], tempString)
                            .ToString().Trim();
                    }

                    StudentResponseHeight = 0;
                }
            }
            else
            {
                // A single space keeps one span in the instructions label.
                tempDirections.Spans.Add(new Span {Text = " "});
                LblInstructions = tempDirections;
            }


            Question = tempDirections;
        }

        /// <summary>
        /// WebClient progress handler shared by every download in this class. It divides the bytes
        /// received by the totalBytes captured beforehand and rounds to two places. For example,
        /// 512000 of 2048000 bytes gives 0.25 and "25%". If totalBytes is 0, float division yields
        /// Infinity or NaN instead of throwing.
        /// </summary>
        public void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // BytesReceived is a long, and it is stored as a float so that the division below
                // is floating point.
                bytesReceived = e.BytesReceived;
                var newProgress = (float) Math.Round(bytesReceived / totalBytes, 2);
                Progress = newProgress;
                ProgressPercent = (newProgress * 100) + "%";
            }
            catch (Exception tex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: SpeakingVM", "Method: ProgressChanged"}
                };
                Crashes.TrackError(tex);
                Crashes.TrackError(tex, attributes);
            }
        }

        /// <summary>
        /// Runs when a track ends. If another file remains, it advances audioIndex and plays that
        /// file while the player is marked stopped. After the last file it returns audioIndex to 0
        /// without playing. For example, with two paths, the end of track 0 plays track 1, and the
        /// end of track 1 resets the index so the next press of Play starts at track 0.
        /// </summary>
        public void Current_MediaFinished(object sender, EventArgs e)
        {
            try
            {
                if (audioIndex + 1 < destination.Count)
                {
                    audioIndex++;
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                        {
                            // The finish callback set up in SetupAudioPlayer marks the player
                            // stopped just before calling here, so on a natural end this check
                            // passes.
                            if (_isStopped)
                            {
                                _isStopped = false;
                                Console.WriteLine("----audio player");
                                iosAudioPlayer.Play(destination[audioIndex]);
                            }

                            break;
                        }
                        case Device.Android:
                        {
                            if (_isStopped)
                            {
                                _isStopped = false;
                                Console.WriteLine("----audio player");
                                AndroidPlayer.Play(destination[audioIndex]);
                            }

                            break;
                        }
                    }
                }
                else
                {
                    audioIndex = 0;
                }
            }
            catch (Exception cmfex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: Current_MediaFinished"}
                };
                Crashes.TrackError(cmfex);
                Crashes.TrackError(cmfex, attributes);
            }
        }

        /// <summary>
        /// Requests the payment endpoint for the grade. Status 200 reveals the notes and the chart
        /// and hides the purchase prompt, and 402 does the reverse. Other status codes change
        /// nothing. Request exceptions are not caught here and reach the caller.
        /// </summary>
        public async Task Payment_For_Grade_Clicked(string gradeID)
        {
            HttpClient hc = ((App)Xamarin.Forms.Application.Current).GetHttpClient();
            // gradeID fills the placeholder in the PAYMENT_FOR_GRADE format string.
            Uri u = new Uri(string.Format(UrlConstant.PAYMENT_FOR_GRADE, gradeID));
            var t = await hc.GetAsync(u);
            switch ((int)t.StatusCode)
            {
                case 200:
                    Console.Out.WriteLine("200 Payment was successful");
                    TeachersNotesVis = true;
                    ChartVis = true;
                    FeedbackVis = false;
                    break;
                case 402:
                    Console.Out.WriteLine("402 Payment is required!");
                    TeachersNotesVis = false;
                    ChartVis = false;
                    FeedbackVis = true;
                    break;
            }
        }

        /// <summary>
        /// Plays the file at audioIndex when one exists, clears the stopped flag, then shows stop
        /// and pause and hides start. The buttons switch even when destination is still empty. If
        /// the platform player was never assigned, the call throws, the catch logs it, and the
        /// buttons stay as they were.
        /// </summary>
        public void PlayAudio_OnClicked()
        {
            try
            {
                Console.WriteLine("tracks: " + audioIndex);
                Console.WriteLine("audioUrl: " + destination.Count);

                // Guards against an empty or short list while downloads are still running.
                if (destination.Count > audioIndex)
                {
                    Console.WriteLine(destination[audioIndex]);
                    Console.WriteLine("----" + 1);
                    switch (Device.RuntimePlatform)
                    {
                        case Device.iOS:
                        {
                            _isStopped = false;
                            Console.WriteLine("----audio player");
                            iosAudioPlayer.Play(destination[audioIndex]);

                            break;
                        }
                        case Device.Android:
                        {
                            _isStopped = false;
                            Console.WriteLine("----audio player");
                            AndroidPlayer.Play(destination[audioIndex]);

                            break;
                        }
                    }

                    Console.WriteLine("----" + 2);
                }

                AudioStopVis = true;
                AudioStartVis = false;
                AudioPauseVis = true;
            }
            catch (Exception pv)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: PlayAudio_OnClicked"}
                };
                Crashes.TrackError(pv);
                Crashes.TrackError(pv, attributes);
            }
        }

        /// <summary>
        /// Stops the platform player if one exists, then shows only the start button. audioIndex is
        /// left unchanged, so the next press of Play starts the same track again.
        /// </summary>
        public void StopButton_OnClicked()
        {
            try
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        iosAudioPlayer?.Stop();
                        break;

                    case Device.Android:
                        AndroidPlayer?.Stop();
                        break;
                }

                AudioPauseVis = false;
                AudioResumeVis = false;
                AudioStopVis = false;
                AudioStartVis = true;
            }
            catch (Exception svp)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: StopButton_OnClicked"}
                };
                Crashes.TrackError(svp);
                Crashes.TrackError(svp, attributes);
            }
        }

        /// <summary>
        /// Pauses the platform player, hides pause and shows resume. The stop button stays visible.
        /// A player that was never assigned makes the call throw into the catch.
        /// </summary>
        public void PawsButton_OnClicked()
        {
            //pause
            try
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        iosAudioPlayer.Pause();
                        break;

                    case Device.Android:
                        AndroidPlayer.Pause();
                        break;
                }

                AudioPauseVis = false;
                AudioResumeVis = true;
            }
            catch (Exception rcv)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: StopButton_OnClicked"}
                };
                Crashes.TrackError(rcv);
                Crashes.TrackError(rcv, attributes);
            }
        }

        /// <summary>
        /// Calls Play with no path, unlike PlayAudio_OnClicked, which passes the track file. It
        /// then hides resume and shows pause again.
        /// </summary>
        public void ResumeButton_OnClicked()
        {
            //resume
            try
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        iosAudioPlayer.Play();
                        break;

                    case Device.Android:
                        AndroidPlayer.Play();
                        break;
                }

                AudioResumeVis = false;
                AudioPauseVis = true;
            }
            catch (Exception sv)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: StopButton_OnClicked"}
                };
                Crashes.TrackError(sv);
                Crashes.TrackError(sv, attributes);
            }
        }

        /// <summary>
        /// For the first track of a "Type 1" activity, appends the stem paragraphs of
        /// QSMember[audioIndex]. When those paragraphs are null, or in any other case, it appends a
        /// standard instruction span. tempActivity is not reset first, so repeated calls add to it.
        /// aType must be set by activityType beforehand, otherwise the else branch runs.
        /// </summary>
        public void SpeakingPrompt()
        {
            try
            {
                if (audioIndex == 0 && aType == "Type 1")
                {
                    // Only para is checked for null. A null questionStem throws into the catch.
                    if (QuestionData.QScontentItemName[0].QSMember[audioIndex].questionStem[0].para != null)
                    {
                        tempNum = QuestionData.QScontentItemName[0].QSMember[audioIndex].questionStem[0].para.Length;
                        for (var i = 0; i < tempNum; i++)
                        {
                            tempActivity = TextBuilder
                                .XTB_TextOrElement(
                                    QuestionData.QScontentItemName[0].QSMember[audioIndex].questionStem[0].para[i],
                                    tempActivity);
                        }
                    }
                    else
                    {
                        tempActivity.Spans.Add(new Span
                        {
                            Text = "Please start the activity when you are ready, listen to the audio and respond accordingly."
                        });
                    }
                }
                else
                {
                    tempActivity.Spans.Add(new Span
                    {
                        Text = "Please start the activity when you are ready, listen to the audio and respond accordingly."
                    });
                }

                Question = tempActivity;
            }
            catch (Exception rsp)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: SpeakingPrompt"}
                };
                Crashes.TrackError(rsp);
                Crashes.TrackError(rsp, attributes);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The string and FormattedString setters ignore a null value but still raise the event.
        /// For example, setting Score to null when it holds "7" keeps "7" and notifies, while
        /// setting "7" again does nothing.
        /// </summary>
        public string Score
        {
            get => score;
            set
            {
                if (score == value)
                    return;
                if (value != null) score = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// == on FormattedString compares references here, so assigning the same instance again,
        /// such as the reused tempActivity, returns early without an event.
        /// </summary>
        public FormattedString Question
        {
            get => question;
            set
            {
                if (question == value)
                    return;
                if (value != null) question = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the downloaded response text that SetupQaUI sets.
        /// </summary>
        public string StudentResponse
        {
            get => studentresonse;
            set
            {
                if (studentresonse == value)
                    return;
                if (value != null) studentresonse = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Holds either the evaluator's notes or the purchase message.
        /// </summary>
        public string TeachersNotes
        {
            get => teachersnotes;
            set
            {
                if (teachersnotes == value)
                    return;
                if (value != null) teachersnotes = value;
                NotifyPropertyChanged();
            }
        }

        public string TeacherName
        {
            get => teachername;
            set
            {
                if (teachername == value)
                    return;
                if (value != null) teachername = value;
                NotifyPropertyChanged();
            }
        }

        public string TeacherProfilePicture
        {
            get => teacherprofilepicture;
            set
            {
                if (teacherprofilepicture == value)
                    return;
                if (value != null) teacherprofilepicture = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Boolean setters store any value. Only a repeat of the current value is suppressed.
        /// </summary>
        public bool TeachersNotesVis
        {
            get => teachersnotesvis;
            set
            {
                if (teachersnotesvis == value)
                    return;
                teachersnotesvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool FeedbackVis
        {
            get => feedbackvis;
            set
            {
                if (feedbackvis == value)
                    return;
                feedbackvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool ChartVis
        {
            get => chartvis;
            set
            {
                if (chartvis == value)
                    return;
                chartvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool OverVis
        {
            get => overvis;
            set
            {
                if (overvis == value)
                    return;
                overvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool UnderVis
        {
            get => undervis;
            set
            {
                if (undervis == value)
                    return;
                undervis = value;
                NotifyPropertyChanged();
            }
        }

        public bool UnderVis2
        {
            get => undervis2;
            set
            {
                if (undervis2 == value)
                    return;
                undervis2 = value;
                NotifyPropertyChanged();
            }
        }

        public bool QStackVis
        {
            get => qstackvis;
            set
            {
                if (qstackvis == value)
                    return;
                qstackvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool AudioResumeVis
        {
            get => audioresumevis;
            set
            {
                if (audioresumevis == value)
                    return;
                audioresumevis = value;
                NotifyPropertyChanged();
            }
        }

        public bool AudioStopVis
        {
            get => audiostopvis;
            set
            {
                if (audiostopvis == value)
                    return;
                audiostopvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool AudioPauseVis
        {
            get => audiopausevis;
            set
            {
                if (audiopausevis == value)
                    return;
                audiopausevis = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Unlike the other FormattedString and string properties, this setter stores a null value.
        /// </summary>
        public FormattedString LblInstructions
        {
            get => lblinstructions;
            set
            {
                if (lblinstructions == value)
                    return;
                lblinstructions = value;
                NotifyPropertyChanged();
            }
        }


        public bool AudioPlayerVis
        {
            get => audioplayervis;
            set
            {
                if (audioplayervis == value)
                    return;
                audioplayervis = value;
                NotifyPropertyChanged();
            }
        }

        public bool AudioStartVis
        {
            get => audiostartvis;
            set
            {
                if (audiostartvis == value)
                    return;
                audiostartvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool StudentResponseVis
        {
            get => studentresponsevis;
            set
            {
                if (studentresponsevis == value)
                    return;
                studentresponsevis = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Compared by exact float equality, so a repeated 0.25 raises no event.
        /// </summary>
        public float Progress
        {
            get => progress;
            set
            {
                if (progress == value)
                    return;
                progress = value;
                NotifyPropertyChanged();
            }
        }

        public string ProgressPercent
        {
            get => progressPercent;
            set
            {
                if (progressPercent == value)
                    return;
                progressPercent = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The comparison goes through the getter, which reads the same field.
        /// </summary>
        public int StudentResponseHeight
        {
            get => studentresponseheight;
            set
            {
                if (StudentResponseHeight == value)
                    return;
                studentresponseheight = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// TapControllerQP reads this flag to decide between opening and closing the enlarged
        /// image.
        /// </summary>
        public bool ImageBVis
        {
            get => imagebvis;
            set
            {
                if (imagebvis == value)
                    return;
                imagebvis = value;
                NotifyPropertyChanged();
            }
        }

        public bool BottomControlVis
        {
            get => bottomcontrolvis;
            set
            {
                if (bottomcontrolvis == value)
                    return;
                bottomcontrolvis = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter notifies for
        /// itself. The null-conditional call does nothing when there are no subscribers.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// One score bar. Color is the hex string that SetupQaUI chose from the raw Score, and
        /// MaxScore is 9 or 4 depending on the assessment.
        /// </summary>
        public class Scores
        {
            public string ScoreLabel { get; set; }
            public int MaxScore { get; set; }
            public float Score { get; set; }
            public string Color { get; set; }
        }

        #region Downloading

        /// <summary>
        /// Reads the user by waiting synchronously on GetUser, downloads the grade detail on a pool
        /// thread, and then runs LoadGradeInfo. The assessment name is lowercased before it fills
        /// the URL format together with qsid. If the detail download throws, LoadGradeInfo is
        /// skipped and the exception is logged.
        /// </summary>
        public async Task LoadDataBoth(string assessment, string qsid, string gradeid)
        {
            try
            {
                user = ((App) Xamarin.Forms.Application.Current).GetUser().Result;
                // The request runs through Task.Run, and the await resumes only after data has
                // been assigned.
                await Task.Run(async () =>
                {
                    data = await httpClientManager.DownloadGradeDetail(
                        string.Format(UrlConstant.GRADES_QUESTIONS_DETAIL_URL, assessment.ToLower(), qsid));

                    Console.WriteLine("grades question detail worked!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + data.id);
                });
                await LoadGradeInfo(assessment, qsid, gradeid);
            }
            catch (Exception qaex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: LoadDataArchive"}
                };
                Crashes.TrackError(qaex);
                Crashes.TrackError(qaex, attributes);
            }
        }

        /// <summary>
        /// Downloads the reading or listening grade, then the question XML to QuestionData plus
        /// qsid plus ".xml" in MyDocuments, with progress reporting. It parses that file into
        /// QuestionData and then hands off to DownloadRLData. Any failure along the way is logged,
        /// and the remaining steps are skipped.
        /// </summary>
        public async Task LoadRLData(string assessment, string qsid)
        {
            string folderPath;
            try
            {
                user = ((App) Xamarin.Forms.Application.Current).GetUser().Result;
                await Task.Run(async () =>
                {
                    rlData = await httpClientManager.DownloadReadingListeningGrade(
                        string.Format(UrlConstant.GRADES_ANSWERS, assessment.ToLower(), qsid));

                    Console.WriteLine("reading/listening grades question detail worked!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" +
                          data.id);
                });
                folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                // For example, a qsid of "42" is saved as QuestionData42.xml in the documents
                // folder, and a later load of the same id writes over it.
                var fileDestination = Path.Combine(folderPath, "QuestionData" + qsid + ".xml");
                var filePath = rlData.question_set.filepath;

                // The player and its finish callback are wired before any audio is downloaded.
                SetupAudioPlayer();

                await Task.Run(async () =>
                {
                    using (var wc = new WebClient())
                    {
                        scoreList.Clear();

                        // OpenRead is used only to read the Content-Length header for the progress
                        // ratio, so its stream is closed at once. If that header is missing,
                        // float.Parse throws and the outer catch ends the load.
                        wc.OpenRead(new Uri(filePath)).Close();
                        totalBytes = float.Parse(wc.ResponseHeaders["Content-Length"]);
                        wc.DownloadProgressChanged += ProgressChanged;
                        // Wait blocks this pool thread until the file is fully written, so
                        // ReadAllText below reads the complete XML.
                        wc.DownloadFileTaskAsync(new Uri(filePath), fileDestination).Wait();

                        var xmlContents = File.ReadAllText(fileDestination);

                        Console.WriteLine("seen api worked!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + data.id + moredata.scores +
                              moredata.notes + moredata.url);
                        // The parsed XML becomes the QuestionData that ParseRLData and the Setup
                        // methods index into.
                        QuestionData = await httpClientManager.ReadXMLFromFile(xmlContents);
                    }
                });

                // This runs after the background work returns, using the QuestionData just parsed.
                await DownloadRLData(QuestionData);
            }
            catch (Exception tairlex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: LoadRLData"}
                };
                Crashes.TrackError(tairlex);
                Crashes.TrackError(tairlex, attributes);
            }
        }

        /// <summary>
        /// For the "listening" category, downloads the first resource to the content item name plus
        /// ".mp4" in MyDocuments, appends that path to destination and shows the player. Any other
        /// category skips the download. ParseRLData then runs in both cases, unless an exception
        /// was caught first.
        /// </summary>
        public async Task DownloadRLData(RWLS_QA questionData)
        {
            try
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                var category = rlData.question_set.category;
                await Task.Run(() =>
                {
                    using (var wc = new WebClient())
                    {
                        if (category == "listening")
                        {
                            var url = rlData.question_set.Resources[0].url;

                            // The path is appended before the download starts, and the download
                            // writes to that last entry.
                            destination.Add(Path.Combine(folderPath,
                                questionData.QScontentItemName[0].contentItemName + ".mp4"));
                            using (var wcAudio = new WebClient())
                            {
                                wcAudio.DownloadProgressChanged += ProgressChanged;
                                wcAudio.OpenRead(new Uri(url)).Close();
                                // A missing Content-Length header makes float.Parse throw, which
                                // ends the method in the catch before ParseRLData runs.
                                totalBytes = float.Parse(wcAudio.ResponseHeaders["Content-Length"]);
                                wcAudio.DownloadFileTaskAsync(new Uri(url), destination[destination.Count - 1])
                                    .Wait();
                            }
                        }
                    }
                });

                // Set after Task.Run returns, outside the background work.
                if (category == "listening") AudioPlayerVis = true;

                ParseRLData();
            }
            catch (Exception ardex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: DownloadRLData"}
                };
                Crashes.TrackError(ardex);
                Crashes.TrackError(ardex, attributes);
            }
        }

        /// <summary>
        /// Reads the question count from a metadata string. For each question it rebuilds the
        /// passage prompt from paragraphs that have no media exhibit, sending media objects to
        /// DownloadPromptImages and appending text. It then builds that question's card. After the
        /// loop, one label with the last prompt goes into PromptGrid, and the content and bottom
        /// controls are shown.
        /// </summary>
        public void ParseRLData()
        {
            try
            {
                // A string that does not parse, such as "" or "three", leaves number at 0, so no
                // cards are built and the prompt label is empty.
                int.TryParse(rlData.question_set.number_of_questions, out var number);
                tempPrompt = "";
                // The passage prompt is the same for every question, yet it is rebuilt on each
                // pass, so tempPrompt is cleared at the start of each pass.
                for (var i = 0; i < number; i++)
                {
                    tempPrompt = "";
                    // Every pass reads the same passage, and QSMember[i] must exist for each i
                    // below number.
                    promptNum = QuestionData.QScontentItemName[0].stimulus[0].passage[0].para.Length;
                    for (var j = 0; j < promptNum; j++)
                        if (QuestionData.QScontentItemName[0].stimulus[0].passage[0].para[j].mediaExhibit == null)
                        {
                            if (QuestionData.QScontentItemName[0].stimulus[0].passage[0].para[j].mediaObject != null)
                            {
                                DownloadPromptImages(promptNum);
                            }
                            else
                            {
                                tempPrompt = TextBuilder.XTB_TextOrElement(
                                    QuestionData.QScontentItemName[0].stimulus[0].passage[0].para[j], tempPrompt);
                            }
                        }

                    // When the passage yields no text, a fixed instruction is shown instead.
                    if (tempPrompt.Spans.Count == 0)
                        tempPrompt.Spans.Add(new Span
                        {
                            Text =
                                "This activity requires you to Listen to the audio message and respond accordingly."
                        });

                    // The stem paragraph count is read from QSMember[i] and passed on so
                    // SetupRLQuestions can loop over that many paragraphs.
                    tempNum = QuestionData.QScontentItemName[0].QSMember[i].questionStem[0].para.Length;
                    SetupRLQuestions(i, number, tempNum);
                }

                var promptLabel = new Label {FormattedText = tempPrompt};
                PromptGrid.Children.Add(promptLabel);
                OverVis = false;
                UnderVis = true;
                BottomControlVis = true;
            }
            catch (Exception rlpex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: DisplayRLData"}
                };
                Crashes.TrackError(rlpex);
                Crashes.TrackError(rlpex, attributes);
            }
        }

        /// <summary>
        /// Resolves IAudioPlayerService through DependencyService and stores it in the field for
        /// the current platform. It sets a finish callback that marks the player stopped and chains
        /// to Current_MediaFinished, then marks the player stopped to begin with. On other
        /// platforms both fields stay null. Both load paths call it, and each call reassigns the
        /// callback.
        /// </summary>
        public void SetupAudioPlayer()
        {
            var player = DependencyService.Get<IAudioPlayerService>();
            switch (Device.RuntimePlatform)
            {
                case Device.iOS:
                    try
                    {
                        // These values are captured by the callback and passed on.
                        // Current_MediaFinished does not read them.
                        object sender = new object();
                        EventArgs e = new EventArgs();
                        iosAudioPlayer = player;
                        iosAudioPlayer.OnFinishedPlaying = () =>
                        {
                            _isStopped = true;
                            Current_MediaFinished(sender, e);
                        };
                        // The player starts out marked stopped, and PlayAudio_OnClicked clears the
                        // flag.
                        _isStopped = true;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        Console.WriteLine("Error: " + ex.Message);
                    }

                    break;
                case Device.Android:
                    try
                    {
                        object sender = new object();
                        EventArgs e = new EventArgs();
                        AndroidPlayer = player;
                        AndroidPlayer.OnFinishedPlaying = () =>
                        {
                            _isStopped = true;
                            Current_MediaFinished(sender, e);
                        };
                        _isStopped = true;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                        Console.WriteLine("Error: " + ex.Message);
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds one card: a "Question 2 of 5" heading when q is 1 and questionNum is 5, the
        /// trimmed stem text, and one framed label per choice. Only the first card gets a top
        /// margin and only the last gets a bottom margin, 32 on tablets and 16 otherwise, and the
        /// padding follows the same sizes.
        /// </summary>
        public void SetupRLUi(int q, int questionNum)
        {
            var margin = new Thickness(0);
            // With a single question, where q is 0 and questionNum is 1, the card gets both the
            // top and the bottom margin.
            if (q == 0)
                margin.Top = Device.Idiom switch
                {
                    TargetIdiom.Tablet => 32,
                    TargetIdiom.Phone => 16,
                    _ => 16
                };

            if (q == questionNum - 1)
                margin.Bottom = Device.Idiom switch
                {
                    TargetIdiom.Tablet => 32,
                    TargetIdiom.Phone => 16,
                    _ => 16
                };

            var questionFrame = new Frame
            {
                CornerRadius = 8,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Start,
                Margin = margin,
                Padding = Device.Idiom switch
                {
                    TargetIdiom.Tablet => new Thickness(32),
                    TargetIdiom.Phone => new Thickness(16),
                    _ => new Thickness(16)
                }
            };
            var thisStack = new StackLayout
            {
                Spacing = 16,
            };

            var questionNumberLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 20,
                TextColor = Color.Black,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Text = "Question " + (q + 1) + " of " + questionNum
            };

            // tempActivity must already hold the stem, as SetupRLQuestions arranges.
            var questionLabel = new Label
            {
                Text = tempActivity.ToString().Trim()
            };

            thisStack.Children.Add(questionNumberLabel);
            thisStack.Children.Add(questionLabel);

            var resCheck = new List<bool>();
            var isChosen = new List<bool>();

            for (var i = 0; i < answerNum; i++)
            {
                // Each choice is built into tempAnswer and flattened to trimmed plain text, so it
                // can be compared with the submitted answer strings.
                tempAnswer = TextBuilder
                    .XTB_TextOrElement(QuestionData.QScontentItemName[0].QSMember[q].acsSet[0].aChoice[i], tempAnswer)
                    .ToString().Trim();
                if (QuestionData.QScontentItemName[0].QSMember[q].acsSet[0].aChoice[i].cChoice == "yes")
                    resCheck.Add(true);
                else
                    resCheck.Add(false);


                // One flag per choice: isChosen[i] is set when any submitted answer names choice i, so
                // it holds for no answer or for several.
                isChosen.Add(false);
                // rlData.answers[q] must exist. A choice counts as chosen only on an exact string
                // match with its trimmed text.
                for (var p = 0; p < rlData.answers[q].answers.Count; p++)
                {
                    var attempts = rlData.answers[q].answers[p];
                    if (attempts == tempAnswer.ToString())
                        isChosen[i] = true;
                }

                var answerLabel = new Label {Text = tempAnswer.ToString()};
                var answerFrame = new Frame
                {
                    CornerRadius = 8,
                    BorderColor = Color.Black,
                    HasShadow = false
                };

                // A correct choice is green whether or not it was chosen. A wrong choice that was
                // chosen is red. A wrong choice that was not chosen keeps the default background.
                if (resCheck[i])
                    answerFrame.BackgroundColor = Color.Green;

                // resCheck and isChosen are filled in the same pass as i, so their entries for index i
                // exist by the time they are read here.
                if (isChosen[i] && !resCheck[i])
                    answerFrame.BackgroundColor = Color.Red;

                answerFrame.Content = answerLabel;

                thisStack.Children.Add(answerFrame);
                // Cleared so the next choice is built from an empty accumulator.
                tempAnswer = string.Empty;
            }

            questionFrame.Content = thisStack;
            questionsStack.Children.Add(questionFrame);
            // Every question frame goes into the one shared questionsStack, which is added to
            // QuestionGrid with the first frame only.
            if (questionsStack.Parent == null)
                QuestionGrid.Children.Add(questionsStack);
            isChosen.Clear();
            resCheck.Clear();
        }

        /// <summary>
        /// Looks for resources whose identifier equals the mediaRef of the passage paragraph at
        /// index questionNum. Each match appends a spinner and an image, which loads from the
        /// resource URL, to InstructionsImageStack and makes the stack visible. Nothing happens
        /// when resources is null.
        /// </summary>
        public void DownloadPromptImages(int questionNum)
        {
            if (TempListeningResponse.resources != null)
                for (var i = 0; i < TempListeningResponse.resources.Count; i++)
                    if (TempListeningResponse.resources[i].identifier ==
                        QuestionData.QScontentItemName[0].stimulus[0].passage[0].para[questionNum].mediaObject[0]
                            .mediaRef)
                    {
                        tempImageUrl = TempListeningResponse.resources[i].url;
                        tempImageSrc = ImageSource.FromUri(new Uri(tempImageUrl));
                        var activityIndicator = new ActivityIndicator
                        {
                            Color = Color.Black
                        };
                        var instructionImage = new Image();
                        // The spinner binds to the image's IsLoading through its binding context,
                        // so it runs while the image loads.
                        activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
                        activityIndicator.BindingContext = instructionImage;
                        InstructionsImageStack.Children.Add(activityIndicator);
                        InstructionsImageStack.Children.Add(instructionImage);
                        instructionImage.Source = tempImageSrc;
                        // Tapping the image opens it in the enlarged view built by
                        // TapControllerQP.
                        instructionImage.GestureRecognizers.Add(TapControllerQP());
                        InstructionsImageStack.IsVisible = true;
                    }
        }

        /// <summary>
        /// Gathers every stem paragraph, then SetupRLUi builds one card for the question while
        /// acsSet exists. tempActivity starts empty for each question and is reset after the card.
        /// </summary>
        public void SetupRLQuestions(int q, int questionNum, int qNum)
        {
            // An empty string converts to an empty FormattedString, so each question starts with
            // no stem text.
            tempActivity = string.Empty;
            for (var j = 0; j < qNum; j++)
                tempActivity = TextBuilder.XTB_TextOrElement(QuestionData.QScontentItemName[0].QSMember[q]
                    .questionStem[0].para[j], tempActivity);
            // A member with no acsSet gets no card, and tempActivity keeps its stem until the next
            // question resets it.
            if (QuestionData.QScontentItemName[0].QSMember[q].acsSet != null)
            {
                answerNum = QuestionData.QScontentItemName[0].QSMember[q].acsSet[0].aChoice.Length;

                SetupRLUi(q, questionNum);
                tempActivity = string.Empty;
                tempAnswer = string.Empty;
            }
        }

        /// <summary>
        /// Returns a recognizer that toggles the enlarged view. When the view is closed, the tap
        /// copies the tapped image's source into a new image in ImageBoxStack, with pinch, pan and
        /// this same recognizer, and hides the audio player and the bottom controls. When it is
        /// open, the tap undoes the zoom on the tapped image and restores the controls.
        /// </summary>
        public TapGestureRecognizer TapControllerQP()
        {
            var tapImage = new TapGestureRecognizer();
            tapImage.Tapped += (s, e) =>
            {
                // Within this class the recognizer is attached only to images, so the sender cast
                // holds for those uses.
                var i = (Image) s;
                if (!ImageBVis)
                {
                    back = true;
                    ImageBoxStack.Children.Clear();
                    var boxImage = new Image();
                    boxImage.Source = i.Source;
                    // The same recognizer is attached here, so tapping the enlarged image runs the
                    // close branch.
                    boxImage.GestureRecognizers.Add(tapImage);
                    boxImage.GestureRecognizers.Add(iControl.PinchController());
                    boxImage.GestureRecognizers.Add(iControl.PanController());
                    boxImage.Scale = MIN_Scale;
                    boxImage.TranslationX = boxImage.TranslationY = 0;
                    boxImage.AnchorX = boxImage.AnchorY = 0;
                    boxImage.HorizontalOptions = LayoutOptions.FillAndExpand;
                    boxImage.VerticalOptions = LayoutOptions.FillAndExpand;
                    boxImage.Aspect = Aspect.AspectFit;

                    ImageBoxStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                    ImageBoxStack.VerticalOptions = LayoutOptions.FillAndExpand;

                    ImageBoxStack.Children.Add(boxImage);
                    AudioPlayerVis = false;
                    BottomControlVis = false;
                    ImageBVis = true;
                }
                else
                {
                    // Undoes any pinch and pan on the tapped image before the controls return.
                    i.Scale = MIN_Scale;
                    i.TranslationX = i.TranslationY = 0;
                    i.AnchorX = i.AnchorY = 0;
                    AudioPlayerVis = true;
                    BottomControlVis = true;
                    ImageBVis = false;
                    back = false;
                }
            };

            return tapImage;
        }


        /// <summary>
        /// Sets up the player, then on a pool thread downloads the grade info and the question XML
        /// from moredata.original_url to QuestionData plus gradeid plus ".xml", and parses that
        /// file. It then runs SetupQaUI followed by SetupQAQuestion on the main thread. Any failure
        /// is logged, and the remaining steps are skipped.
        /// </summary>
        public async Task LoadGradeInfo(string assessment, string qsid, string gradeid)
        {
            string folderPath;
            try
            {
                SetupAudioPlayer();
                folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                var fileDestination = Path.Combine(folderPath, "QuestionData" + gradeid + ".xml");
                await Task.Run(async () =>
                {
                    using (var wc = new WebClient())
                    {
                        // BeginInvokeOnMainThread queues the clear without waiting for it, so it
                        // can run after the download below has started.
                        Device.BeginInvokeOnMainThread(() => scoreList.Clear());
                        // moredata must be replaced before original_url is read on the next line.
                        moredata = await httpClientManager.DownloadGradeInfo(string.Format(UrlConstant.GRADES_QUESTIONS_SEEN_URL, assessment.ToLower(), qsid, gradeid));
                        wc.OpenRead(new Uri(moredata.original_url)).Close();
                        totalBytes = float.Parse(wc.ResponseHeaders["Content-Length"]);
                        wc.DownloadProgressChanged += ProgressChanged;
                        wc.DownloadFileTaskAsync(new Uri(moredata.original_url), fileDestination).Wait();
                        var xmlContents = File.ReadAllText(fileDestination);

                        Console.WriteLine("seen api worked!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" + data.id + moredata.scores +
                              moredata.notes + moredata.url);
                        QuestionData = await httpClientManager.ReadXMLFromFile(xmlContents);

                        // SetupQaUI and SetupQAQuestion change bound properties and the score
                        // list, so they run on the main thread.
                        await Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await SetupQaUI(assessment);
                            // SetupQAQuestion runs after SetupQaUI has finished, because both read
                            // and change moredata-driven state.
                            await SetupQAQuestion();
                        });
                    }
                });
            }
            catch (Exception liex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: LoadGradeInfo"}
                };
                Crashes.TrackError(liex);
                Crashes.TrackError(liex, attributes);
            }
        }

        /// <summary>
        /// Rebuilds the download queue from moredata. The lists are cleared first so that repeated
        /// calls do not duplicate entries.
        /// </summary>
        public void SortAudio()
        {
            audioUrl.Clear();
            audioName.Clear();
            try
            {
                // The student's recording always comes first in the queue. The evaluator's audio
                // is added only when present. Each URL gets a file name at the same index.
                audioUrl.Add(moredata.url);
                audioName.Add(moredata.uuid);

                // An empty URL is treated like a null one, so no evaluator entry is queued for it.
                if (moredata.eva_audio != string.Empty && moredata.eva_audio != null)
                {
                    audioUrl.Add(moredata.eva_audio);
                    audioName.Add(moredata.uuid + "_evaluator");
                }
            }
            catch (Exception saex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: QuestionArchiveVM", "Method: SortAudio"}
                };
                Crashes.TrackError(saex);
                Crashes.TrackError(saex, attributes);
            }
        }
        

        /// <summary>
        /// Races the downloads against a ten-minute delay, 1000 times 10 times 60, which is 600000
        /// ms. If the delay finishes first, the WebClient's pending operation is cancelled.
        /// DownloadAudioAsync catches its own exceptions, so an ordinary failure still completes
        /// downloadTask before the delay.
        /// </summary>
        public async Task TimedDownload()
        {
            var wc = new WebClient();
            var numberOfMinutesBeforeTimeout = 10;
            var timeoutInMilliSeconds = 1000 * numberOfMinutesBeforeTimeout * 60;
            var downloadTask = DownloadAudioAsync(wc);
            if (await Task.WhenAny(downloadTask, Task.Delay(timeoutInMilliSeconds)) != downloadTask)
                //couldn't finish the download in time
                wc.CancelAsync();
            else
                //the download was completed successfully.
                Console.WriteLine("the Download was completed successfully.");
        }

        /// <summary>
        /// For each queued URL, appends its local path, the name plus ".webm" in MyDocuments, to
        /// destination. When the file check passes, it reads Content-Length and downloads the file
        /// with progress. When the check fails, it removes that entry from both queue lists. After
        /// the loop the content view is shown, unless an exception was caught.
        /// </summary>
        public async Task DownloadAudioAsync(WebClient client)
        {
            Console.WriteLine("Beginning Audio Download");
            try
            {
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

                for (var i = 0; i < audioUrl.Count; i++)
                {
                    // SortAudio gives audioName one entry for each audioUrl entry, at the same index.
                    destination.Add(Path.Combine(folderPath, audioName[i] + ".webm"));

                    if (!File.Exists(folderPath + audioName[i] + ".webm"))
                    {
                        client.OpenRead(new Uri(audioUrl[i])).Close();
                        // totalBytes is reset for each file, so ProgressChanged reports a ratio
                        // for the file currently downloading.
                        totalBytes = float.Parse(client.ResponseHeaders["Content-Length"]);

                        Console.WriteLine("Starting Download question " + i + "of " + numberOfQuestions);

                        client.DownloadProgressChanged += ProgressChanged;

                        Console.WriteLine("Audio Url " + i + ": " + audioUrl[i]);
                        Console.WriteLine("Destination " + i + ": " + destination[i]);
                        // Downloads are awaited one after another, which keeps totalBytes matched
                        // to the active file.
                        await client.DownloadFileTaskAsync(new Uri(audioUrl[i]), destination[i]);
                    }
                    else
                    {
                        audioUrl.Remove(audioUrl[i]);
                        audioName.Remove(audioName[i]);
                    }

                    Console.WriteLine("Finished Download question " + i);
                }

                // Reached only when every iteration succeeded. Any exception goes to the catch and
                // leaves the loading state on screen.
                OverVis = false;
                UnderVis = true;
            }
            catch (Exception dvex)
            {
                var attributes = new Dictionary<string, string>
                {
                    {"File: SpeakingVM", "Method: DownloadAudioAsync"}
                };
                Crashes.TrackError(dvex);
                Crashes.TrackError(dvex, attributes);
            }
        }
        #endregion

        #region ActivityTypeLogic

        /// <summary>
        /// Sets aType from the first content item: with no mediaCapture it is "Type 1", otherwise
        /// "Type 2". SpeakingPrompt depends on this value, so it must run first.
        /// </summary>
        public void activityType()
        {
            if (QuestionData.QScontentItemName[0].mediaCapture == null)
                aType = "Type 1";
            else
                aType = "Type 2";
        }

        #endregion
    }
}
