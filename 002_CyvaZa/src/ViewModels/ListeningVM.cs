/*
 * Runs a listening exercise: it downloads a question set and its audio, shows instructions and one
 * question at a time, grades each answer on the device, and uploads the scores and raw answers
 * once the set is done. GetQuestions fetches the set description, parses its XML into data and
 * saves the first resource as a local .mp4, then passes control to ListeningActivity, which builds
 * the instructions and calls WriteQuestion. WriteQuestion picks a typed-answer or tap-to-choose
 * layout from the shape of the current question. Taps go through UpdateAnswerChoices and typed
 * text through OnAnswerTextEntryChanged. ConfirmButton_OnClicked grades the answer into _answers
 * and, through CheckAnswers, into qsObject, then advances questionStart, the index every display
 * and grading step reads. NextQuestion shows the next question or, once tempSubmit is set after
 * the last one, uploads; NextActQuestion resets this state and fetches a new set.
 */
namespace CyvaZa.ViewModels
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class ListeningVM : BaseQuestionVM
    {
        /// <summary>
        /// Raw answers per question, one entry added by each ConfirmButton_OnClicked call,
        /// serialized as the answers body in UploadQuestion and cleared by NextActQuestion.
        /// </summary>
        private readonly System.Collections.Generic.List<CyvaZa.entity.QuestionArchiveEntity.ReadingListeningGradeInfo> _answers = new System.Collections.Generic.List<CyvaZa.entity.QuestionArchiveEntity.ReadingListeningGradeInfo>();
        /// <summary>
        /// Test type passed to GetQuestions, kept so that NextActQuestion can fetch another set and
        /// UploadQuestion can build its URLs; ToLower is applied at each use.
        /// </summary>
        private string actOrigin = "";
        public string checkMark = "✔";
        public string crossedCircle = "⦻";

        /// <summary>
        /// Backing field for MultipleChoiceFrameVis; the setter raises a change notification only
        /// when the value actually changes.
        /// </summary>
        private bool multiplechoiceframevis;
        public bool MultipleChoiceFrameVis
        {
            get => multiplechoiceframevis;

            set
            {
                if (multiplechoiceframevis == value)
                    return;
                multiplechoiceframevis = value;
                NotifyPropertyChanged("MultipleChoiceFrameVis");
            }
        }

        public CyvaZa.net.HttpClientManager httpClientManager = new CyvaZa.net.HttpClientManager();
        /// <summary>
        /// Number of answer frames currently selected; UpdateAnswerChoices keeps it between 0 and
        /// nMultiChoiceAnswers, and multipleChoiceSetup resets it to 0 for each question.
        /// </summary>
        private int ClickedChoice;
        private bool correctAnswerBool;

        public CyvaZa.entity.RWLS_QA data;
        public bool DoneLoading = false;
        private bool isMultipleChoice;
        /// <summary>
        /// How many choices the current question expects; set from choiceCount when that is above
        /// 1, otherwise 1.
        /// </summary>
        public int nMultiChoiceAnswers = 1;
        public string openCircle = "◯";
        /// <summary>
        /// Per-question score records added by CheckAnswers; UploadQuestion reads the first
        /// numberOfQuestions of them, so one must exist for each question before upload.
        /// </summary>
        public System.Collections.Generic.List<CyvaZa.util.QuestionScoreObject> qsObject = new System.Collections.Generic.List<CyvaZa.util.QuestionScoreObject>();
        public string solidCircle = "⬤";
        public bool IsLoading { get; }
        public Xamarin.Forms.FontAttributes tempFattribute;
        public string tempAnswer = "";
        /// <summary>
        /// Accepted answers for the current question: the ';'-split writeIn list for typed answers,
        /// or the text of each correct choice for tap questions.
        /// </summary>
        public System.Collections.Generic.List<string> tempAnswerB = new System.Collections.Generic.List<string>();
        private Xamarin.Forms.ImageSource tempImageSrc;
        private CyvaZa.entity.RWLS_Entity TempListeningResponse = new CyvaZa.entity.RWLS_Entity();
        private int tempPossible;
        private int tempScore;
        /// <summary>
        /// The user's current answer: the selected choice texts for tap questions, or the single
        /// typed entry added at confirm time for typed questions.
        /// </summary>
        public System.Collections.Generic.List<string> tempStr = new System.Collections.Generic.List<string>();
        /// <summary>
        /// Set by ConfirmButton_OnClicked after the last question is graded; it switches
        /// NextQuestion from showing a question to uploading.
        /// </summary>
        private bool tempSubmit;
        public CyvaZa.util.XmlTextBuilder TextBuilder = new CyvaZa.util.XmlTextBuilder();

        /// <summary>
        /// Builds the instruction area from the paragraphs of the first passage and then shows the
        /// first question. Paragraphs with a mediaExhibit are skipped; a mediaObject becomes a
        /// tappable image; any other paragraph is appended as formatted text.
        /// </summary>
        private async Task ListeningActivity()
        {
            // Blocks on the user task with Result instead of awaiting it.
            user = ((App)Xamarin.Forms.Application.Current).GetUser().Result;
            // Cleared first so that images from a previous set do not stay on screen when
            // NextActQuestion loads a new one.
            InstructionsImageStack.Children.Clear();
            try
            {
                Xamarin.Forms.FormattedString tempActivity = new Xamarin.Forms.FormattedString();
                for (int tempNum = data.QScontentItemName[0].stimulus[0].passage[0].para.Length, i = 0; i < tempNum; i++)
                {
                    if (data.QScontentItemName[0].stimulus[0].passage[0].para[i].mediaExhibit == null)
                    {
                        if (data.QScontentItemName[0].stimulus[0].passage[0].para[i].mediaObject != null)
                        {
                            //Set a reference for the current mediaObject
                            for (int k = 0; k < TempListeningResponse.resources.Count; k++)
                            {
                                // The image URL is not in the XML; it is found by matching the
                                // paragraph's mediaRef against the identifier of each downloaded
                                // resource, so a paragraph with no match adds nothing.
                                if (TempListeningResponse.resources[k].identifier ==
                                    data.QScontentItemName[0].stimulus[0].passage[0].para[i].mediaObject[0].mediaRef)
                                {
                                    string tempImageUrl = TempListeningResponse.resources[k].url;
                                    // FromUri only builds a source object here; the image itself
                                    // loads once it is assigned to the Image below.
                                    tempImageSrc = await Task<Xamarin.Forms.ImageSource>.Factory.StartNew(() =>
                                    {
                                        return Xamarin.Forms.ImageSource.FromUri(new Uri(tempImageUrl));
                                    });

                                    var activityIndicator = new Xamarin.Forms.ActivityIndicator {Color = Xamarin.Forms.Color.Black};
                                    var imageObject = new Xamarin.Forms.Image();
                                    // The binding context is the Image, not this view model, so
                                    // the spinner follows that image's own IsLoading flag and
                                    // stops once the picture has loaded.
                                    activityIndicator.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsLoading");
                                    activityIndicator.BindingContext = imageObject;
                                    InstructionsImageStack.Children.Add(activityIndicator);
                                    InstructionsImageStack.Children.Add(imageObject);
                                    imageObject.Source = tempImageSrc;
                                    //Enable Image For manipulation
                                    imageObject.GestureRecognizers.Add(TapControllerQP());
                                    InstructionsImageStack.IsVisible = true;
                                }
                            }
                        }
                        else
                        {
                            tempActivity = TextBuilder.XTB_TextOrElement(
                                data.QScontentItemName[0].stimulus[0].passage[0].para[i], tempActivity);
                        }
                    }
                }

                // When every paragraph was media or skipped, a default instruction is shown so the
                // label is never empty.
                if (tempActivity.Spans.Count == 0)
                {
                    tempActivity.Spans.Add(new Xamarin.Forms.Span
                    {
                        Text =
                            "This activity requires you to Listen to the audio message and respond accordingly."
                    });
                }

                LblInstructions = tempActivity;
                // Shows question questionStart, which is 0 on a fresh set, so the first question
                // appears together with the instructions.
                await WriteQuestion();
                OverVis = false;
                UnderVis = true;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Stops audio playback when the page goes away; the _isStopped flag makes repeated calls
        /// do nothing after the first stop.
        /// </summary>
        public void OnDisappearing()
        {
            try
            {
                if (!_isStopped)
                {
                    _isStopped = true;
                    audioPlayer.Stop();
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Shows the current question and chooses its answer layout: writeIn gives the typed-answer
        /// frame, acsSet gives tap choices in "multI" mode, and insertSen gives tap choices in
        /// "fillIn" mode. If none of these is present, only the text is updated and neither frame
        /// is switched on.
        /// </summary>
        public async Task WriteQuestion()
        {
            try
            {
                //Update the Question Progress
                QuestionProgressTxt = (questionStart + 1) + "/" + numberOfQuestions;

                // questionStart is zero-based, so for example index 2 of 5 shows "3/5" and
                // "Question 3:".
                QuestionHeaderTxt = "Question " + (questionStart + 1) + ":";

                //Question Body
                if (data.QScontentItemName[0].QSMember[0].questionStem != null)
                {
                    // The text is drawn before the frame is set up because DisplayQuestion also
                    // disables the submit and next buttons, which the setup methods then manage.
                    await DisplayQuestion();
                    // The gate above looks at questionStem on the first member, while these
                    // branches test the member at questionStart.
                    if (data.QScontentItemName[0].QSMember[questionStart].writeIn != null)
                    {
                        //Question Body - Frames
                        MultipleChoiceFrameVis = false;
                        fillIntheBlankSetup();
                        ShortAnsFrameVis = true;
                    }
                    else if (data.QScontentItemName[0].QSMember[questionStart].acsSet != null)
                    {
                        //Question Body - Frames
                        ShortAnsFrameVis = false;
                        multipleChoiceSetup("multI");
                        MultipleChoiceFrameVis = true;
                    }
                    else if (data.QScontentItemName[0].QSMember[questionStart].insertSen != null)
                    {
                        //Question Body - Frames
                        ShortAnsFrameVis = false;
                        multipleChoiceSetup("fillIn");
                        MultipleChoiceFrameVis = true;
                    }
                }

                OverVis = false;
                UnderVis = true;
                // The check button stays hidden until a valid answer exists; UpdateAnswerChoices
                // or OnAnswerTextEntryChanged reveal it.
                CheckButtonVis = false;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Builds the question text into QuestionTxt: for an insert-sentence question each sentence
        /// is put on its own line first, then every questionStem paragraph is appended, after which
        /// any question images are loaded.
        /// </summary>
        public async Task DisplayQuestion()
        {
            try
            {
                Xamarin.Forms.FormattedString tempQTxt = new Xamarin.Forms.FormattedString();

                if (data.QScontentItemName[0].QSMember[questionStart].insertSen != null)
                {
                    for (int tempNum = data.QScontentItemName[0].QSMember[questionStart].insertSen[0].sSen.Length, i = 0;
                        i < tempNum;
                        i++)
                    {
                        // The newline span goes before each sentence, so the first sentence also
                        // starts on a new line.
                        tempQTxt.Spans.Add(new Xamarin.Forms.Span
                        {
                            Text = "\n"
                        });
                        tempQTxt = TextBuilder.XTB_TextOrElement(
                            data.QScontentItemName[0].QSMember[questionStart].insertSen[0].sSen[i], tempQTxt);
                    }
                }

                for (int tempNum = data.QScontentItemName[0].QSMember[questionStart].questionStem[0].para.Length,
                    i = 0;
                    i < tempNum;
                    i++)
                    tempQTxt = TextBuilder.XTB_TextOrElement(
                        data.QScontentItemName[0].QSMember[questionStart].questionStem[0].para[i], tempQTxt);

                QuestionTxt = tempQTxt;
                //Load Image
                await DisplayImage();

                // Buttons start disabled for each new question and are enabled again only through
                // the answer handlers.
                SubmitButtonEn = false;
                NextButtonEn = false;
                NextQuestionButtonVis = false;
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Shows the images that belong to the current question by finding the downloaded question
        /// whose uuid equals the question's contentItemName. It stops at the first match that has
        /// resources; with no match, ImageStack stays cleared and is not made visible.
        /// </summary>
        public async Task DisplayImage()
        {
            try
            {
                ImageStack.Children.Clear();
                if (data.QScontentItemName[0].QSMember[questionStart].stimulus != null)
                {
                    string tempRespTag = data.QScontentItemName[0].QSMember[questionStart].contentItemName;
                    // Loops up to numberOfQuestions, so TempListeningResponse.questions needs at
                    // least that many entries.
                    for (int i = 0; i < numberOfQuestions; i++)
                        if (TempListeningResponse.questions[i].uuid == tempRespTag &&
                            TempListeningResponse.questions[i].resources != null)
                        {
                            for (int j = 0; j < TempListeningResponse.questions[i].resources.Count; j++)
                            {
                                //Possibly More than 1 image per question so built for that eventuality
                                CyvaZa.entity.RWLS_Entity_Resources imageObject =
                                    TempListeningResponse.questions[i].resources[j];
                                // As in ListeningActivity, the source is created off the UI
                                // thread, and the spinner bound to the Image's IsLoading runs
                                // while the picture loads.
                                tempImageSrc = await Task<Xamarin.Forms.ImageSource>.Factory.StartNew(() =>
                                {
                                    return Xamarin.Forms.ImageSource.FromUri(new Uri(imageObject.url));
                                });

                                var activityIndicator = new Xamarin.Forms.ActivityIndicator {Color = Xamarin.Forms.Color.Black};
                                var passageImage = new Xamarin.Forms.Image();
                                activityIndicator.SetBinding(Xamarin.Forms.ActivityIndicator.IsRunningProperty, "IsLoading");
                                activityIndicator.BindingContext = passageImage;
                                ImageStack.Children.Add(activityIndicator);
                                ImageStack.Children.Add(passageImage);
                                passageImage.Source = tempImageSrc;
                                Xamarin.Forms.TapGestureRecognizer listImageTap = new Xamarin.Forms.TapGestureRecognizer();
                                // The lambda captures this iteration's imageObject, so each image
                                // opens its own URL and identifier in the modal ImagePage.
                                listImageTap.Tapped += async (_, __) =>
                                {
                                    await App.NavigationPage.Navigation.PushModalAsync(new Views.ImagePage(imageObject.url, imageObject.identifier));
                                };
                                //Enable Image For manipulation
                                passageImage.GestureRecognizers.Add(listImageTap);
                            }

                            ImageStack.IsVisible = true;
                            // Only the first matching question is used; later entries with the
                            // same uuid are ignored.
                            return;
                        }
                }
            }
            catch (Exception e)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Uploads results in two requests that must run in order: first the scores, whose response
        /// supplies the question_set_scores id, then the raw answers posted to a URL built from
        /// that id. Any failure, including an empty scores response, falls to ShowUploadError.
        /// </summary>
        public async Task UploadQuestion()
        {
            try
            {
                Xamarin.Forms.FormattedString tempFStr = new Xamarin.Forms.FormattedString();
                tempFStr.Spans.Add(new Xamarin.Forms.Span {Text = "Uploading your answer please wait..."});
                uLabelText = tempFStr;
                UnderVis = false;
                UploadVis = true;

                // Every score entry is sent with grade_id "0".
                string gradeId = "0";
                string tempActivityID = TempListeningResponse.id;


                // This local data holds the request body and shadows the data field that holds the
                // parsed questions.
                var data =
                    new { scores = new System.Collections.Generic.List<object>() };
                // One score entry is sent per question, taking uuid, score and possible from
                // qsObject in the order they were graded.
                for (int i = 0; i < numberOfQuestions; i++)
                    data.scores.Add(new { grade_id = gradeId,
                        item_id = qsObject[i].uuid, qsr_id = tempActivityID,
                        score = qsObject[i].score, possible = qsObject[i].possible });

                string json = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                var userData = new System.Net.Http.StringContent(json,
                    System.Text.Encoding.UTF8, "application/json");
                Console.WriteLine("-----" + 9);
                // The URL template is filled with the lowercased test type kept from GetQuestions.
                string tempUrl = string.Format(CyvaZa.net.UrlConstant.QUESTION_SETS_URL, actOrigin.ToLower());

                // The response body is read as text and deserialized; only
                // question_set_scores[0].id is used afterwards.
                var responseDetail =
                    Newtonsoft.Json
                        .JsonConvert.DeserializeObject<CyvaZa.entity.QuestionArchiveEntity.Question_Set_Scores>(
                            await (await System.Threading.Tasks.Task.Run(
                                async () =>
                                {
                                    return await httpClientManager.uploadResponse(
                                        userData,
                                        tempUrl);
                                })).Content.ReadAsStringAsync());


                // Produces a body of the shape {"answers": [...]}, where each entry has a question
                // uuid and the strings the user gave.
                var answerJson = Newtonsoft.Json.JsonConvert.SerializeObject(new { answers = _answers });
                var answerUrl = string.Format(CyvaZa.net.UrlConstant.GRADES_ANSWERS, actOrigin.ToLower(), responseDetail.question_set_scores[0].id);

                var answerData = new System.Net.Http.StringContent(answerJson,
                    System.Text.Encoding.UTF8, "application/json");
                Console.WriteLine(await System.Threading.Tasks.Task.Run(
                    async () =>
                    {
                        return await httpClientManager.uploadResponse(
                            answerData,
                            answerUrl);
                    }));
                Console.WriteLine("upload done");

                Xamarin.Forms.FormattedString cFStr = new Xamarin.Forms.FormattedString();
                cFStr.Spans.Add(new Xamarin.Forms.Span {Text = "Upload Complete!"});
                uLabelText = cFStr;
                // The next button appears only after both uploads succeed; on failure the catch
                // block shows the error state instead.
                uNextButtonVis = true;
            }
            catch (Exception e)
            {
                ShowUploadError();
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        // This is specifically for the ActivityPG as it is built to allow
        //   proper student navigation rather than back to "Next Question"
        public async void NextActQuestion()
        {
            // Resets every piece of per-set state before the download so that a new set starts at
            // question 0 with empty scores and answers.
            uNextButtonVis = false;
            switchView();
            UploadVis = false;
            //Re-Display download
            OverVis = true;
            //Reset Question Number
            questionStart = 0;
            qsObject.Clear();
            _answers.Clear();
            Progress = 0;
            ProgressPercent = "0%";
            // Stops any audio still playing from the finished set before its file is replaced.
            StopButton_OnClicked();
            await GetQuestions(actOrigin.ToLower());
            // Cleared only after GetQuestions returns, so NextQuestion keeps pointing at upload
            // until the new set is in place.
            tempSubmit = false;
        }

        //Get another set of questions
        public async Task GetQuestions(string testtype)
        {
            // Fetches the next set for testtype and its listening audio, then shows it. The
            // network work runs on a background task. audioUrl, numberOfQuestions and actOrigin
            // are set only after that task finishes, and ListeningActivity runs last because it
            // reads all of them. Any exception shows the redownload message.
            try
            {
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    // The set description gives the XML file path, the resource URLs and the list
                    // of questions.
                    TempListeningResponse =
                        await httpClientManager.DownloadFile(
                            string.Format(CyvaZa.net.UrlConstant.STUDY_NEXT_URL, testtype.ToLower(), "listening"));

                    //Read XML for Question Info
                    data = await httpClientManager.ReadXML(TempListeningResponse.filepath);
                    //Download File
                    string url = TempListeningResponse.resources[0].url;

                    // The audio is saved in local app data and named after the first question's
                    // uuid.
                    string folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    destination = System.IO.Path.Combine(folder,
                        TempListeningResponse.questions[0].uuid + ".mp4");


                    using (System.Net.WebClient client = new System.Net.WebClient())
                    {
                        // ProgressChanged and Completed are attached before the download starts so
                        // that progress updates and the retry logic see it.
                        client.DownloadProgressChanged += ProgressChanged;
                        client.DownloadFileCompleted += Completed;
                        // Opening and closing a read stream loads the response headers so that the
                        // total size is known before the real download begins.
                        client.OpenRead(new Uri(url)).Close();
                        // totalBytes comes from Content-Length; if the header is missing or not a
                        // number, the parse throws and the catch shows the redownload message.
                        totalBytes = float.Parse(client.ResponseHeaders["Content-Length"]);
                        // Wait blocks only this background task, so the download finishes before
                        // the outer await returns.
                        client.DownloadFileTaskAsync(new Uri(url), destination).Wait();
                    }
                });
                //Get Possible Total of Questions
                audioUrl = TempListeningResponse.resources[0].url;
                numberOfQuestions = TempListeningResponse.number_of_questions;

                actOrigin = testtype;

                // Runs only after a successful download, so instructions and questions never
                // appear without their audio file.
                await ListeningActivity();
            }
            catch (Exception e)
            {
                RedownloadVis = true;
                RedownloadTxt = "There was an error downloading the file.  Please try again later.";
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Download-completed handler that retries once. The first cancel or error finds
        /// numberoftimes at 0, sets SecondDownload and calls TimedDownload again. A second failure
        /// finds numberoftimes at 1, so SecondDownload stays false and the redownload message is
        /// shown.
        /// </summary>
        public async void Completed(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            //Cancelled Attempt
            if (args.Cancelled)
            {
                OverVis = true;
                // numberoftimes is never reset here, so only a single retry is possible.
                if (numberoftimes < 1)
                {
                    SecondDownload = true;
                    numberoftimes++;
                }

                Console.WriteLine("the Download was cancelled" + args);
                if (SecondDownload)
                {
                    // Retries with the test type kept in _testtype by TimedDownload;
                    // SecondDownload is cleared once that attempt returns.
                    await TimedDownload(_testtype);
                    SecondDownload = false;
                }
                else
                {
                    RedownloadVis = true;
                    RedownloadTxt = "There was an error downloading the file.  Please try again later.";
                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }
            }
            //Error in Attempt
            else if (args.Error != null)
            {
                OverVis = true;
                // Same retry rule as for a cancelled download.
                if (numberoftimes < 1)
                {
                    SecondDownload = true;
                    numberoftimes++;
                }

                Console.WriteLine("the Download threw an error: " + args);
                if (SecondDownload)
                {
                    await TimedDownload(_testtype);
                    SecondDownload = false;
                }
                else
                {
                    RedownloadVis = true;
                    RedownloadTxt = "There was an error downloading the file.  Please try again later.";
                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }

                Console.WriteLine("there was a download error " + args);
            }
            //Successful Attempt
            else
            {
                Console.WriteLine("the Download was completed " + args);
            }
        }


        /// <summary>
        /// Runs GetQuestions against a time limit: the delay is 1000 * 10 * 60 = 600000 ms, or 10
        /// minutes. If the download finishes first it is only logged; if the delay wins,
        /// wc.CancelAsync is called.
        /// </summary>
        public async Task TimedDownload(string testtype)
        {
            // Stored so that Completed can retry with the same test type.
            _testtype = testtype;
            //Set time Before Deleting Container For Download
            int delayMinutes = 10;
            int delay = 1000 * delayMinutes * 60;
            // The task is started before WhenAny, so the download and the timer run at the same
            // time.
            Task myTask = GetQuestions(_testtype);

            //Return first task to finish - either myTask or the delay
            //Give full time of 10 minutes for small question set up front
            if (await Task.WhenAny(
                    myTask,
                    Task.Delay(delay)) ==
                myTask)
            {
                Console.WriteLine("the Download was completed successfully.");
            }
            else
            {
                wc.CancelAsync();
            }
        }

        /// <summary>
        /// Handler for the next button: it uploads once tempSubmit is set and otherwise shows the
        /// question at questionStart, which CheckAnswers has already advanced.
        /// </summary>
        public async void NextQuestion()
        {
            //Hook for Submit Answers to Server
            if (tempSubmit)
            {
                await UploadQuestion();
            }
            else
            {
                await WriteQuestion();
            }
        }

        /// <summary>
        /// Grades the current answer and records it. A typed answer counts as correct when it
        /// equals any accepted answer, ignoring case. A tap answer counts as correct only when the
        /// chosen set equals the accepted set exactly. After CheckAnswers advances questionStart,
        /// the button text is chosen from how many questions remain.
        /// </summary>
        public void ConfirmButton_OnClicked()
        {
            // Reset first because correctness is worked out again for every question.
            correctAnswerBool = false;

            if (!isMultipleChoice)
            {
                // The typed text is added to tempStr so that _answers records it the same way as
                // chosen options.
                tempStr.Add(EntryQuestionTxt);
                Console.WriteLine("user answer:" + EntryQuestionTxt);
                // Example: accepted "colour;color" with input "Color" is correct, while "colr" is
                // not; whitespace is not trimmed.
                correctAnswerBool = tempAnswerB.Any(s => s.Equals(EntryQuestionTxt, StringComparison.OrdinalIgnoreCase));
            }
            else
            {
                // Set equality in both directions: accepted {A, C} with chosen {C, A} is correct,
                // but chosen {A} leaves C missed and chosen {A, B, C} leaves B extra.
                var extraChoices = tempStr.Except(tempAnswerB).ToList();
                var missedChoices = tempAnswerB.Except(tempStr).ToList();
                if (!extraChoices.Any() && !missedChoices.Any()) correctAnswerBool = true;
            }
            // A copy of tempStr is stored because tempStr is cleared for the next question.
            _answers.Add(new CyvaZa.entity.QuestionArchiveEntity.ReadingListeningGradeInfo()
            {
                uuid = data.QScontentItemName[0].QSMember[questionStart].contentItemName,
                answers = new System.Collections.Generic.List<string>(tempStr)
            });
            CheckAnswers();
            // questionStart has already been incremented by CheckAnswers. With 3 questions, after
            // the second it is 2 (= 3 - 1), so the text becomes "Next Question"; after the third
            // it is 3, so Submit and tempSubmit are set.
            if (questionStart == numberOfQuestions - 1)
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

        /// <summary>
        /// Marks the answer on screen, adds one score record to qsObject and moves on to the next
        /// question. Tap questions colour their choice frames; typed questions show the explanation
        /// text from aeSet in green or pink and score 1 or 0 out of 1.
        /// </summary>
        public void CheckAnswers()
        {
            if (isMultipleChoice)
            {
                foreach (Xamarin.Forms.View child in AnswerButtonList.Children)
                {
                    // Only Grid children are answer choices; the first child is the "Select N"
                    // header Label.
                    if (child.GetType() == typeof(Xamarin.Forms.Grid))
                    {
                        // Relies on the layout built by UpdateAnswerUI: a Grid whose first child
                        // is a Frame whose content is the Label.
                        Xamarin.Forms.Label tempLabelText = (Xamarin.Forms.Label) ((Xamarin.Forms.Frame) ((Xamarin.Forms.Grid) child).Children[0]).Content;
                        HighlightAnswerChoices(child, tempLabelText);
                    }
                }

                // Multiple choice is all or nothing: the full aScore or iScore of the question
                // when every choice matches, otherwise zero. possible always takes the full value.
                qsObject.Add(new CyvaZa.util.QuestionScoreObject
                {
                    score = correctAnswerBool ? tempPossible : 0, possible = tempPossible,
                    uuid = data.QScontentItemName[0].QSMember[questionStart].contentItemName
                });
                // Reset so that a later question with no correct choice does not carry over this
                // question's points.
                tempPossible = 0;
            }
            else
            {
                //Not as simple as AnswerTxt as People type Fancy Letters etc such as "Ä, á, a, A" etc
                Xamarin.Forms.FormattedString answerTxt = new Xamarin.Forms.FormattedString();
                // The first paragraph of the first aeItem is shown as the feedback message.
                ChoiceMessageTxt = TextBuilder
                    .XTB_TextOrElement(data.QScontentItemName[0].QSMember[questionStart].aeSet[0].aeItem[0].para[0],
                        answerTxt).ToString().Trim();

                int possPerAnswer;
                if (correctAnswerBool)
                {
                    ChoiceMessageBGColor = Xamarin.Forms.Color.LightGreen;
                    possPerAnswer = 1;
                }
                else
                {
                    ChoiceMessageBGColor = Xamarin.Forms.Color.Pink;
                    possPerAnswer = 0;
                }

                qsObject.Add(new CyvaZa.util.QuestionScoreObject
                {
                    score = possPerAnswer, possible = 1,
                    uuid = data.QScontentItemName[0].QSMember[questionStart].contentItemName
                });
            }

            // Counts questions graded so far, whether they were right or wrong.
            tempScore++;
            CheckButtonVis = false;
            CheckButtonEn = false;
            SubmitButtonVis = false;
            EntryQuestionVis = false;
            // Advancing here is what makes the next WriteQuestion, and the button logic in
            // ConfirmButton_OnClicked, use the next question.
            questionStart++;
            // Disables every answer choice so the graded answer cannot be changed.
            foreach (Xamarin.Forms.View child in AnswerButtonList.Children) child.IsEnabled = false;
        }

        /// <summary>
        /// Colours a single choice frame. If its text is one of the user's picks, it turns green
        /// when the whole answer was correct and red otherwise. If its text is an accepted answer,
        /// the second check then turns it green, so correct choices always end up green. Both lists
        /// are read at the same index i, up to the size of tempStr.
        /// </summary>
        public void HighlightAnswerChoices(Xamarin.Forms.View answerView, Xamarin.Forms.Label frameText)
        {
            for (int i = 0; i < tempStr.Count; i++)
            {
                if (frameText.Text == tempStr[i])
                {
                    ((Xamarin.Forms.Frame) ((Xamarin.Forms.Grid) answerView).Children[0]).BackgroundColor =
                        correctAnswerBool ? Xamarin.Forms.Color.Green : Xamarin.Forms.Color.Red;
                    frameText.TextColor = Xamarin.Forms.Color.White;
                }

                if (frameText.Text == tempAnswerB[i])
                {
                    ((Xamarin.Forms.Frame) ((Xamarin.Forms.Grid) answerView).Children[0]).BackgroundColor =
                        Xamarin.Forms.Color.Green;
                    frameText.TextColor = Xamarin.Forms.Color.White;
                }
            }
        }

        /* DESIGNATED FOR FILL IN THE BLANK */

        private void fillIntheBlankSetup()
        {
            // Clears the feedback left from the previous question and hides the buttons until text
            // is entered.
            ChoiceMessageTxt = "";
            ChoiceMessageBGColor = Xamarin.Forms.Color.Transparent;
            SubmitButtonEn = false;
            SubmitButtonVis = false;
            NextQuestionButtonVis = false;

            tempStr.Clear();
            tempAnswer = data.QScontentItemName[0].QSMember[questionStart].writeIn[0].answers;

            // Accepted answers are separated by ';' in the XML, for example "a;an" gives two
            // accepted entries; spaces around each entry are kept.
            tempAnswerB = tempAnswer.Split(';').ToList();
            EntryQuestionTxt = "";
            EntryQuestionVis = true;
            // Tells ConfirmButton_OnClicked and CheckAnswers to use the typed-answer path.
            isMultipleChoice = false;
            Console.WriteLine(data.QScontentItemName[0].QSMember[questionStart].writeIn[0].answers);
        }

        /* DESIGNATED FOR MULTIPLE CHOICE */

        private void multipleChoiceSetup(string testType)
        {
            // Removes the previous question's choices, including their tap handlers, before new
            // ones are built.
            AnswerButtonList.Children.Clear();
            // Zero selections to start, which UpdateAnswerChoices needs for its counting.
            ClickedChoice = 0;
            SubmitButtonEn = false;
            SubmitButtonVis = false;
            NextQuestionVis = false;
            NextQuestionButtonVis = false;
            isMultipleChoice = true;

            // Both lists are emptied because UpdateAnswerUI adds this question's correct choices
            // to tempAnswerB.
            tempStr.Clear();
            tempAnswerB.Clear();

            int tempChoiceNum = 0;
            if (testType == "multI")
            {
                // In "multI" mode there is one choice per aChoice element.
                tempChoiceNum = data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aChoice.Length;
                // A choiceCount of 0 or 1, or a missing one, means one answer; for example 2 means
                // the user must pick exactly two.
                if (data.QScontentItemName[0].QSMember[questionStart].acsSet[0].choiceCount > 1)
                    nMultiChoiceAnswers = data.QScontentItemName[0].QSMember[questionStart].acsSet[0]
                        .choiceCount;
                else
                    nMultiChoiceAnswers = 1;
            }
            else if (testType == "fillIn")
            {
                // In "fillIn" mode the choices are the paraText items of the first insertion
                // point.
                tempChoiceNum =
                    data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iPoints[0].paraText.Length;
                if (data.QScontentItemName[0].QSMember[questionStart].insertSen[0].choiceCount > 1)
                    nMultiChoiceAnswers = data.QScontentItemName[0].QSMember[questionStart].insertSen[0]
                        .choiceCount;
                else
                    nMultiChoiceAnswers = 1;
            }

            // This header Label is the first child of AnswerButtonList, which is why the other
            // loops check for Grid.
            AnswerButtonList.Children.Add(new Xamarin.Forms.Label
            {
                Text = "Select " + nMultiChoiceAnswers + " of the following answers:",
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
                FontAttributes = Xamarin.Forms.FontAttributes.Bold
            });
            UpdateAnswerUI(testType, tempChoiceNum);
        }

        /// <summary>
        /// Adds one tappable choice per item and records which items are correct. In "multI" a
        /// choice is correct when its cChoice is present; in "fillIn" it is correct when the item
        /// is an XmlElement with more than one attribute. tempPossible takes the question's aScore
        /// or iScore whenever a correct choice is found.
        /// </summary>
        public void UpdateAnswerUI(string testType, int tempChoiceNum)
        {
            for (int i = 0; i < tempChoiceNum; i++)
            {
                Xamarin.Forms.Frame answerFrame = new Xamarin.Forms.Frame
                {
                    BackgroundColor = Xamarin.Forms.Color.Transparent,
                    CornerRadius = 8,
                    BorderColor = Xamarin.Forms.Color.FromHex("#097ABE"),
                    HasShadow = false,
                    Padding = new Xamarin.Forms.Thickness(0),
                    HeightRequest = 45,
                };

                // Stays empty for any other testType, which gives blank choices and no correct
                // answers.
                string answerString = string.Empty;

                Xamarin.Forms.FormattedString tempFStr = new Xamarin.Forms.FormattedString();
                if (testType == "multI")
                {
                    answerString = TextBuilder
                        .XTB_TextOrElement(data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aChoice[i],
                            tempFStr)
                        .ToString().Trim();

                    // The trimmed label text is what goes into tempAnswerB, so grading compares it
                    // directly with the trimmed labels the user selects.
                    if (data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aChoice[i].cChoice != null)
                    {
                        tempAnswer = answerString;
                        tempAnswerB.Add(tempAnswer.Trim());
                        // Assigned again for each correct choice but with the same per-question
                        // value, so the question is worth aScore in total, not aScore for each
                        // correct choice.
                        tempPossible = data.QScontentItemName[0].QSMember[questionStart].acsSet[0].aScore;
                    }
                }
                else if (testType == "fillIn")
                {
                    answerString = TextBuilder
                        .XTB_Sentence(data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iPoints[0]
                                .paraText[i],
                            tempFStr).ToString().Trim();
                    if (data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iPoints[0].paraText[i] is System.Xml.XmlElement e && e.Attributes.Count >
                        1)
                    {
                        tempAnswer = answerString;
                        tempAnswerB.Add(tempAnswer.Trim());
                        // Same rule as aScore: a single iScore for the whole question.
                        tempPossible = data.QScontentItemName[0].QSMember[questionStart].insertSen[0].iScore;
                    }
                }

                Xamarin.Forms.Label answerLabel = new Xamarin.Forms.Label
                {
                    Text = answerString,
                    FontSize = 16,
                    VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                    TextColor = Xamarin.Forms.Color.FromHex("#097ABE"),
                    Margin = Xamarin.Forms.Device.Idiom == Xamarin.Forms.TargetIdiom.Tablet ? new Xamarin.Forms.Thickness(32, 0) : new Xamarin.Forms.Thickness(16, 0),
                };

                answerFrame.Content = answerLabel;


                // The Grid receives the tap and passes its frame and label to UpdateAnswerChoices;
                // CheckAnswers and UpdateAnswerChoices cast back through this Grid, Frame and
                // Label nesting.
                Xamarin.Forms.Grid container = new Xamarin.Forms.Grid
                {
                    GestureRecognizers =
                    {
                        new Xamarin.Forms.TapGestureRecognizer
                        {
                            Command =
                                new Xamarin.Forms.Command(() => { UpdateAnswerChoices(answerFrame, answerLabel); })
                        }
                    },
                    MinimumHeightRequest = 60,
                    Children = {answerFrame}
                };
                AnswerButtonList.Children.Add(container);
            }
        }


        /// <summary>
        /// Toggles a tapped choice while keeping the selection count at most nMultiChoiceAnswers.
        /// The frame colour "#097ABE" is the selected marker. An unselected tap selects when there
        /// is room, a selected tap deselects, and an unselected tap when full replaces the whole
        /// selection with this one. Check and submit are enabled only when the count equals
        /// nMultiChoiceAnswers exactly.
        /// </summary>
        public void UpdateAnswerChoices(Xamarin.Forms.View answerFrame, Xamarin.Forms.Label answerLabel)
        {
            // Room left and the frame not yet selected: select it and add its text.
            if (ClickedChoice < nMultiChoiceAnswers &&
                answerFrame.BackgroundColor != Xamarin.Forms.Color.FromHex("#097ABE"))
            {
                answerFrame.BackgroundColor = Xamarin.Forms.Color.FromHex("097ABE");
                answerLabel.TextColor = Xamarin.Forms.Color.White;
                CheckButtonEn = true;
                SubmitButtonEn = true;
                ClickedChoice++;
                // tempStr holds the selected label texts, which ConfirmButton_OnClicked compares
                // with tempAnswerB.
                tempStr.Add(answerLabel.Text);
            }
            else if (ClickedChoice > 0 &&
                     answerFrame.BackgroundColor == Xamarin.Forms.Color.FromHex("#097ABE"))
            {
                // The frame was selected: unselect it and remove its text.
                answerFrame.BackgroundColor = Xamarin.Forms.Color.Transparent;
                answerLabel.TextColor = Xamarin.Forms.Color.FromHex("#097ABE");
                CheckButtonEn = false;
                SubmitButtonEn = false;
                tempStr.Remove(answerLabel.Text);
                ClickedChoice--;
            }
            else if (ClickedChoice != 0 &&
                     answerFrame.BackgroundColor !=
                     Xamarin.Forms.Color.FromHex("#097ABE"))
            {
                // The limit was reached and an unselected frame was tapped: every selected frame
                // is reset to white with blue text, so the new tap replaces the previous picks.
                foreach (Xamarin.Forms.View child in AnswerButtonList.Children)
                {
                    if (child.GetType() == typeof(Xamarin.Forms.Grid) && ((Xamarin.Forms.Frame) ((Xamarin.Forms.Grid)child).Children[0]).BackgroundColor ==
                        Xamarin.Forms.Color.FromHex("#097ABE"))
                    {
                        ((Xamarin.Forms.Frame) ((Xamarin.Forms.Grid) child).Children[0]).BackgroundColor =
                            Xamarin.Forms.Color.White;
                        ((Xamarin.Forms.Label)((Xamarin.Forms.Frame)((Xamarin.Forms.Grid)child).Children[0]).Content).TextColor =
                            Xamarin.Forms.Color.FromHex("#097ABE");
                    }
                }

                // The count becomes 1: with 1 answer it goes 1 - 0 = 1, and with 3 answers it goes
                // 3 - 2 = 1, matching the single choice now selected.
                ClickedChoice -= (nMultiChoiceAnswers - 1);
                answerFrame.BackgroundColor =
                    Xamarin.Forms.Color.FromHex("#097ABE");
                answerLabel.TextColor = Xamarin.Forms.Color.White;
                // tempStr is rebuilt to match the screen, which shows only the newly tapped
                // choice.
                tempStr.Clear();
                tempStr.Add(answerLabel.Text);
            }

            // Example with 2 answers: one pick leaves the buttons disabled, the second enables
            // check, next and submit.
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
        /// Enables check and submit only when the typed answer contains a non-whitespace character,
        /// so an empty or blank entry cannot be confirmed.
        /// </summary>
        public void OnAnswerTextEntryChanged()
        {
            if (!string.IsNullOrWhiteSpace(EntryQuestionTxt))
            {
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
    }
}
