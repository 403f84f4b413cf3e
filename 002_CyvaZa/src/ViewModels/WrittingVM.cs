/*
 * Runs a writing activity: it fetches a question descriptor for a test type, downloads the XML
 * that descriptor points to, and builds the formatted prompt, the instructions and tappable images
 * that the view binds to. While the learner types, a word count label is kept up to date.
 * Submitting writes the answer to a file under the Personal folder, posts its MD5 and the question
 * ids to the submit URL, passes the reply to uploadS3Resources, and then posts that result to the
 * question-sets URL. DownloadFile must finish before Submit, since the file name, uuid and
 * question set id all come from the descriptor it stores. Most steps catch their errors, report
 * them to App Center and do not rethrow.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.util;
using CyvaZa.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CyvaZa.ViewModels
{
    public class WrittingVM : BaseQuestionVM
    {
        public WrittingVM()
        {
        }
        /// <summary>
        /// Base folder for the answer file that WriteText creates and GetUploadBuckets later reads
        /// back.
        /// </summary>
        readonly string rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        /// <summary>
        /// Folder that receives the downloaded activity XML; it is overwritten on every download.
        /// </summary>
        readonly string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        readonly string folderName = "writingResponse";

        /// <summary>
        /// Returns the parsed activity, or the previous value of data (null on first use) if any
        /// step fails, because exceptions thrown inside Task.Run surface at the await and are
        /// caught below. When it succeeds, WritingActivity has already filled the bound properties
        /// before this returns.
        /// </summary>
        public async Task<RWLS_QA> DownloadFile(string type)
        {
            try
            {
                await Task.Run(async () =>
                {
                    string fileDestination = Path.Combine(this.folderPath, "writing.xml");
                    // Kept so that nextQuestion and the upload URLs reuse the same test type.
                    actOrigin = type;
                    // The descriptor holds the XML location (filepath), the question set id and
                    // the questions with their uuids and image resources; Submit and
                    // WritingActivity read it later.
                    TempWritingResponse = await this.httpClientManager.DownloadFile(
                        string.Format(UrlConstant.STUDY_NEXT_URL, type.ToLower(), "writing")) ;
                    // A first request to the file is opened and closed only so that its
                    // Content-Length header can be read into totalBytes.
                    wc.OpenRead(new Uri(TempWritingResponse.filepath)).Close();
                    totalBytes = float.Parse(wc.ResponseHeaders["Content-Length"]);
                    wc.DownloadProgressChanged += ProgressChanged;
                    await wc.DownloadFileTaskAsync(new Uri(TempWritingResponse.filepath), fileDestination);
                    // The downloaded file is read back as a string and parsed into the activity
                    // structure.
                    string dataString = File.ReadAllText(fileDestination);
                    this.data = await this.httpClientManager.ReadXMLFromFile(dataString);
                    await WritingActivity();
                });
            }
            catch (Exception error)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(error);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(error, new Dictionary<string, string> { { "File: WritingVM", "Method: DownloadFileIELTS" } });

            }
            Console.Out.WriteLine("+++++++++++---++--++--++--++2" + data?.QScontentItemName[0]?.ToString());
            return data;
        }
        /// <summary>
        /// Starts the download and waits at most 10 minutes for it: 1000 × 10 × 60 = 600,000 ms.
        /// </summary>
        public async Task TimedDownload(string testtype)
        {
            actOrigin = testtype;
            var timerInMin = 10;
            int MaxTimeout = 1000 * timerInMin * 60;
            var downloadTask = DownloadFile(actOrigin);

            // WhenAny returns whichever task ends first; if the delay wins, CancelAsync is called,
            // and the download task is not awaited after that.
            if (await Task.WhenAny(downloadTask, Task.Delay(MaxTimeout)) == downloadTask)
                Console.WriteLine("the Download was completed successfully.");
            else
                wc.CancelAsync();
        }
        public RWLS_QA data;
        /// <summary>
        /// Walks the parsed XML along the first element at every level (content item, member, essay
        /// question, topic, stimulus), so it handles one question per activity. A missing level
        /// throws, and the exception is logged by the catch.
        /// </summary>
        public async Task WritingActivity()
        {
            // The user is fetched before the try, so a failure here is not caught by this method.
            this.user = ((App)Xamarin.Forms.Application.Current).GetUser().Result;
            try
                {
                    FormattedString actTxt = new FormattedString();
                    FormattedString actIns = new FormattedString();

                    // If the stimulus wraps its paragraphs in a passage, the paragraphs are read
                    // from the first passage; otherwise they are read directly from the stimulus.
                    // Each paragraph is appended to the same FormattedString.
                    if (data.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0].passageB != null){
                        for (int i = 0, j = data.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0].passageB[0].para.Length; i < j; i++)                    
                            actTxt = TextBuilder.XTB_TextOrElement(data.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0].passageB[0].para[i], actTxt);
                    }else{
                        for (int i = 0, j = data.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0].para.Length; i < j; i++)                    
                            actTxt = TextBuilder.XTB_TextOrElement(data.QScontentItemName[0].QSMember[0].essayQuestion[0].essayTopic[0].stimulusB[0].para[i], actTxt);
                    }
               
                    // Instructions are optional; QuestionVis tells the view whether to show them,
                    // and ActIns stays empty when there is no question stem.
                    if (data.QScontentItemName[0].QSMember[0].questionStem != null)
                    {
                        QuestionVis = true;
                        for (int i = 0, j = data.QScontentItemName[0].QSMember[0].questionStem[0].para.Length; i < j; i++)
                            actIns = TextBuilder.XTB_TextOrElement(data.QScontentItemName[0].QSMember[0].questionStem[0].para[i], actIns);
                    }
                    else
                    {
                        QuestionVis = false;
                    }
                    ActIns =  actIns;
                    ActTxt = actTxt;

                    // The stack is cleared once, before the images of this task are queued.
                    Device.BeginInvokeOnMainThread(() => this.ImageStack.Children.Clear());
                    // Each resource of each question in the descriptor becomes one spinner plus
                    // one image, added in order. imageObject is declared inside the loop, so each
                    // tap handler keeps its own resource.
                    for (int i = 0; i < TempWritingResponse.questions.Count; i++)           
                    {
                        for (int j = 0; j < TempWritingResponse.questions[i].resources.Count; j++)   
                        {
                            RWLS_Entity_Resources imageObject = TempWritingResponse.questions[i].resources[j];
                            // Only the ImageSource is created off the main thread; the Image view
                            // itself is built in the main-thread callback below.
                            tempImageSrc = await Task.Factory.StartNew(() =>
                            {                
                                return ImageSource.FromUri(new Uri(imageObject.url));
                            });
                            // Views may only be changed on the main thread. The source is copied
                            // first, since the field may hold the next resource's when this runs.
                            var imageSrc = tempImageSrc;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Image qImage = new Image();
                                TapGestureRecognizer tgrImage = new TapGestureRecognizer();
                                ActivityIndicator loader = new ActivityIndicator()
                                {
                                    Color = Color.Black
                                };
                                // The spinner is bound to the image's IsLoading, so it runs only
                                // while that image is loading.
                                loader.SetBinding(ActivityIndicator.IsRunningProperty, "IsLoading");
                                loader.BindingContext = qImage;
                                this.ImageStack.Children.Add(loader);
                                this.ImageStack.Children.Add(qImage);
                                qImage.Source = imageSrc;
                                tgrImage.Tapped += async (object _, EventArgs __) => {
                                    // Tapping an image opens ImagePage as a modal page with that
                                    // resource's url and identifier.
                                    await App.NavigationPage.Navigation.PushModalAsync(new ImagePage(imageObject.url, imageObject.identifier));
                                };
                                qImage.GestureRecognizers.Add(tgrImage);
                        });
                        }
                    }
                    // These two flags switch only after the content is built; if an exception is
                    // thrown, they keep their earlier values.
                    OverVis = false;
                    UnderVis = true;
                }catch (Exception writingError)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(writingError);
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(writingError, new Dictionary<string, string> { { "File: WritingVM", "Method: WritingActivity" } });
                }
        }
        private Boolean _questionvis = true;
        public Boolean QuestionVis
        {
            get => _questionvis;
            set
            {
                if (_questionvis == value)
                    return;
                _questionvis = value;
                NotifyPropertyChanged(nameof(QuestionVis));
            }
        }
        /// <summary>
        /// Last entry text that was captured; Submit uses it to decide whether there is anything to
        /// send, and its starting value "" counts as empty.
        /// </summary>
        string text = "";
        /// <summary>
        /// Handler for the answer editor. It updates the word count from the new text on every
        /// change.
        /// </summary>
        public void txtEntry_TextChanged(object sender, TextChangedEventArgs e)
        {            
            try
            {
                if (TxtEntryTxt != this.TxtEntryTxt)
                {
                    TxtEntryTxt = text;
                    Console.WriteLine(text);
                }
                else
                {
                    text = TxtEntryTxt;
                }
                // Whitespace is removed only to test for a non-blank entry. The trimmed text is
                // then split on whitespace runs, e.g. "  hi   there\n" gives ["hi", "there"] and
                // "Word Count: 2"; without Trim, leading whitespace would add an empty first
                // element.
                if (Regex.Replace(e.NewTextValue, @"\s+", "").Length>0)
                    {
                        this.editorWords = Regex.Split(e.NewTextValue.Trim(), @"\s+");
                        WordCountLblTxt = "Word Count: " + editorWords.Length.ToString();
                    }
                    else
                    {
                       WordCountLblTxt = "Word Count: " + 0;
                    }               
            }
            catch (Exception textchanged)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(textchanged);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(textchanged, new Dictionary<string, string> { { "File: WritingVM", "Method: txtEntry_TextChanged" } });
            }             
        }
        /// <summary>
        /// Resets the entry, the progress and the visibility flags, then loads the next activity
        /// for the same test type. Because the method is async void, callers cannot await it, and
        /// its errors are only logged.
        /// </summary>
        public async void nextQuestion()
        {
            try
            {
                this.TxtEntryTxt = string.Empty;
                this.uNextButtonVis = false;
                this.switchView();
                this.UploadVis = false;
                this.OverVis = true;
                questionStart = 0;
                this.Progress = 0;
                this.ProgressPercent = "0%";
                await this.DownloadFile(actOrigin);
            }catch (Exception nextQuestionError)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(nextQuestionError);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(nextQuestionError, new Dictionary<string, string> { { "File: WritingVM", "Method: nextQuestion" } });
            }
        }
        private string _txtEntryTxt;
        private string _wordCountLblTxt = "Word Count: 0";
        private FormattedString _actTxt = new FormattedString();
        private string _submitActTxt = "Loading Activity...";
        private FormattedString _actIns= new FormattedString();
        /// <summary>
        /// Words from the last non-blank entry, used only to produce the count.
        /// </summary>
        private string[] editorWords;
        private Boolean _promtvis = true;
        private Boolean enderlayvis = false;
        private Boolean txtentryvis = false;
        private Boolean _bcvis = true;
        private Boolean _back = false;
        public string TxtEntryTxt
        {
            get => _txtEntryTxt;
            set
            {
                if (_txtEntryTxt == value)
                    return;
                _txtEntryTxt = value;
                NotifyPropertyChanged(nameof(TxtEntryTxt));
            }
        }
        public string WordCountLblTxt
        {
            get => _wordCountLblTxt;
            set
            {
                if (_wordCountLblTxt == value)
                    return;
                _wordCountLblTxt = value;
                NotifyPropertyChanged(nameof(WordCountLblTxt));
            }
        }
        public FormattedString ActTxt
        {
            get => _actTxt;
            set
            {
                if (_actTxt == value)
                    return;
                _actTxt = value;
                NotifyPropertyChanged(nameof(ActTxt));
            }
        }
        public string SubmitActTxt
        {
            get => _submitActTxt;
            set
            {
                if (_submitActTxt == value)
                    return;
                _submitActTxt = value;
                NotifyPropertyChanged(nameof(SubmitActTxt));
            }
        }
        public FormattedString ActIns
        {
            get => _actIns;
            set
            {
                if (_actIns == value)
                    return;
                _actIns = value;
                NotifyPropertyChanged(nameof(ActIns));
            }
        }
        public Boolean PromtVis
        {
            get => _promtvis;
            set
            {
                if (_promtvis == value)
                    return;
                _promtvis = value;
                NotifyPropertyChanged(nameof(PromtVis));
            }
        }
        public Boolean EnderLayVis
        {
            get => enderlayvis;
            set
            {
                if (enderlayvis == value)
                    return;
                enderlayvis = value;
                NotifyPropertyChanged(nameof(EnderLayVis));
            }
        }
        public Boolean TxtEntryVis
        {
            get => txtentryvis;
            set
            {
                if (txtentryvis == value)
                    return;
                txtentryvis = value;
                NotifyPropertyChanged(nameof(TxtEntryVis));
            }
        }
        public Boolean BCVis
        {
            get => _bcvis;
            set
            {
                if (_bcvis == value)
                    return;
                _bcvis = value;
                NotifyPropertyChanged(nameof(BCVis));
            }
        }
        public Boolean Back
        {
            get => _back;
            set
            {
                if (_back == value)
                    return;
                _back = value;
                NotifyPropertyChanged(nameof(Back));
            }
        }
        private string filePath;
        private async Task WriteCurrentText()
        {
            await WriteText(this.text);
        }
        /// <summary>
        /// Empty text is skipped and produces no file. FileMode.Create replaces any earlier file of
        /// the same name, so the file holds only the latest answer. Errors are logged, and the
        /// later MD5 step then works on whatever file is present.
        /// </summary>
        public async Task WriteText(string text)
        {
            if (text != string.Empty)
            {
                try
                {
                    // filePath is set only here, and GetUploadBuckets builds its MD5 path from it,
                    // so this method has to run first.
                    filePath = Path.Combine(rootFolder, folderName + "/");
                    Directory.CreateDirectory(filePath);
                    string file = filePath + "/" + fileName;
                    byte[] buffer = Encoding.UTF8.GetBytes(text);
                    using (var streamToWrite = File.Open(file, FileMode.Create))
                    {
                        streamToWrite.Position = streamToWrite.Length;
                        if (streamToWrite.CanWrite)
                        {
                            await streamToWrite.WriteAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
                        }                        
                    }
                    Console.WriteLine(file);
                }catch(Exception ex)
                {
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                    Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "File: WritingVM", "Method: WriteText" } });
                }
            }
        }
        /// <summary>
        /// Default name; Submit replaces it with the first question's uuid plus ".txt" before
        /// anything is written.
        /// </summary>
        private string fileName="wTest.txt";
        /// <summary>
        /// Sends {"resources":[{testId, uuid, questionSetId, contentType, md5Checksum}]} to the
        /// submit URL for the current test type. The reply and the answer folder go to
        /// uploadS3Resources, and its result is passed on to UploadQuestion. Any failure shows the
        /// upload error.
        /// </summary>
        public async Task GetUploadBuckets(string testId,string uuid,string ContentType,string questionSetId)
        {
            try {
                // The checksum is computed from the file that WriteText saved, using the same
                // folder and name.
                string md5 = FileUtil.CalculateMD5(filePath + "/" + fileName);
                var request = new { resources = new List<object>() };
                var resourceReq = new { testId, uuid, questionSetId, contentType = ContentType, md5Checksum = md5 };
                request.resources.Add(resourceReq);
                var userData = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
                string url = string.Format(UrlConstant.QUESTION_SUBMIT_URL, actOrigin.ToLower());
                serverResponse = await this.httpClientManager.uploadResponse(userData, url);
                Console.WriteLine("serverResponse:" + serverResponse?.ToString());
                QuestionUploadEntity uploadurl = await this.httpClientManager.uploadS3Resources(filePath, serverResponse);
                await Task.Run(() => UploadQuestion(uploadurl));
            }
            catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "File: WritingVM", "Method: GetUploadBuckets" } });
                ShowUploadError();
            }
        }
        /// <summary>
        /// Posts the upload result to the question-sets URL and, on success, shows "Upload
        /// Complete!" and the next button.
        /// </summary>
        public async Task UploadQuestion(QuestionUploadEntity uploadurl)
        {
            try {
                string data = Newtonsoft.Json.JsonConvert.SerializeObject(uploadurl);
                Console.WriteLine(data);
                // Replace works on the whole JSON text, so every occurrence of "resources",
                // including any inside values, becomes "scores".
                data = data.Replace("resources", "scores");
                Console.WriteLine(data);

                var userData = new StringContent(data, Encoding.UTF8, "application/json");
                string tempUrl = string.Format(UrlConstant.QUESTION_SETS_URL, actOrigin.ToLower());
                var task = Task.Run<HttpResponseMessage>(async () => await httpClientManager.uploadResponse(userData, tempUrl));
                task.Wait();
                serverResponse = await task;

                Console.WriteLine("serverresponse:" + serverResponse?.ToString());
                FormattedString tempfs = new FormattedString();
                tempfs.Spans.Add(new Span() { Text = "Upload Complete!" });
                uLabelText = tempfs;
                uNextButtonVis = true;
            }catch (Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> { { "File: WritingVM", "Method: UploadQuestion" } });
                ShowUploadError();
            }
        }
        /// <summary>
        /// Descriptor from the latest download; Submit takes its id and its first question's uuid.
        /// </summary>
        private RWLS_Entity TempWritingResponse = new RWLS_Entity();
        private string actOrigin = "";
        public HttpClientManager httpClientManager = new HttpClientManager();
        /// <summary>
        /// Shared between the background image task and the main-thread callback, which is why
        /// WritingActivity copies it before use.
        /// </summary>
        Xamarin.Forms.ImageSource tempImageSrc;
        public XmlTextBuilder TextBuilder = new XmlTextBuilder();
        private HttpResponseMessage serverResponse;
        /// <summary>
        /// Asks for confirmation only when some entry text has been captured; otherwise it shows an
        /// "Entry Empty" alert.
        /// </summary>
        public async Task Submit()
        {
            try
            {
                if (text != string.Empty)
                {
                    var success = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Submit?", "Would you like to submit \n your writing activity?","Yes", "Cancel");
                    if (success)
                    {
                        try
                        {
                            FormattedString uploadText = new FormattedString();
                            uploadText.Spans.Add(new Span() { Text = "Uploading your answer please wait..." });
                            this.uLabelText = uploadText;
                            this.UnderVis = false;
                            this.UploadVis = true;
                            // One answer file per question, named by the first question's uuid.
                            fileName = TempWritingResponse.questions[0].uuid + ".txt";
                            await Task.Run(() => this.WriteText(text));
                        }
                        catch (Exception error)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(error);
                        }

                        // This block is separate from the write block, so the upload is still
                        // attempted after a failed write, with any failure reported through
                        // GetUploadBuckets.
                        try
                        {
                            // The test id is fixed at "0" and the answer is sent as plain text.
                            string testId = "0";
                            string questionSetId = this.TempWritingResponse.id;
                            string uuid = this.TempWritingResponse.questions[0].uuid;
                            string ContentType = "text/plain";
                            await Task.Run(() => this.GetUploadBuckets(testId, uuid, ContentType, questionSetId));
                        }
                        catch (Exception error)
                        {
                            Microsoft.AppCenter.Crashes.Crashes.TrackError(error);
                        }
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Entry Empty", "OK");
                }          
            }
            catch (Exception errorBtn)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(errorBtn);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(errorBtn, new Dictionary<string, string> { { "File: WritingVM", "Method: Submit" } });
            }
        }
    }
}
