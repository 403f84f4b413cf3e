/*
 * Drives a reading test screen. GetQuestions fetches test metadata and an XML question file,
 * ReadingActivity renders the passage, and WriteQuestion shows one question at a time, picked by
 * questionStart. Each question is set up as a typed short answer, a multiple-choice question or a
 * sentence insertion; taps and text entry fill tempStr, which ConfirmButton_OnClicked compares
 * against the correct answers in tempAnswerB. CheckAnswers stores a score in qsObject, colors the
 * result and advances questionStart. Once questionStart reaches numberOfQuestions, the next press
 * makes NextQuestion send the scores and then the raw answers in two uploads, and the second
 * upload's URL uses an id returned by the first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using CyvaZa.entity;
using static CyvaZa.entity.QuestionArchiveEntity;
using CyvaZa.net;
using CyvaZa.util;
using CyvaZa.Views;
using Xamarin.Forms;


namespace CyvaZa.ViewModels
{
    /// <summary>
    /// View model bound to the reading test page: its public properties raise change notifications
    /// for the page, while plain public fields carry per-question working state between the setup,
    /// tap and check methods.
    /// </summary>
    class ReadingVM : BaseQuestionVM
    {
        /// <summary>
        /// One entry per checked question, holding its content item name and the user's answers;
        /// sent as the second upload in UploadQuestion and cleared when NextActQuestion starts a
        /// new test.
        /// </summary>
        private readonly List<ReadingListeningGradeInfo> _answers = new List<ReadingListeningGradeInfo>();

        /// <summary>
        /// Number of answer frames currently selected on a multiple-choice question;
        /// multipleChoiceSetup resets it to 0 and UpdateAnswerColors keeps it in step with tempStr.
        /// </summary>
        public int ClickedChoice;
        /// <summary>
        /// Set to true by NextQuestion once UploadQuestion returns, which includes the case where
        /// the upload ended in its own error handler.
        /// </summary>
        public bool complete;
        public bool contains;
        /// <summary>
        /// Parsed question file; every lookup goes through QScontentItemName[0], reading the
        /// passage from its first stimulus and the questions from QSMember at index questionStart.
        /// </summary>
        public RWLS_QA data;
        /// <summary>
        /// Set by the setup method of the current question; ConfirmButton_OnClicked and
        /// CheckAnswers read it to choose between checking typed text and comparing sets of
        /// selected choices.
        /// </summary>
        public bool isMultipleChoice = false;

        //Data
        //API from web portal
        private CyvaZa.entity.RWLS_Entity TempReadingResponse = new CyvaZa.entity.RWLS_Entity();

        /// <summary>
        /// One instance serves the metadata download, the XML parse and both uploads.
        /// </summary>
        public HttpClientManager httpClientManager = new HttpClientManager();

        //Images
        private ImageSource tempImageSrc;

        public string tempImageUrl;
        /// <summary>
        /// Points available for the current multiple-choice question, taken from aScore or iScore
        /// when a correct choice is found; reset to 0 after the score is stored, so a question with
        /// no marked correct choice is worth 0.
        /// </summary>
        private int tempPossible;
        /// <summary>
        /// Increased by one for each checked question, whether the answer was right or wrong.
        /// </summary>
        public int tempScore;
        /// <summary>
        /// Set when the last question has been checked; NextQuestion then uploads instead of
        /// writing another question, and NextActQuestion clears it after the next test has loaded.
        /// </summary>
        public bool tempSubmit = false;
        private bool beginquestionbuttonvis;

        private bool multiplechoiceframevis;
        /// <summary>
        /// The passage stack and the progress display start visible; both answer frames start
        /// hidden until WriteQuestion picks a question type.
        /// </summary>
        private bool readingstackvis = true;
        private bool shortanswerframevis;
        private bool questionprogressvis = true;
        private Color vprompttc = Color.Black;
        private Color wresponsetc = Color.FromHex("#979797");
        private FormattedString readingtext = new FormattedString();

        //ReadingProperties

        public bool QuestionProgressVis
        {
            set
            {
                // Returns early on an unchanged value, so a notification goes out only on a real
                // change; the other properties in this class follow the same pattern.
                if (questionprogressvis == value)
                    return;
                questionprogressvis = value;
                NotifyPropertyChanged("QuestionProgressVis");
            }
            get { return questionprogressvis; }
        }

        public bool ShortAnswerFrameVis
        {
            set
            {
                if (shortanswerframevis == value)
                    return;
                shortanswerframevis = value;
                NotifyPropertyChanged("ShortAnswerFrameVis");
            }
            get { return shortanswerframevis; }
        }


        public bool MultipleChoiceFrameVis
        {
            set
            {
                if (multiplechoiceframevis == value)
                    return;
                multiplechoiceframevis = value;
                NotifyPropertyChanged("MultipleChoiceFrameVis");
            }
            get { return multiplechoiceframevis; }
        }


        //Test visibility
        public bool ReadingStackVis
        {
            set
            {
                if (readingstackvis == value)
                    return;
                readingstackvis = value;
                NotifyPropertyChanged("ReadingStackVis");
            }
            get { return readingstackvis; }
        }

        public bool BeginQuestionsButtonVis
        {
            set
            {
                if (beginquestionbuttonvis == value)
                    return;
                beginquestionbuttonvis = value;
                NotifyPropertyChanged("BeginQuestionsButtonVis");
            }
            get { return beginquestionbuttonvis; }
        }

        public FormattedString ReadingText
        {
            set
            {
                // The == here compares FormattedString references, so the fresh instance that
                // ReadingActivity assigns always notifies, while edits to the spans of the current
                // instance never pass through this setter.
                if (readingtext == value)
                    return;
                readingtext = value;
                NotifyPropertyChanged("ReadingText");
            }
            get { return readingtext; }
        }

        public Color WResponseTC
        {
            set
            {
                if (wresponsetc == value)
                    return;
                wresponsetc = value;
                NotifyPropertyChanged("WResponseTC");
            }
            get { return wresponsetc; }
        }

        public Color VPromptTC
        {
            set
            {
                if (vprompttc == value)
                    return;
                vprompttc = value;
                NotifyPropertyChanged("VPromptTC");
            }
            get { return vprompttc; }
        }

        /// <summary>
        /// Test name passed to GetQuestions; it is lowercased into the download and upload URLs and
        /// reused by the retry and reload paths.
        /// </summary>
        private string actOrigin = "";

        //Unicode symbols
        public string checkMark = "✔";
        public string crossedCircle = "⦻";
        /// <summary>
        /// Number of choices that must be selected before the answer can be checked; set from
        /// choiceCount, with 1 used whenever choiceCount is 1 or less.
        /// </summary>
        public int nMultiChoiceAnswers = 1;
        public string openCircle = "◯";
        /// <summary>
        /// Scores in question order; UploadQuestion reads entries 0 through numberOfQuestions - 1
        /// by index, so it needs one entry per question by upload time.
        /// </summary>
        public List<QuestionScoreObject> qsObject = new List<QuestionScoreObject>();
        public string solidCircle = "⬤";

        //Question
        public string tempAnswer = "";
        /// <summary>
        /// Correct answers for the current question: the ';'-separated accepted answers of a typed
        /// question, or the trimmed text of each correct choice for the other two types.
        /// </summary>
        public List<string> tempAnswerB = new List<string>();

        /// <summary>
        /// The user's answers for the current question: the texts of the selected choices, or the
        /// typed text, which is added at check time.
        /// </summary>
        public List<string> tempStr = new List<string>();

        /// <summary>
        /// Converts XML question nodes into FormattedString text; each XTB call gets the builder
        /// built so far, and its return value is kept as the new builder.
        /// </summary>
        public XmlTextBuilder TextBuilder = new XmlTextBuilder();

        private string fileProgress;
        private bool progressBarVis;

        /// <summary>
        /// Result of the latest check; ConfirmButton_OnClicked sets it before CheckAnswers and
        /// HighlightAnswerChoices read it.
        /// </summary>
        private bool correctAnswerBool = false;

        /// <summary>
        ///     Downloads reading test and initializes test view.
        /// </summary>
        /// <returns>The test.</returns>
        public async Task GetQuestions(string test)
        {
            try
            {
                // The XML is saved as reading.xml under local application data, so each download
                // overwrites the previous test file.
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

                // Download and parse run on a worker thread; numberOfQuestions and the view setup
                // are only assigned after this block finishes.
                await Task.Run(async () =>
                {
                    // The using statement disposes wc when this block ends.
                    using (wc)
                    {
                        var fileDestination = Path.Combine(folderPath, "reading.xml");

                        // First step: fetch the test metadata, with the lowercased test name and
                        // the section "reading" formatted into the URL template.
                        TempReadingResponse = await httpClientManager.DownloadFile(string.Format(UrlConstant.STUDY_NEXT_URL, test.ToLower(), "reading"));
                        // The file URL is opened and closed once only to read its Content-Length
                        // response header, which is parsed into totalBytes before the real
                        // download starts.
                        wc.OpenRead(new Uri(TempReadingResponse.filepath)).Close();
                        totalBytes = float.Parse(wc.ResponseHeaders["Content-Length"]);

                        // Attached before the download starts, so its progress and completion
                        // events reach ProgressChanged and Completed.
                        wc.DownloadProgressChanged += ProgressChanged;

                        wc.DownloadFileCompleted += Completed;
                        await wc.DownloadFileTaskAsync(new Uri(TempReadingResponse.filepath), fileDestination);
                        // The saved file is read back whole and passed as text to ReadXMLFromFile
                        // to build data.
                        var xmlData = File.ReadAllText(fileDestination);
                        data = await httpClientManager.ReadXMLFromFile(xmlData);
                    }
                });
                // The question count comes from the metadata rather than the parsed file;
                // WriteQuestion, ConfirmButton_OnClicked and UploadQuestion all rely on it.
                numberOfQuestions = TempReadingResponse.number_of_questions;
                actOrigin = test;
                // Rendering waits until data is filled in, because ReadingActivity reads the
                // passage from it.
                await ReadingActivity();
            }
            catch (Exception e)
            {
                // A failure in either download or in the parse shows the redownload message
                // instead of building the question view.
                RedownloadVis = true;
                RedownloadTxt = "There was an error downloading the file.  Please try again later.";
                // Each error is reported twice: once on its own and once tagged with the file and
                // method name, as in every catch block here.
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: GetQuestions"},
                    });
            }
        }

        /// <summary>
        ///     Keeps track of how many times the task is run. The task is cancelled if the Length of time takes too long to
        ///     download
        /// </summary>
        /// <returns>The Task awaits the Download to complete.</returns>
        public async Task TimedDownload(string testtype)
        {
            actOrigin = testtype;
            var minutes = 10; //The number of minutes it will take to cancel the download.
            var ms = 1000 * minutes *
                     60; //This is multiplied by the Length of miliseconds in a minute to set as the finale Length of ms.
            // The download races a 600,000 ms delay (1000 × 10 × 60). If GetQuestions finishes
            // first, only a log line is written; if the delay wins, CancelAsync is called on wc
            // and GetQuestions is not awaited any further.
            var dataTask = GetQuestions(actOrigin);
            if (await Task.WhenAny(dataTask, Task.Delay(ms)) ==
                dataTask)
                Console.WriteLine("the Download was completed successfully.");
            else
                wc.CancelAsync();
        }

        /// <summary>
        ///     Handles the end of the file download and retries it once when it was cancelled or failed.
        /// </summary>
        /// <param name="sender">object sender</param>
        /// <param name="args">AsyncCompletedEventArgs args</param>
        private async void Completed(object sender, AsyncCompletedEventArgs args)
        {
            // Cancelled and failed downloads both set OverVis again and may retry through
            // TimedDownload; a successful completion only logs.
            if (args.Cancelled)
            {
                OverVis = true;
                //When the Download is cancelled retry it once
                if (numberoftimes < 1)
                {
                    // On the first failure numberoftimes goes from 0 to 1 and the retry flag is
                    // raised; on a later failure numberoftimes is already 1, so this block does
                    // not raise the flag again.
                    SecondDownload = true;
                    numberoftimes++;
                }

                Console.WriteLine("the Download was cancelled" + args);
                if (SecondDownload)
                {
                    // The flag is cleared only after the retried download returns, so it stays
                    // true while the retry is running.
                    await TimedDownload(actOrigin);
                    SecondDownload = false;
                }
                else
                {
                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }
            }
            else if (args.Error != null)
            {
                OverVis = true;
                //When the Download failed retry it once
                if (numberoftimes < 1)
                {
                    // Same single-retry rule as the cancelled branch: only a failure that finds
                    // numberoftimes at 0 raises the retry flag.
                    SecondDownload = true;
                    numberoftimes++;
                }

                Console.WriteLine("the Download threw an error: " + args);
                if (SecondDownload)
                {
                    await TimedDownload(actOrigin);
                    SecondDownload = false;
                }
                else
                {
                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }

                Console.WriteLine("there was a download error " + args);
            }
            else
            {
                Console.WriteLine("the Download was completed " + args);
            }
        }

        public async Task ReadingActivity()
        {
            // The current user is loaded before the passage is built.
            user = await ((App) Application.Current).GetUser();
            //Reading text for the test
            try
            {
                var tempActivity = new FormattedString();
                // The image area is emptied first; paragraphs that carry a media object fill it
                // again through DisplayQuestionImage.
                ImageStack.Children.Clear();
                // Only the first passage of the first stimulus is read. Each paragraph is either
                // an image slot or text appended to tempActivity.
                var tempNum = data.QScontentItemName[0].stimulus[0].passage[0].para.Length;
                for (var i = 0; i < tempNum; i++)
                {
                    if (data.QScontentItemName[0].stimulus[0].passage[0].para[i].mediaObject != null)
                    {
                        // Every media paragraph calls DisplayQuestionImage, which clears
                        // ImageStack and shows resources[0], so several media paragraphs still
                        // leave a single image.
                        await DisplayQuestionImage();
                    }
                    else
                    {
                        tempActivity =
                            TextBuilder.XTB_TextOrElement(data.QScontentItemName[0].stimulus[0].passage[0].para[i],
                                tempActivity);
                    }
                }

                // The new FormattedString notifies the page, and WriteQuestion then shows the
                // question at questionStart.
                ReadingText = tempActivity;
                WriteQuestion();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: ReadingActivity"},
                    });
            }
        }

        /// <summary>
        ///     Displays the image of the reading passage, which opens in a full page when tapped
        /// </summary>
        public async Task DisplayQuestionImage()
        {
            ImageStack.Children.Clear();
            try
            {
                Console.WriteLine("HasImage");
                // With no resources, no image is added, but OverVis and UnderVis below are still
                // switched.
                if (TempReadingResponse.resources != null)
                {
                    // Only the first resource is shown; an empty list throws here, and the catch
                    // below handles it.
                    var imageObject = TempReadingResponse.resources[0];
                    tempImageUrl = imageObject.url;

                    // The ImageSource is created on a worker task from the resource URL.
                    tempImageSrc = await Task<ImageSource>.Factory.StartNew(() => { return ImageSource.FromUri(new Uri(tempImageUrl)); });


                    var activityInd = new ActivityIndicator {Color = Color.Black};

                    var tempImage = new Image();

                    // The indicator binds IsRunning to the image's IsLoading, so it runs while the
                    // image loads.
                    activityInd.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
                    activityInd.BindingContext = tempImage;

                    ImageStack.Children.Add(activityInd);
                    ImageStack.Children.Add(tempImage);
                    tempImage.Source = tempImageSrc;
                    // Tapping the image opens ImagePage modally with the same URL and the resource
                    // identifier.
                    var tapped = new TapGestureRecognizer();
                    tapped.Tapped += async (_, __) =>
                    {
                        await App.NavigationPage.Navigation.PushModalAsync(
                            new ImagePage(imageObject.url, imageObject.identifier));
                    };
                    tempImage.GestureRecognizers.Add(tapped);
                }

                OverVis = false;
                UnderVis = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: DisplayQuestionImage"},
                    });
            }
        }


        /// <summary>
        /// async void, so callers cannot await it; errors are handled by its own catch.
        /// </summary>
        public async void BeginQuestions()
        {
            try
            {
                // Runs the media paragraphs again so the passage image is rebuilt when the
                // questions begin.
                var tempNum = data.QScontentItemName[0].stimulus[0].passage[0].para.Length;
                for (var i = 0; i < tempNum; i++)
                {
                    if (data.QScontentItemName[0].stimulus[0].passage[0].para[i].mediaObject != null)
                    {
                        await DisplayQuestionImage();
                    }
                }

                // These button states are set before WriteQuestion, whose closing assignments hide
                // the check button again until an answer is given.
                BeginQuestionsButtonVis = false;
                SubmitButtonVis = false;
                CheckButtonVis = true;

                CheckButtonEn = false;

                NextQuestionButtonVis = false;

                WriteQuestion();

                QuestionProgressVis = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: BeginQuestions"},
                    });
            }
        }

        public void WriteQuestion()
        {
            //Question and answerchoices
            try
            {
                // Displayed numbers are one-based: questionStart 2 with 10 questions gives "3/10"
                // and "Question 3:".
                QuestionProgressTxt = (questionStart + 1) + "/" + numberOfQuestions;
                QuestionHeaderTxt = "Question " + (questionStart + 1) + ":";
                // A member without a questionStem gets no question text and no answer area, though
                // the visibility changes after this block still apply.
                if (data.QScontentItemName[0].QSMember[questionStart].questionStem != null)
                {
                    // The question text is written before the answer setup. The type is then
                    // chosen by which of writeIn, acsSet or insertSen is non-null, tested in that
                    // order, and the other frame is hidden before setup.
                    DisplayQuestion();

                    //Write-In
                    if (data.QScontentItemName[0].QSMember[questionStart].writeIn != null)
                    {
                        MultipleChoiceFrameVis = false;
                        fillIntheBlankSetup();
                        ShortAnswerFrameVis = true;
                    }
                    //Multiple-choice
                    else if (data.QScontentItemName[0].QSMember[questionStart].acsSet != null)
                    {
                        ShortAnswerFrameVis = false;
                        multipleChoiceSetup("multI");
                        MultipleChoiceFrameVis = true;
                    }
                    //Fill-In
                    else if (data.QScontentItemName[0].QSMember[questionStart].insertSen != null)
                    {
                        ShortAnswerFrameVis = false;
                        multipleChoiceSetup("fillIn");
                        MultipleChoiceFrameVis = true;
                    }
                }

                // These run after the setup methods, so the CheckButtonVis = true the setups
                // assign is turned off again here.
                OverVis = false;
                UnderVis = true;

                CheckButtonVis = false; //Check button will appear when user enters answer to question
                NextQuestionButtonVis = false; //Next question button appears when check button is clicked
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: WriteQuestion"},
                    });
            }
        }

        /// <summary>
        ///     Sets up fill in the blank question
        /// </summary>
        public void fillIntheBlankSetup()
        {
            // Clears the earlier explanation and its background color so a typed question starts
            // with a neutral message area.
            ChoiceMessageTxt = "";
            ChoiceMessageBGColor = Color.Transparent;
            SubmitButtonEn = false;
            SubmitButtonVis = false;
            CheckButtonVis = true;
            NextQuestionButtonVis = false;

            // Accepted answers arrive as one string split on ';': "color;colour" gives ["color",
            // "colour"]. The parts are not trimmed, so "a; b" yields "a" and " b".
            tempAnswer = data.QScontentItemName[0].QSMember[questionStart].writeIn[0].answers;
            tempAnswerB = tempAnswer.Split(';').ToList();
            // Emptied so that only this question's typed answer is added at check time.
            tempStr.Clear();

            EntryQuestionTxt = "";
            EntryQuestionVis = true;

            // Makes ConfirmButton_OnClicked compare the typed text instead of selected choices.
            isMultipleChoice = false;
            Console.WriteLine(data.QScontentItemName[0].QSMember[questionStart].writeIn[0].answers);
            Console.WriteLine("first entry:" + tempAnswerB[0]);
        }


        /// <summary>
        ///     Sets up multiple choice questions for single answer and multiple answer
        /// </summary>
        /// <param name="testType">Determines if it is regular multiple choice or fill-in</param>
        public void multipleChoiceSetup(string testType)
        {
            // Removes the previous question's choices; the header label added below is the only
            // child that is not a Grid, and the later Grid checks skip it.
            AnswerButtonList.Children.Clear();

            // Selection state and the correct-answer list are reset here, before UpdateAnswerUI
            // fills tempAnswerB again.
            ClickedChoice = 0;
            try
            {
                tempStr.Clear();
                tempAnswerB.Clear();

                SubmitButtonEn = false;
                SubmitButtonVis = false;
                NextButtonEn = false;
                NextQuestionButtonVis = false;
                CheckButtonVis = true;


                isMultipleChoice = true; //Switches to multiple choice

                // Stays 0 for any testType other than the two handled below, which leaves only the
                // header label; nMultiChoiceAnswers then keeps its previous value.
                var tempChoiceNum = 0;

                //Multiple choice questions that have multiple possible answers or regular multiple choice
                if (testType == "multI")
                {
                    //defines number of answer choices.
                    tempChoiceNum = data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aChoice.Length;
                    // A choiceCount above 1 means that many selections are required, so 2 makes
                    // the header read "Select 2 of the following answers:"; 0 or 1 becomes 1.
                    if (data.QScontentItemName[0].QSMember[questionStart].acsSet[0].choiceCount > 1)
                        nMultiChoiceAnswers = data.QScontentItemName[0].QSMember[questionStart].acsSet[0].choiceCount;
                    else
                        nMultiChoiceAnswers = 1;
                }

                //Fill in
                else if (testType == "fillIn")
                {
                    // For sentence insertion, each paraText node of the first insertion point
                    // becomes one choice.
                    tempChoiceNum = data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iPoints[0]
                        .paraText
                        .Length;

                    if (data.QScontentItemName[0].QSMember[questionStart].insertSen[0].choiceCount > 1)
                        nMultiChoiceAnswers = data.QScontentItemName[0].QSMember[questionStart].insertSen[0].choiceCount;
                    else
                        nMultiChoiceAnswers = 1;
                }
                AnswerButtonList.Children.Add(new Label
                    {
                        Text = "Select " + nMultiChoiceAnswers + " of the following answers:",
                        FontAttributes = FontAttributes.Bold
                    }
                );

                //Sets up the UI for answer choices
                UpdateAnswerUI(testType, tempChoiceNum);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: multipleChoiceSetup"},
                    });
            }
        }

        /// <summary>
        ///     Sets up the display of answer choices depending on test type
        /// </summary>
        /// <param name="testType">Determines if it is regular multiple choice or fill-in</param>
        /// <param name="tempChoiceNum">Number of answer choices</param>
        public void UpdateAnswerUI(string testType, int tempChoiceNum)
        {
            //displays answer choices for each multiple choice question
            for (var i = 0; i < tempChoiceNum; i++)
            {
                var answerFrame = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    CornerRadius = 8,
                    BorderColor = Color.FromHex("#097ABE"),
                    HasShadow = false,
                    Padding = 0,
                    HeightRequest = 45
                };
                // Each choice is built in its own FormattedString and flattened to trimmed text;
                // that text is what is shown, stored and compared, so two choices with the same
                // text cannot be told apart when grading.
                var answerString = string.Empty;
                var TempBuilder = new FormattedString();
                //Setup by test type
                if (testType == "multI")
                {
                    //Populates the question label
                    answerString = TextBuilder
                        .XTB_TextOrElement(
                            data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aChoice[i], TempBuilder)
                        .ToString().Trim();

                    //Populates the tempAnswer string for checkAnswer function
                    if (data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aChoice[i].cChoice != null)
                    {
                        // A choice counts as correct when its cChoice node is present; every
                        // correct choice is added, so tempAnswerB ends with one entry per correct
                        // choice.
                        tempAnswer = answerString;
                        tempAnswerB.Add(tempAnswer.Trim());
                        tempPossible = data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aScore;
                    }
                }
                else if (testType == "fillIn")
                {
                    //iPoint answer
                    answerString = TextBuilder
                        .XTB_Sentence(
                            data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iPoints[0].paraText[i],
                            TempBuilder).ToString()
                        .Trim();

                    //temp call for answer because iPoint is different for each section
                    if (data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iPoints[0].paraText[i]
                        is System.Xml.XmlElement e && e.Attributes.Count > 1)
                    {
                        // A paraText node counts as correct when it is an XmlElement with more
                        // than one attribute; its trimmed text joins tempAnswerB.
                        tempAnswer = answerString;
                        tempAnswerB.Add(tempAnswer.Trim());
                        tempPossible = data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iScore;
                    }
                }

                //Answer frame label
                var answerLabel = new Label
                {
                    Text = answerString,
                    FontSize = 16,
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.FromHex("#097ABE"),
                    Margin = Device.Idiom == TargetIdiom.Tablet ? new Thickness(32, 0) : new Thickness(16, 0)
                };
                answerFrame.Content = answerLabel;

                // The frame is wrapped in a Grid that receives the tap; UpdateAnswerColors,
                // CheckAnswers and HighlightAnswerChoices all expect the frame as the Grid's first
                // child.
                var answerTap = new Grid
                {
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer
                        {
                            // The closure captures this choice's own frame and label, so each tap
                            // acts on the choice that was tapped.
                            Command = new Command(() => { UpdateAnswerColors(answerFrame, answerLabel); })
                        }
                    },
                    MinimumHeightRequest = 60
                };

                answerTap.Children.Add(answerFrame);
                AnswerButtonList.Children.Add(answerTap);
            }
        }

        /// <summary>
        ///     Displays question of the test
        /// </summary>
        public void DisplayQuestion()
        {
            //Sequence for text and/or image for question
            try
            {
                // For insertion questions, each sentence to insert is preceded by a newline span,
                // and the question stem paragraphs follow in the same builder.
                var TempBuilder = new FormattedString();

                //Writes the sentence to insert for fill-in questions
                if (data.QScontentItemName[0].QSMember[questionStart].insertSen != null)
                    for (int i = 0, tempNum = data.QScontentItemName[0].QSMember[questionStart].insertSen[0].sSen.Length;
                        i < tempNum;
                        i++)
                    {
                        TempBuilder.Spans.Add(new Span {Text = "\n"});
                        TempBuilder = TextBuilder.XTB_TextOrElement(
                            data.QScontentItemName[0].QSMember[questionStart].insertSen[0].sSen[i], TempBuilder);
                    }

                //Writes regular questions
                for (int i = 0, tempNum = data.QScontentItemName[0].QSMember[questionStart].questionStem[0].para.Length;
                    i < tempNum;
                    i++)
                    TempBuilder = TextBuilder.XTB_TextOrElement(
                        data.QScontentItemName[0].QSMember[questionStart].questionStem[0].para[i], TempBuilder);


                QuestionTxt = TempBuilder;
                // Submit and next stay disabled until an answer has been chosen.
                SubmitButtonEn = false;
                NextButtonEn = false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: DisplayQuestion"},
                    });
            }
        }

        /// <summary>
        ///     Changes frame highlight color for multiple choice questions
        /// </summary>
        /// <param name="answerFrame">Frame view that is highlighted</param>
        /// <param name="answerLabel">Label that change color</param>
        public void UpdateAnswerColors(View answerFrame, Label answerLabel)
        {
            //Select multiple choice answers
            if (ClickedChoice < nMultiChoiceAnswers &&
                answerFrame.BackgroundColor != Color.FromHex("#097ABE"))
            {
                // Selection is stored only as the frame's background color: a frame is selected
                // exactly when its BackgroundColor is #097ABE. This branch runs when fewer than
                // nMultiChoiceAnswers frames are selected and this frame is not one of them.
                answerFrame.BackgroundColor = Color.FromHex("097ABE");
                answerLabel.TextColor = Color.White;
                CheckButtonEn = true;
                CheckButtonVis = true;
                ClickedChoice += 1;
                tempStr.Add(answerLabel.Text);
            }
            //Deselect multiple answers
            else if (ClickedChoice > 0 && answerFrame.BackgroundColor == Color.FromHex("#097ABE"))
            {
                // Tapping a selected frame clears it and removes its text; the count drops by one.
                answerFrame.BackgroundColor = Color.Transparent;
                answerLabel.TextColor = Color.FromHex("#097ABE");
                CheckButtonEn = false;
                CheckButtonVis = false;
                tempStr.Remove(answerLabel.Text);
                ClickedChoice -= 1;
            }
            //Reselects answer if previously selected
            else if (ClickedChoice != 0 && answerFrame.BackgroundColor != Color.FromHex("#097ABE"))
            {
                // Reached when the limit is already met and an unselected frame is tapped: every
                // selected Grid's frame is cleared and the tapped one becomes the only selection.
                foreach (var childView in AnswerButtonList.Children)
                    if (childView.GetType() == typeof(Grid) && ((Grid)childView).Children[0].BackgroundColor ==
                        Color.FromHex("#097ABE"))
                    {
                        ((Frame)((Grid)childView).Children[0]).BackgroundColor = Color.Transparent;
                        ((Label)((Frame)((Grid)childView).Children[0]).Content).TextColor = Color.FromHex("#097ABE");
                    }

                // The count drops back to 1: with 1 required and ClickedChoice 1 it stays 1 - 0 =
                // 1, and with 2 required and ClickedChoice 2 it becomes 2 - 1 = 1.
                ClickedChoice -= nMultiChoiceAnswers - 1;
                answerFrame.BackgroundColor = Color.FromHex("#097ABE");
                answerLabel.TextColor = Color.White;
                tempStr.Clear();
                tempStr.Add(answerLabel.Text);
            }

            // Checking is allowed only when exactly nMultiChoiceAnswers are selected. With 2
            // required, the first tap leaves ClickedChoice at 1, so these buttons are switched off
            // again even though the first branch enabled them.
            if (ClickedChoice == nMultiChoiceAnswers)
            {
                CheckButtonEn = true;
                NextButtonEn = true;
                CheckButtonVis = true;
                SubmitButtonEn = true;
            }
            else
            {
                CheckButtonEn = false;
                NextButtonEn = false;
                CheckButtonVis = false;
                SubmitButtonEn = false;
            }
        }

        /// <summary>
        ///     Confirms answer for short answer and multiple-choice questions
        /// </summary>
        public void ConfirmButton_OnClicked()
        {
            //Check for short answer or multiple choice
            try
            {
                // Reset before each check so the previous question's result never carries over.
                correctAnswerBool = false;

                if (!isMultipleChoice)
                {
                    // The typed text is stored as the user's answer and compared with each
                    // accepted answer, ignoring case but not surrounding spaces: "Colour" matches
                    // "colour", but " colour" typed with a space does not match "colour".
                    tempStr.Add(EntryQuestionTxt);
                    Console.WriteLine("user answer:" + EntryQuestionTxt);
                    correctAnswerBool =
                        tempAnswerB.Any(s => s.Equals(EntryQuestionTxt, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    // Correct only when the selected texts and the correct texts form the same
                    // set: {A, C} against {C, A} leaves both differences empty, while any extra or
                    // missing choice makes one of them non-empty.
                    var extraChoices = tempStr.Except(tempAnswerB).ToList();
                    var missedChoices = tempAnswerB.Except(tempStr).ToList();
                    if (!extraChoices.Any() && !missedChoices.Any()) correctAnswerBool = true;
                }

                // A copy of tempStr is stored, since tempStr is cleared and reused by the next
                // question's setup.
                _answers.Add(new ReadingListeningGradeInfo
                {
                    uuid = data.QScontentItemName[0].QSMember[questionStart].contentItemName,
                    answers = new List<string>(tempStr)
                });

                // CheckAnswers stores the score and increments questionStart, so the comparison
                // below sees the next question's index.
                CheckAnswers();

                // With 5 questions, checking the fifth moves questionStart from 4 to 5, which
                // equals numberOfQuestions, so the button switches to Submit and tempSubmit is
                // set.
                if (questionStart < numberOfQuestions)
                {
                    NextQuestionButtonTxt = "Next Question";
                }
                else if (questionStart == numberOfQuestions)
                {
                    tempSubmit = true;
                    NextQuestionButtonTxt = "Submit";
                }

                NextButtonEn = true;
                NextQuestionButtonVis = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: ConfirmButton_OnClicked"},
                    });
            }
        }

        /// <summary>
        ///     Compares the user's answer choice to the correct one
        /// </summary>
        public void CheckAnswers()
        {
            //Highlights multiple choice questions with green/red. Green for correct, red for wrong
            if (isMultipleChoice)
            {
                // Only Grid children are answer choices; each one's first child is cast to
                // ContentView to reach its label.
                foreach (var childView in AnswerButtonList.Children)
                    if (childView.GetType() == typeof(Grid))
                    {
                        var tempAnswerText = (Label) ((ContentView) ((Grid) childView).Children[0]).Content;
                        HighlightAnswerChoices(childView, tempAnswerText);
                    }

                // A multiple-choice question scores all or nothing: score takes aScore or iScore
                // when correct and 0 when wrong; possible always takes it.
                qsObject.Add(new QuestionScoreObject()
                {
                    score = correctAnswerBool ? tempPossible : 0,
                    possible = tempPossible,
                    uuid = data.QScontentItemName[0].QSMember[questionStart].contentItemName
                });
                // Cleared so the next multiple-choice question gets points only if UpdateAnswerUI
                // finds a correct choice for it.
                tempPossible = 0;
            }
            else
            {
                //Shows the answer explanation
                var TempBuilder = new FormattedString();
                // Typed answers show the first paragraph of the first explanation item, whether
                // the answer was right or wrong.
                ChoiceMessageTxt = TextBuilder.XTB_TextOrElement(
                        data.QScontentItemName[0].QSMember[questionStart].aeSet[0].aeItem[0].para[0], TempBuilder)
                    .ToString()
                    .Trim();
                var temp = 0;
                //Highlights the display box with green/red. Green for correct, red for wrong
                if (correctAnswerBool)
                {
                    ChoiceMessageBGColor = Color.LightGreen;
                    temp = 1;
                }
                else
                {
                    ChoiceMessageBGColor = Color.Pink;
                    temp = 0;
                }

                // A typed answer is worth one point: 1/1 when correct, 0/1 otherwise.
                qsObject.Add(new QuestionScoreObject()
                {
                    score = temp,
                    possible = 1,
                    uuid = data.QScontentItemName[0].QSMember[questionStart].contentItemName
                });
            }

            // Runs for both types after the score entry. questionStart has to advance only after
            // the entries above have read its current value, and then every child, the header
            // included, is disabled so the answer cannot change after checking.
            tempScore++;
            CheckButtonVis = false;
            CheckButtonEn = false;
            SubmitButtonVis = false;
            EntryQuestionVis = false;
            questionStart++;

            //Disables answer containers for user answers
            foreach (var childView in AnswerButtonList.Children)
                childView.IsEnabled = false;
        }


        //Highlights the multiple choice answers. Green for correct, red for wrong
        public void HighlightAnswerChoices(View answerView, Label answerText)
        {
            // Walks the indexes of the user's selections. At each index, a selected choice turns
            // green when the whole answer is correct and red otherwise, then a matching correct
            // choice turns green, so a correct choice ends green even after being marked red.
            for (var i = 0; i < tempStr.Count; i++)
            {
                if (answerText.Text == tempStr[i])
                {
                    ((Grid) answerView).Children[0].BackgroundColor = correctAnswerBool ? Color.Green : Color.Red;

                    answerText.TextColor = Color.White;
                }

                if (answerText.Text == tempAnswerB[i])
                {
                    ((Grid) answerView).Children[0].BackgroundColor = Color.Green;
                    answerText.TextColor = Color.White;
                }
            }
        }

        /// <summary>
        ///     Displays the next question
        /// </summary>
        public async void NextQuestion()
        {
            try
            {
                // tempSubmit is set only after the last question is checked, so the same button
                // either uploads or shows the next question.
                if (tempSubmit)
                {
                    Console.WriteLine("submitclicked");
                    await UploadQuestion();
                    // Set once UploadQuestion returns, which also happens after its catch has
                    // shown the upload error.
                    complete = true;
                }
                else
                {
                    WriteQuestion();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: NextQuestion"},
                    });
            }
        }

        public async Task UploadQuestion()
        {
            try
            {
                var TempBuilder = new FormattedString();
                TempBuilder.Spans.Add(new Span {Text = "Uploading your answer please wait..."});
                // The page shows the waiting text while the question stack and the under area are
                // hidden.
                uLabelText = TempBuilder;
                QuestionStackVis = false;
                UnderVis = false;
                UploadVis = true;
                // grade_id is always sent as "0", and qsr_id ties each score to the downloaded
                // question set.
                var id = "0";
                var questionSetResponseId = TempReadingResponse.id;
                var question_set_response = new { scores = new List<object>() };
                // One score object per question, shaped like
                // {"scores":[{"grade_id":"0","item_id":…,"qsr_id":…,"score":1,"possible":1}]}. If
                // qsObject has fewer than numberOfQuestions entries, the indexing throws and the
                // catch shows the upload error.
                for (var i = 0; i < numberOfQuestions; i++)
                    question_set_response.scores.Add(new
                        {grade_id = id, item_id = qsObject[i].uuid, qsr_id = questionSetResponseId, score = qsObject[i].score, possible = qsObject[i].possible});

                var json = JsonConvert.SerializeObject(question_set_response);
                var userData = new StringContent(json, Encoding.UTF8, "application/json");
                Console.WriteLine("-----" + 9);
                var tempUrl = string.Format(UrlConstant.QUESTION_SETS_URL, actOrigin.ToLower());
                // The upload runs on a worker task, and Wait blocks until it finishes before its
                // result is read.
                var response = Task.Run(async () => { return await httpClientManager.uploadResponse(userData, tempUrl); });
                response.Wait();

                // The response lists question_set_scores, and the first id goes into the answers
                // URL, so this upload has to finish before the answers can be sent.
                var ids = JsonConvert.DeserializeObject<Question_Set_Scores>(
                    await (await response).Content.ReadAsStringAsync());

                // The second upload sends every stored answer as {"answers":[…]} under that score
                // id.
                var jsonA = JsonConvert.SerializeObject(new { answers = _answers });
                tempUrl = string.Format(UrlConstant.GRADES_ANSWERS, actOrigin.ToLower(),
                    ids.question_set_scores[0].id);

                var answerData = new StringContent(jsonA, Encoding.UTF8, "application/json");
                Console.WriteLine(await Task.Run(async () =>
                    {
                        return await httpClientManager.uploadResponse(answerData,
                            tempUrl);
                    }
                ));
                Console.WriteLine("upload done");
                var completeText = new FormattedString();
                completeText.Spans.Add(new Span {Text = "Upload Complete!"});
                // The completion text and the next button appear only when both uploads have
                // returned without an exception.
                uLabelText = completeText;
                uNextButtonVis = true;
            }
            catch (Exception e)
            {
                ShowUploadError();
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: UploadQuestion"},
                    });
            }
        }

        public async void NextActQuestion()
        {
            // Resets the per-test state (question index, scores, answers and progress) before
            // downloading the same test name again; tempSubmit is cleared only after the new
            // download and the first question are set up.
            uNextButtonVis = false;
            switchView();
            UploadVis = false;
            OverVis = true;
            questionStart = 0;
            qsObject.Clear();
            _answers.Clear();
            Progress = 0;
            ProgressPercent = "0%";
            await GetQuestions(actOrigin);
            tempSubmit = false;
        }

        public async void nextQuestion()
        {
            try
            {
                // Downloads the same test again without resetting questionStart, qsObject or
                // _answers, unlike NextActQuestion.
                switchView();
                OverVis = true;
                await GetQuestions(actOrigin);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e,
                    new Dictionary<string, string>
                    {
                        {"File: ReadingVM", "Method: nextQuestion"},
                    });
            }
        }

        public void OnAnswerTextEntryChanged()
        {
            //Check for entered text for answer confirmation
            if (!string.IsNullOrWhiteSpace(EntryQuestionTxt))
            {
                // Text made only of whitespace counts as empty and keeps the check and submit
                // buttons off.
                CheckButtonVis = true;
                CheckButtonEn = true;
                SubmitButtonEn = true;
            }
            else
            {
                CheckButtonVis = false;
                CheckButtonEn = false;
                SubmitButtonEn = false;
            }
        }

        public string FileProgress
        {
            set
            {
                // Compared as strings, so setting the same progress text again raises no
                // notification.
                if (fileProgress == value)
                    return;
                fileProgress = value;
                NotifyPropertyChanged("FileProgress");
            }
            get { return fileProgress; }
        }

        public bool ProgressBarVis
        {
            set
            {
                if (progressBarVis == value)
                    return;
                progressBarVis = value;
                NotifyPropertyChanged("ProgressBarVis");
            }
            get { return progressBarVis; }
        }
    }
}
