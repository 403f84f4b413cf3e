/*
 * Runs one spoken-response activity: it fetches a question set and its XML, pairs each XML
 * question with an audio URL, downloads the audio, plays it, records the spoken answer and uploads
 * it. DownloadFile leads to SortAudio, which calls GetAudio for each question and then
 * SetupSpeakingQuestion, activityType and SpeakingPrompt; DownloadAudioAsync then saves the files.
 * Speaking must run first, because it creates the recording folder (fpath) and wires the player's
 * finish callback to Current_MediaFinished. That callback either counts down to the next audio or
 * shows the record button, and a finished recording goes through Submit_Clicked, GetUploadBuckets
 * and UploadQuestion. The lists audioUrls, audioName, questionID and destinations are read by
 * shared index, and nextQuestion clears them all before the next download.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.util;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using CyvaZa.Services;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;
using Xamarin.Essentials;
using Plugin.Media.Abstractions;
using Microsoft.AppCenter.Crashes;

namespace CyvaZa.ViewModels
{
    /// <summary>
    /// Many members used here, such as wc, numberOfQuestions, OverVis and audioPlayer, are not
    /// declared in this class, so they come from BaseQuestionVM.
    /// </summary>
    class SpeakingVM : BaseQuestionVM
    {
        /// <summary>
        /// Holds the uuid of each matched question. Entry i names both the downloaded audio for
        /// audioUrls[i] and, for Type 1, the recording made after that audio.
        /// </summary>
        private readonly List<string> audioName = new List<string>();
        private readonly string extension = ".m4a";
        private readonly string folderName = "speakingResponse";
        /// <summary>
        /// Filled by GetAudio in the same order as audioUrls and audioName, and cleared by
        /// nextQuestion.
        /// </summary>
        private readonly List<string> questionID = new List<string>();
        /// <summary>
        /// Recordings are stored under this folder in speakingResponse/, as set up by createFolder.
        /// </summary>
        private readonly string rootFolder = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Holds the test type passed to DownloadFile. It is lowercased into the submit and
        /// question-set URLs and passed to the download error alert.
        /// </summary>
        public string actOrigin = "";
        public HttpClientManager httpClientManager = new HttpClientManager();

        public XmlTextBuilder TextBuilder = new XmlTextBuilder();
        /// <summary>
        /// Holds "Type 1" when the top content item has no mediaCapture, meaning each prompt is
        /// answered right after it plays. Holds "Type 2" when one capture follows all the audio.
        /// </summary>
        private string aType;
        private bool audiostartisen = true;
        /// <summary>
        /// Index of the next audio to play in destinations. Current_MediaFinished advances it and
        /// nextQuestion resets it to 0.
        /// </summary>
        private int audioIndex;
        private readonly List<string> audioUrls = new List<string>();
        public RWLS_QA data;
        /// <summary>
        /// Local mp3 paths, one added per download loop pass, so entry i matches audioUrls[i].
        /// UploadQuestion deletes these files after a successful upload.
        /// </summary>
        private readonly List<string> destinations = new List<string>();
        private string durationtxt = " ";
        /// <summary>
        /// The server's question set. Its questions and resources are matched against the XML, and
        /// its id is sent as questionSetId.
        /// </summary>
        private RWLS_Entity tempSpeakingResponse = new RWLS_Entity();
        /// <summary>
        /// Set by createFolder with a trailing "/", so fpath + name + extension forms a full path
        /// by plain concatenation.
        /// </summary>
        private string fpath;
        /// <summary>
        /// Preparation seconds taken from the matching mediaCapture entry. StartTimer copies it
        /// into Time.
        /// </summary>
        private int prepTime;
        /// <summary>
        /// The uuid of the question being answered. The recorder writes recordingName + ".m4a" into
        /// fpath, and Submit_Clicked sends the same value as uuid.
        /// </summary>
        private string recordingName;
        private bool recordvis = true;
        /// <summary>
        /// Recording length in seconds. It is the starting value of the countdown in
        /// TapGestureRecognizer_RecordButton.
        /// </summary>
        private int recordTime;
        private HttpResponseMessage serverResponse;
        private bool speakingpromptboxvis = true;
        /// <summary>
        /// Countdown value for the three-second gap between Type 2 audios.
        /// </summary>
        private int Time;
        private bool activitySpinnerVis = true;
        /// <summary>
        /// The recording timer reads this on each tick. When StopRecording clears it, the timer
        /// ends on its next tick without submitting.
        /// </summary>
        private bool _isRecording = false;
        private bool durationinstvis = false;
        private bool durationvis = false;
        private Color viewpromptbgcolor = Color.Black;
        private bool stoprecordvis = false;
        private bool speakingactivityvis = false;
        private string fileProgress;
        private bool progressBarVis;
        private bool fileProgressVis;

        /// <summary>
        /// Sets up the page: it loads the user by blocking on .Result, creates the recording folder
        /// and hooks the player's finish callback. Marking the player stopped lets
        /// PlayAudio_OnClicked start the next file, and the callback then moves the activity on
        /// through Current_MediaFinished.
        /// </summary>
        public void Speaking(IAudioPlayerService _audioPlayer)
        {
            user = ((App)App.Current).GetUser().Result;
            try
            {
                createFolder();
                Console.WriteLine("speaking page");

                audioPlayer = _audioPlayer;
                audioPlayer.OnFinishedPlaying = () =>
                {
                    _isStopped = true;
                    Current_MediaFinished(sender: new object(), e: new EventArgs());
                };
                _isStopped = true;
                // The record button stays hidden until a prompt finishes playing and StartTimer
                // shows it again.
                RecordVis = false;
               
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: Speaking" } });
            }
        }

        /// <summary>
        /// Calls Stop only while _isStopped says audio is playing. Setting the flag first keeps
        /// later play calls consistent.
        /// </summary>
        public void OnDisappearing()
        {
            try
            {
                if (_isStopped == false)
                {
                    _isStopped = true;
                    audioPlayer.Stop();
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: OnDisappearing" } });
            }
        }

        /// <summary>
        /// Directory.CreateDirectory returns the existing folder without error, so this can run on
        /// every page visit.
        /// </summary>
        public void createFolder()
        {
            fpath = Path.Combine(rootFolder, folderName + "/");
            Directory.CreateDirectory(fpath);
        }

        #region Audio
        /// <summary>
        /// Every property in this region uses the same pattern: the setter returns early on an
        /// equal value, so bound views are notified only on a real change.
        /// </summary>
        public string DurationTxt
        {
            get => durationtxt;
            set
            {
                if (durationtxt == value)
                {
                    return;
                }

                durationtxt = value;
                NotifyPropertyChanged();
            }
        }

        public bool AudioStartIsEn
        {
            get => audiostartisen;
            set
            {
                if (audiostartisen == value)
                {
                    return;
                }

                audiostartisen = value;
                NotifyPropertyChanged();
            }
        }
        public bool DurationInstVis
        {
            get => durationinstvis;
            set
            {
                if (durationinstvis == value)
                {
                    return;
                }

                durationinstvis = value;
                NotifyPropertyChanged();
            }
        }
        public bool DurationVis
        {
            get => durationvis;
            set
            {
                if (durationvis == value)
                {
                    return;
                }

                durationvis = value;
                NotifyPropertyChanged();
            }
        }
        public bool RecordVis
        {
            get => recordvis;
            set
            {
                if (recordvis == value)
                {
                    return;
                }

                recordvis = value;
                NotifyPropertyChanged();
            }
        }
        public bool StopRecordVis
        {
            get => stoprecordvis;
            set
            {
                if (stoprecordvis == value)
                {
                    return;
                }

                stoprecordvis = value;
                NotifyPropertyChanged();
            }
        }
        public bool SpeakingPromptBoxVis
        {
            get => speakingpromptboxvis;
            set
            {
                if (speakingpromptboxvis == value)
                {
                    return;
                }

                speakingpromptboxvis = value;
                NotifyPropertyChanged();
            }
        }
        public bool SpeakingActivityVis
        {
            get => speakingactivityvis;
            set
            {
                if (speakingactivityvis == value)
                {
                    return;
                }

                speakingactivityvis = value;
                NotifyPropertyChanged();
            }
        }
        public Color ViewPromptBGColor
        {
            get => viewpromptbgcolor;
            set
            {
                if (viewpromptbgcolor == value)
                {
                    return;
                }

                viewpromptbgcolor = value;
                NotifyPropertyChanged();
            }
        }
        public string FileProgress
        {
            get => fileProgress;
            set
            {
                if (fileProgress == value)
                {
                    return;
                }

                fileProgress = value;
                NotifyPropertyChanged();
            }
        }
        public bool ProgressBarVis
        {
            get => progressBarVis;
            set
            {
                if (progressBarVis == value)
                {
                    return;
                }

                progressBarVis = value;
                NotifyPropertyChanged();
            }
        }
        public bool ActivitySpinnerVis
        {
            get => activitySpinnerVis;
            set
            {
                if (activitySpinnerVis == value)
                {
                    return;
                }

                activitySpinnerVis = value;
                NotifyPropertyChanged();
            }
        }
        public bool FileProgressVis
        {
            get => fileProgressVis;
            set
            {
                if (fileProgressVis == value)
                {
                    return;
                }

                fileProgressVis = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Fetches the question set, then parses the XML file it points to into data. The finally
        /// block runs even if either step threw, so sorting and the audio download always follow.
        /// </summary>
        public async Task DownloadFile(string testType)
        {
            try
            {
                await Task.Run(async () =>
                {
                    Console.WriteLine("Download started");
                    // STUDY_NEXT_URL is filled with the lowercased test type and "speaking".
                    tempSpeakingResponse = await httpClientManager.DownloadFile(string.Format(UrlConstant.STUDY_NEXT_URL, testType.ToLower(), "speaking"));
                    Console.WriteLine("filepath:" + tempSpeakingResponse.filepath);
                    var task = httpClientManager.ReadXML(tempSpeakingResponse.filepath);
                    task.Wait();
                    Console.WriteLine("awaiting xml");
                    data = await task;
                    Console.WriteLine("xml returned");
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: DownloadFileIELTS" } });
            }
            finally
            {
                // actOrigin is set here so that the upload URLs and nextQuestion see the test type
                // even when the download failed.
                actOrigin = testType;
                SortAudio();
                ActivitySpinnerVis = false;
                // Replaces the spinner with the file progress bar before the audio files download.
                ProgressBarVis = true;
                await DownloadAudioAsync();
            }
        }

        /// <summary>
        /// Races a fresh DownloadAudioAsync against a timeout of 1000 * 10 * 60 = 600000 ms (ten
        /// minutes). If the delay finishes first, the shared client's pending download is
        /// cancelled.
        /// </summary>
        public async Task TimedDownload()
        {
            int minutes = 10;
            int timeout = 1000 * minutes * 60;
            var task = DownloadAudioAsync();
            if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
            {
                Console.WriteLine("the Download was completed successfully.");
            }
            else
            {
                wc.CancelAsync();
            }
        }

        /// <summary>
        /// Downloads each matched audio file in turn to LocalApplicationData/&lt;uuid&gt;.mp3, then
        /// switches the view flags.
        /// </summary>
        public async Task DownloadAudioAsync()
        {
            Console.WriteLine("Beginning Audio Download");
            try
            {
                var storageLoc = System.Environment.SpecialFolder.LocalApplicationData;
                var folderPath = System.Environment.GetFolderPath(storageLoc);

                using (wc)
                {
                    // The loop count is capped at the number of matched URLs. For example, 5
                    // questions with 4 matches give 4 passes, so audioUrls[i] stays in range.
                    if (audioUrls.Count < numberOfQuestions)
                    {
                        numberOfQuestions = audioUrls.Count;
                    }
                    for (int i = 0; i < numberOfQuestions; i++)
                    {
                        // The destination is added before the existence check, so destinations
                        // gets one entry on every pass.
                        destinations.Add(Path.Combine(folderPath, audioName[i] + ".mp3"));//final source of downloaded audios

                        if (!File.Exists(folderPath + audioName[i] + ".mp3"))
                        {
                            // Opening and closing a read only fetches the response headers, so
                            // Content-Length can be stored in totalBytes before the real download.
                            wc.OpenRead(new Uri(audioUrls[i])).Close(); //URL of source file to start the download
                            // float.Parse throws if the header is absent. The catch below then
                            // ends the loop, so the remaining files are not fetched and the view
                            // flags are not switched.
                            totalBytes = float.Parse(wc.ResponseHeaders["Content-Length"]); //size of source file
                            Console.WriteLine("Starting Download question " + i + "of " + numberOfQuestions);

                            // The shared client serves every file, so each handler is removed before
                            // it is added, and each event calls its handler once.
                            wc.DownloadProgressChanged -= ProgressChanged;
                            wc.DownloadFileCompleted -= Completed;
                            wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(ProgressChanged); //download status
                            wc.DownloadFileCompleted += new AsyncCompletedEventHandler(Completed); //download status

                            Console.WriteLine("Audio Url " + i + ": " + audioUrls[i]);
                            Console.WriteLine("Destination " + i + ": " + destinations[i]);

                            // Awaiting each file keeps the downloads one at a time. The Completed
                            // handler also fires for each call.
                            await wc.DownloadFileTaskAsync(new Uri(audioUrls[i]), destinations[i]);

                            // The progress text counts from 1: with i = 0 and 3 questions it shows
                            // "Downloaded question 1 of 3".
                            FileProgress = "Downloaded question " + (i + 1) + " of " + numberOfQuestions;

                        }
                        else
                        {
                            audioUrls.Remove(audioUrls[i]);
                            audioName.Remove(audioName[i]);
                        }
                        Console.WriteLine("Finished Download question " + i);
                    }
                }


                // Reached only if every pass finished without throwing.
                OverVis = false;
                UnderVis = true;

            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: DownloadAudioAsync" } });
            }
        }

        /// <summary>
        /// Does nothing when a download succeeds. On a failure or cancel, the first failure
        /// (numberoftimes 0) sets SecondDownload, raises the counter to 1 and retries through
        /// TimedDownload. A second failure raises the counter to 2 and shows the alert (2 &lt; 3).
        /// A third raises it to 3 and shows no alert.
        /// </summary>
        public async void Completed(object sender, AsyncCompletedEventArgs args)
        {
            ErrorAlert er = new ErrorAlert();

            if (args.Cancelled || args.Error != null)
            {
                OverVis = true;

                if (numberoftimes < 1)
                {
                    SecondDownload = true;
                    numberoftimes += 1;
                }

                Console.WriteLine("the Download was cancelled" + args);

                if (SecondDownload)
                {
                    await TimedDownload();

                    // Clearing the flag after the retry sends any later failure to the error
                    // branch.
                    SecondDownload = false;
                }
                else
                {
                    RedownloadVis = true;

                    if (args.Cancelled)
                    {
                        RedownloadTxt = "There was an error downloading the file.  Please try again later.";
                    }
                    else if (args.Error != null)
                    {
                        RedownloadTxt = "There was an error downloading the file.  Please try again later.";
                    }
                    numberoftimes += 1;

                    if (numberoftimes < 3)
                    {
                        await er.errorAlert(actOrigin);
                    }

                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }
            }
        }


        /// <summary>
        /// Plays destinations[audioIndex] only while the index is inside audioUrls and nothing is
        /// playing. _isStopped stays false until the player's finish callback, so repeated taps do
        /// not restart the audio.
        /// </summary>
        public void PlayAudio_OnClicked()
        {
            try
            {
                if (audioUrls.Count > audioIndex)
                {
                    AudioStartIsEn = false;
                    AudioStartVis = false;
                    if (_isStopped)
                    {
                        _isStopped = false;
                        audioPlayer.Play(destinations[audioIndex]);
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: PlayAudio_OnClicked" } });
            }
        }

        #endregion

        #region Functions
        /// <summary>
        /// For the first audio of a Type 1 activity, the prompt is built from the first member's
        /// question-stem paragraphs. Every other case shows the fixed instruction text.
        /// </summary>
        public void SpeakingPrompt()
        {
            try
            {
                var txtformat = new FormattedString();
                if (audioIndex == 0 && aType == "Type 1")
                {
                    if (data.QScontentItemName[0].QSMember[audioIndex].questionStem[0].para != null)
                    {
                        int questNums = data.QScontentItemName[0].QSMember[audioIndex].questionStem[0].para.Length;
                        for (int j = 0; j < questNums; j++)
                        {
                            // XTB_TextOrElement takes the current FormattedString and returns it,
                            // so the spans of each paragraph add up in order.
                            txtformat = TextBuilder.XTB_TextOrElement(data.QScontentItemName[0].QSMember[audioIndex].questionStem[0].para[j], txtformat);
                        }
                    }
                    else
                    {
                        txtformat.Spans.Add(new Span { Text = "Please start the activity when you are ready, listen to the audio and respond accordingly." });
                    }
                    SpeakingPromptLabelVis = true;
                   
                   
                }
                else
                {
                    SpeakingPromptLabelVis = true;                 
                    txtformat.Spans.Add(new Span { Text = "Please start the activity when you are ready, listen to the audio and respond accordingly." });
                }

                SpeakingPromptLabel = txtformat;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: SpeakingPrompt" } });
            }
        }

        /// <summary>
        /// Stops the recorder and returns to the pre-record state with the record button shown, so
        /// the user can record again. Clearing _isRecording makes the countdown timer end on its
        /// next tick without calling Submit_Clicked.
        /// </summary>
        public void StopRecording()
        {
            DependencyService.Get<IAudioRecorder>().StopRecording();

            _isRecording = false;
            TimerTxt = "00:00";
            StopRecordVis = false;
            DurationInstTxt = "Get ready to Record your response!";
            DurationInstVis = true;
            Time = prepTime;
            RecordVis = true;
        }

        /// <summary>
        /// Starts recording to fpath/recordingName.m4a and counts down once per second. When time
        /// runs out it stops the recorder and submits. With recordTime 3, the display shows 00:03,
        /// then 00:02, 00:01 and 00:00 on the first three ticks, and the fourth tick submits, so
        /// recording lasts about recordTime + 1 seconds.
        /// </summary>
        public void TapGestureRecognizer_RecordButton()
        {
            RecordVis = false;
            DurationInstVis = false;
            DurationInstTxt = "Test";
            StopRecordVis = true;

            // new DateTime() is midnight, so AddSeconds(n).ToString("mm:ss") shows n as minutes
            // and seconds: 75 gives "01:15". Values of 3600 or more wrap around.
            var clock = new DateTime();
            var timeCount = recordTime;
            DurationInstVis = true;

            // The post-decrement shows the current value and then lowers timeCount for the next
            // tick.
            TimerTxt = clock.AddSeconds(timeCount--).ToString("mm:ss");
            DependencyService.Get<IAudioRecorder>().StartRecording(recordingName + extension, fpath);
            _isRecording = true;

            // Device.StartTimer repeats the callback for as long as it returns true.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (_isRecording == false)
                {
                    return false;
                }
                else
                {
                    if (timeCount <= -1)
                    {
                        DependencyService.Get<IAudioRecorder>().StopRecording();
                        Submit_Clicked();
                        return false;
                    }
                    else
                    {
                        TimerTxt = clock.AddSeconds(timeCount--).ToString("mm:ss");
                        return true;
                    }
                }
            });
        }

        /// <summary>
        /// Sets numberOfQuestions from the server question count and matches audio for each XML
        /// member. Any exception, such as an XML with fewer members, is caught here and skips
        /// SetupSpeakingQuestion.
        /// </summary>
        public void SortAudio()
        {
            try
            {
                numberOfQuestions = tempSpeakingResponse.questions.Count;
                for (int i = 0; i < numberOfQuestions; i++)
                {
                    GetAudio(i);
                }
                Console.WriteLine("Finished sorting audio");
                SetupSpeakingQuestion();
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: SortAudio" } });
            }
        }

        /// <summary>
        /// Matches XML member i against the server questions. If the member has a stimulus, its
        /// first mediaRef is compared with each question's first resource identifier; otherwise its
        /// contentItemName is compared with each question uuid. The first match adds one entry to
        /// each list and stops, and an unmatched member adds nothing, which is why
        /// DownloadAudioAsync caps its loop.
        /// </summary>
        public void GetAudio(int i)
        {
            for (int j = 0; j < numberOfQuestions; j++)
            {
                if (data.QScontentItemName[0].QSMember[i].stimulus != null)
                {
                    if (data.QScontentItemName[0].QSMember[i].stimulus[0].passage[0].para[0].mediaExhibit[0].mediaRef == tempSpeakingResponse.questions[j].resources[0].identifier)
                    {
                        audioUrls.Add(tempSpeakingResponse.questions[j].resources[0].url);//download
                        questionID.Add(tempSpeakingResponse.questions[j].id);
                        audioName.Add(tempSpeakingResponse.questions[j].uuid);
                        break;
                    }
                }
                else
                {
                    if (data.QScontentItemName[0].QSMember[i].contentItemName == tempSpeakingResponse.questions[j].uuid)
                    {
                        // In this branch the URL comes from the set-level resources at the same
                        // index j as the question, and only when that list is not empty.
                        if (tempSpeakingResponse.resources.Count > 0)
                        {
                            audioUrls.Add(tempSpeakingResponse.resources[j].url);//download
                            questionID.Add(tempSpeakingResponse.questions[j].id);
                            audioName.Add(tempSpeakingResponse.questions[j].uuid);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the instruction text from the top-level stimulus. A paragraph with a media
        /// exhibit becomes the fixed listen sentence, and other paragraphs go through the text
        /// builder. The activity type is then set before SpeakingPrompt, because the prompt depends
        /// on aType.
        /// </summary>
        public void SetupSpeakingQuestion()
        {
            var txtformat = new FormattedString();
            if (data.QScontentItemName[0].stimulus != null)
            {
                int stimNums = data.QScontentItemName[0].stimulus[0].passage[0].para.Length;
                for (int j = 0; j < stimNums; j++)
                {
                    if (data.QScontentItemName[0].stimulus[0].passage[0].para[j].mediaExhibit != null)
                    {
                        txtformat.Spans.Add(new Span { Text = "This activity requires you to Listen to the audio message and respond accordingly." });
                    }
                    else
                    {
                        txtformat = TextBuilder.XTB_TextOrElement(data.QScontentItemName[0].stimulus[0].passage[0].para[j], txtformat);
                    }
                }
            }
            else
            {
                txtformat.Spans.Add(new Span { Text = "This activity requires you to Listen to the audio message and respond accordingly." });
            }
            Console.WriteLine("Finished Sort Audio");
            LblInstructions = txtformat;

            activityType();

            SpeakingPrompt();
        }

        public void activityType()
        {
            // The presence of a top-level mediaCapture is the only test that separates the two
            // types.
            if (data.QScontentItemName[0].mediaCapture != null)
            {
                aType = "Type 2";
            }
            else
            {
                aType = "Type 1";
            }
        }

        /// <summary>
        /// Runs after each audio finishes playing. For Type 1 it loads that member's prep and
        /// record times, names the recording after its uuid, advances the index and shows the
        /// record button. For Type 2 it advances, then either counts down to the next audio or,
        /// after the last one, prepares a single recording.
        /// </summary>
        public void Current_MediaFinished(object sender, EventArgs e)
        {
            try
            {
                Console.WriteLine("----" + 3);
                if (aType == "Type 1")
                {
                    // These reads use audioIndex before it is incremented, so they belong to the
                    // audio that just finished.
                    prepTime = data.QScontentItemName[0].QSMember[audioIndex].mediaCapture[0].prepTime;
                    recordTime = data.QScontentItemName[0].QSMember[audioIndex].mediaCapture[0].recordTime;
                    recordingName = audioName[audioIndex];
                    audioIndex += 1;

                    StartTimer(sender, e);
                }
                else
                {
                    if (aType == "Type 2")
                    {
                        Console.WriteLine("----" + 4);
                        
                        audioIndex += 1;

                        if (audioUrls.Count > audioIndex)
                        {
                            Console.WriteLine("----" + 5);

                            // After the first of 3 audios, audioIndex is 1 and the text reads "1/3
                            // Listen to next audio in:".
                            DurationInstTxt = audioIndex + "/" + audioUrls.Count + " Listen to next audio in:";
                            DurationInstVis = true;
                            DurationVis = true;

                            var clock = new DateTime();
                            Time = 3;

                            try
                            {
                               
                                // Shows Time counting down from 3. Once Time drops below zero, the
                                // callback hides the countdown, plays the next file through
                                // PlayAudio_OnClicked and stops the timer by returning false.
                                Device.StartTimer(TimeSpan.FromSeconds(1), () =>
                                {
                                    if (Time > -1)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            DurationTxt = clock.AddSeconds(Time--).ToString("mm:ss");
                                        });

                                        return true;
                                    }
                                    Console.WriteLine("timer done");
                                    DurationInstVis = false;
                                    DurationVis = false;
                                    PlayAudio_OnClicked();
                                    return false;
                                });
                            }
                            catch (Exception ex)
                            {
                                Crashes.TrackError(ex);
                                Console.WriteLine("Error: " + ex.Message);
                            }
                        }
                        else
                        {
                            Console.WriteLine("----" + 6);
                            prepTime = data.QScontentItemName[0].mediaCapture[0].prepTime;
                            recordTime = data.QScontentItemName[0].mediaCapture[0].recordTime;
                            // One recording answers every Type 2 prompt, so it is named after the
                            // first question's uuid.
                            recordingName = audioName[0];

                            DurationInstVis = true;
                            DurationVis = true;

                            StartTimer(sender, e);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: Current_MediaFinished" } });
            }
        }

        /// <summary>
        /// Starts no timer itself. It sets the pre-record text, copies prepTime into Time and shows
        /// the record button.
        /// </summary>
        public void StartTimer(object sender, EventArgs e)
        {
            try
            {
                DurationInstTxt = "Get ready to Record your response!";
                DurationInstVis = true;
                DurationVis = false;
                Time = prepTime;
                RecordVis = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: StartTimer" } });
            }
        }
        #endregion

        #region Submit_Clicked
        /// <summary>
        /// Shows the uploading state and sends the current recording with testId "0", the question
        /// set's id and recordingName as uuid. The work runs on a thread-pool task.
        /// </summary>
        public async void Submit_Clicked()
        {
            try
            {
                FormattedString text = new FormattedString();
                text.Spans.Add(new Span { Text = "Uploading your answer please wait..." });
                uLabelText = text;

                UnderVis = false;
                UploadVis = true;

                var testId = "0";
                var questionSetId = tempSpeakingResponse.id;
                var uuid = recordingName;
                var ContentType = "audio/mpeg";

                await Task.Run(() => GetUploadBuckets(testId, uuid, ContentType, questionSetId));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: Submit_Clicked" } });
            }
        }

        /// <summary>
        /// Requests an upload URL for the recorded answer by sending its MD5. It then PUTs each
        /// returned resource's recording to its URL and reports the result through UploadQuestion.
        /// </summary>
        public async Task GetUploadBuckets(string testId, string uuid, string ContentType, string questionSetId)
        {
            try
            {
                // Resets the progress display before any network call, so stale values from the
                // last question are not shown.
                Progress = 0f;
                ProgressPercent = "";
                FileProgress = "";
                FileProgressVis = true;

                Console.WriteLine("-----" + 1);
                Console.WriteLine("-----" + aType);

                Console.WriteLine("-----" + fpath + audioName[0] + extension);

                // An anonymous object keeps its member names as written, so this serializes to
                // {"resources":[{"testId":..,"uuid":..,"questionSetId":..,"contentType":..,"md5Checksum":..}]}.
                var audio = new
                {
                    resources = new List<object> { }
                };

                // Only the recording just made is sent; the other prompts have no recording file.
                audio.resources.Add(new
                {
                    testId,
                    uuid,
                    questionSetId,
                    contentType = ContentType,
                    md5Checksum = FileUtil.CalculateMD5(fpath + uuid + extension)
                }
                );

                string JSONString = Newtonsoft.Json.JsonConvert.SerializeObject(audio);
                Console.WriteLine("-----" + JSONString);
                var content = new StringContent(JSONString, System.Text.Encoding.UTF8, "application/json");
                Console.WriteLine("-----" + 2);

                // QUESTION_SUBMIT_URL is filled with the lowercased test type from DownloadFile.
                string tempUrl = string.Format(UrlConstant.QUESTION_SUBMIT_URL, actOrigin.ToLower());

                serverResponse = await httpClientManager.uploadResponse(content, tempUrl);
                Console.WriteLine("-----" + 3);

                var responseContent = await serverResponse.Content.ReadAsStringAsync();

                // SnakeCaseNamingStrategy makes snake_case JSON keys bind to the entity's members.
                // Formatting.Indented affects only writing, not this read.
                var UploadResponse = JsonConvert.DeserializeObject<QuestionUploadEntity>(responseContent, new JsonSerializerSettings()
                {
                    ContractResolver = new DefaultContractResolver
                    {
                        NamingStrategy = new SnakeCaseNamingStrategy()
                    },
                    Formatting = Formatting.Indented
                });

                Console.WriteLine("-----" + 4);
                // A 1-based counter for the "Uploaded question n of m" text.
                int count = 0;
                foreach (UploadResources res in UploadResponse.resources)
                {
                    Console.WriteLine("response object");
                    Console.WriteLine(JsonConvert.SerializeObject(res));
                    Console.WriteLine("uuid: " + res.uuid);
                    // Each returned URL receives the recording named by its res.uuid.
                    var file = Path.Combine(fpath, res.uuid + extension);

                    Console.WriteLine("check to see what the file path is " + file);

                    // A missing file is only logged here. File.ReadAllBytes below then throws, and
                    // the catch shows the upload error.
                    if (!File.Exists(file))
                    {
                        Console.Out.WriteLine("File was not created");
                    }
                    Console.WriteLine("-----" + 5);
                    // A new client per file means the progress handler is attached once per upload
                    // and released when the client is disposed.
                    using (WebClient s3client = new WebClient())
                    {
                        count++;

                        Console.WriteLine("-----" + 6);
                        Console.WriteLine("-----" + 7);

                        totalUploadBytes = File.ReadAllBytes(file).Length;
                        s3client.UploadProgressChanged += new UploadProgressChangedEventHandler(UploadProgressChanged);
                        // Sends the raw file body with PUT to the URL the server returned for this
                        // resource.
                        await s3client.UploadFileTaskAsync(new Uri(res.url), "PUT", file);
                        FileProgress = "Uploaded question " + count + " of " + UploadResponse.resources.Count;
                    }

                    Console.WriteLine("check to see what the url is " + res.url);
                    Console.WriteLine("check to see what the file is " + file);
                }
                Console.WriteLine("-----" + 8);
                // Runs only after every returned resource has been uploaded.
                await Task.Run(() => UploadQuestion(UploadResponse));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: GetUploadBuckets" } });
                ShowUploadError();
            }
        }

        /// <summary>
        /// Sends the upload response back as scores by re-serializing it and replacing the text
        /// "resources" with "scores". That plain replace also changes the word wherever it appears
        /// inside values. After the post, it deletes the downloaded audio files and shows the
        /// completion state.
        /// </summary>
        public async Task UploadQuestion(QuestionUploadEntity uData)
        {
            try
            {
                Console.WriteLine("-----" + 9);
                string JSONStringData = Newtonsoft.Json.JsonConvert.SerializeObject(uData);
                JSONStringData = JSONStringData.Replace("resources", "scores");
                var userData = new StringContent(JSONStringData, System.Text.Encoding.UTF8, "application/json");

                string tempUrl = string.Format(UrlConstant.QUESTION_SETS_URL, actOrigin.ToLower());

                serverResponse = await Task.Run(async () => await httpClientManager.uploadResponse(userData, tempUrl));

                Console.WriteLine("upload done");
                // Only the downloaded mp3 files in destinations are deleted; recordings in fpath
                // are left in place.
                for (int i = 0; i < destinations.Count; i++)
                {
                    File.Delete(destinations[i]);
                }
                destinations.Clear();

                FormattedString text = new FormattedString();
                text.Spans.Add(new Span { Text = "Upload Complete!" });
                uLabelText = text;


                FileProgressVis = false;
                uNextButtonVis = true;
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: UploadQuestion" } });
                ShowUploadError();
            }
        }
        #endregion

        /// <summary>
        /// Resets the per-question state and downloads the next set for the same test type. The
        /// lists must be cleared because GetAudio and DownloadAudioAsync only append.
        /// </summary>
        public async void nextQuestion()
        {
            try
            {
                uNextButtonVis = false;
                aType = "";
                audioIndex = 0;
                destinations.Clear();
                audioUrls.Clear();
                questionID.Clear();
                audioName.Clear();

                switchView();

                UploadVis = false;
                AudioStartIsEn = true;

                OverVis = true;

                await DownloadFile(actOrigin);
            }
            catch(Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string> { { "File: SpeakingVM", "Method: nextQuestion" } });
            }
        }

        /// <summary>
        /// A page type used only to show the download error alert on the current main page.
        /// </summary>
        public class ErrorAlert : ContentPage
        {
            public async Task errorAlert(string origin)
            {
                // DisplayAlert returns true for "OK" and false for "Cancel", so only OK leaves the
                // page.
                if (await Application.Current.MainPage.DisplayAlert("There was an issue with the download", "Please try again later.", "OK", "Cancel"))
                {
                    // NavigationStack.Count - 1 is the index of the top page, so this removes the
                    // page currently shown.
                    App.NavigationPage.Navigation.RemovePage(App.NavigationPage.Navigation.NavigationStack[App.NavigationPage.Navigation.NavigationStack.Count - 1]);
                }
            }
        }
    }
}
