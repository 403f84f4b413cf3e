/*
 * Holds the shared view-model state for question screens: bindable text, visibility, color and
 * progress properties, plus handlers for audio playback, image zoom, switching between prompt and
 * response, and transfer progress. Each public property wraps a public field and raises
 * PropertyChanged through NotifyPropertyChanged only when the value changes. The field
 * initializers set the opening screen, with the prompt view selected and only the audio start
 * button showing. Recognizers built by TapController or TapControllerQP copy a tapped image into
 * ImageBoxStack and hide other regions until a second tap restores them. The audio handlers drive
 * the injected IAudioPlayerService and swap which audio controls are visible, and the progress
 * handlers turn byte counts into a fraction and a percent string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using Microsoft.AppCenter.Crashes;
using CyvaZa.Services;
using CyvaZa.util;
using Xamarin.Forms;

namespace CyvaZa.ViewModels
{
    /// <summary>
    /// Views bind to the property names passed to NotifyPropertyChanged, so renaming a property
    /// also means changing the string its setter passes.
    /// </summary>
    public class BaseQuestionVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Resolves the platform audio player once, at construction; each audio button handler
        /// calls this instance inside a try block that reports failures to Crashes.
        /// </summary>
        public BaseQuestionVM()
        {
            audioPlayer = DependencyService.Get<IAudioPlayerService>();
        }

        /// <summary>
        /// Setters pass their own name explicitly, so the CallerMemberName default is only used
        /// when the method is called with no argument from inside a member.
        /// </summary>
        public void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            try
            {
                // Before any view subscribes the event is null, and nothing is raised.
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception e)
            {
                // An exception from a subscribed handler is reported to App Center instead of
                // propagating into the setter that raised the change.
                Crashes.TrackError(e);
            }
        }
        public BindableStackLayout AnswerButtonList = new BindableStackLayout();
        /// <summary>
        /// Set true when a tap handler opens an enlarged image in ImageBoxStack and false when a
        /// tap closes it.
        /// </summary>
        public bool back;
        /// <summary>
        /// Scale that each opened or closed image is reset to, so every new zoom starts
        /// unmagnified.
        /// </summary>
        public readonly double MIN_Scale = 1.0;

        /// <summary>
        /// Prefix for the console message written when audio playback fails.
        /// </summary>
        public readonly string safeMsg = "A problem has occurred in the web site. ";
        public readonly WebClient wc = new WebClient();

        /// <summary>
        /// Pattern for all properties here: the setter returns early when the new value equals the
        /// stored one, so no PropertyChanged is raised. FormattedString values compare by
        /// reference, so assigning a new object always notifies.
        /// </summary>
        public FormattedString uLabelText { get { return ulabeltext; } set { if (ulabeltext == value) return; ulabeltext = value; NotifyPropertyChanged("uLabelText"); } }
        public bool UploadVis { get { return uploadvis; } set { if (uploadvis == value) return; uploadvis = value; NotifyPropertyChanged("UploadVis"); } }
        public bool uLabelVis { get { return ulabelvis; } set { if (ulabelvis == value) return; ulabelvis = value; NotifyPropertyChanged("uLabelVis"); } }
        public bool uNextButtonVis { get { return unextbutton; } set { if (unextbutton == value) return; unextbutton = value; NotifyPropertyChanged("uNextButtonVis"); } }
        /// <summary>Shows the upload failure with the Next button, so the student can go on.</summary>
        protected void ShowUploadError()
        {
            // The string converts implicitly to a new FormattedString, so the label gets a change
            // notification even when the message text is unchanged.
            uLabelText = "There was a server error. Please try again later.";
            uNextButtonVis = true;
        }
        public FormattedString LblInstructions { get { return lblinstructions; } set { if (lblinstructions == value) return; lblinstructions = value; NotifyPropertyChanged("LblInstructions"); } }


        public string _testtype;

        public FormattedString SpeakingPromptLabel { get { return speakingpromptlabel; } set { if (speakingpromptlabel == value) return; speakingpromptlabel = value; NotifyPropertyChanged("SpeakingPromptLabel"); } }

        /// <summary>
        /// Each new TextChangedEventArgs object differs by reference, so each assignment raises a
        /// notification.
        /// </summary>
        public TextChangedEventArgs EntryQuestionChanged { get { return entryquestionchanged; } set { if (entryquestionchanged == value) return; entryquestionchanged = value; NotifyPropertyChanged("EntryQuestionChanged"); } }


        public string QuestionProgressTxt { get { return questionprogresstxt; } set { if (questionprogresstxt == value) return; questionprogresstxt = value; NotifyPropertyChanged("QuestionProgressTxt"); } }
        public string QuestionHeaderTxt { get { return questionheadertxt; } set { if (questionheadertxt == value) return; questionheadertxt = value; NotifyPropertyChanged("QuestionHeaderTxt"); } }
        public FormattedString QuestionTxt { get { return questiontxt; } set { if (questiontxt == value) return; questiontxt = value; NotifyPropertyChanged("QuestionTxt"); } }
        public string EntryQuestionTxt { get { return entryquestiontxt; } set { if (entryquestiontxt == value) return; entryquestiontxt = value; NotifyPropertyChanged("EntryQuestionTxt"); } }
        public string NextQuestionButtonTxt { get { return nextquestionbuttontxt; } set { if (nextquestionbuttontxt == value) return; nextquestionbuttontxt = value; NotifyPropertyChanged("NextQuestionButtonTxt"); } }
        public string ChoiceMessageTxt { get { return choicemessagetxt; } set { if (choicemessagetxt == value) return; choicemessagetxt = value; NotifyPropertyChanged("ChoiceMessageTxt"); } }
        public string DurationInstTxt { get { return durationinsttxt; } set { if (durationinsttxt == value) return; durationinsttxt = value; NotifyPropertyChanged("DurationInstTxt"); } }
        public string TimerTxt { get { return timertxt; } set { if (timertxt == value) return; timertxt = value; NotifyPropertyChanged("TimerTxt"); } }
        public bool NextQuestionVis { get { return nextquestionvis; } set { if (nextquestionvis == value) return; nextquestionvis = value; NotifyPropertyChanged("NextQuestionVis"); } }
        public bool UnderVis { get { return undervis; } set { if (undervis == value) return; undervis = value; NotifyPropertyChanged("UnderVis"); } }
        public bool OverVis { get { return overvis; } set { if (overvis == value) return; overvis = value; NotifyPropertyChanged("OverVis"); } }
        public bool ImageBVis { get { return imagebvis; } set { if (imagebvis == value) return; imagebvis = value; NotifyPropertyChanged("ImageBVis"); } }
        public bool EntryQuestionVis { get { return entryquestionvis; } set { if (entryquestionvis == value) return; entryquestionvis = value; NotifyPropertyChanged("EntryQuestionVis"); } }
        public bool QuestionStackVis { get { return questionstackvis; } set { if (questionstackvis == value) return; questionstackvis = value; NotifyPropertyChanged("QuestionStackVis"); } }
        public bool AnswerStackVis { get { return answerstackvis; } set { if (answerstackvis == value) return; answerstackvis = value; NotifyPropertyChanged("AnswerStackVis"); } }
        public bool AudioStartVis { get { return audiostartvis; } set { if (audiostartvis == value) return; audiostartvis = value; NotifyPropertyChanged("AudioStartVis"); } }
        public bool ActEndVis { get { return actendvis; } set { if (actendvis == value) return; actendvis = value; NotifyPropertyChanged("ActEndVis"); } }
        public bool AudioResumeVis { get { return audioresumevis; } set { if (audioresumevis == value) return; audioresumevis = value; NotifyPropertyChanged("AudioResumeVis"); } }
        public bool AudioStopVis { get { return audiostopvis; } set { if (audiostopvis == value) return; audiostopvis = value; NotifyPropertyChanged("AudioStopVis"); } }
        public bool AudioPauseVis { get { return audiopausevis; } set { if (audiopausevis == value) return; audiopausevis = value; NotifyPropertyChanged("AudioPauseVis"); } }
        public bool AudioPlayerVis { get { return audioplayervis; } set { if (audioplayervis == value) return; audioplayervis = value; NotifyPropertyChanged("AudioPlayerVis"); } }
        public bool BottomControlVis { get { return bottomcontrolvis; } set { if (bottomcontrolvis == value) return; bottomcontrolvis = value; NotifyPropertyChanged("BottomControlVis"); } }
        public bool SpeakingPromptLabelVis { get { return speakingpromptlabelvis; } set { if (speakingpromptlabelvis == value) return; speakingpromptlabelvis = value; NotifyPropertyChanged("SpeakingPromptLabelVis"); } }
        public bool SubmitButtonEn { get { return submitbuttonen; } set { if (submitbuttonen == value) return; submitbuttonen = value; NotifyPropertyChanged("SubmitButtonEn"); } }
        public bool SubmitButtonVis { get { return submitbuttonvis; } set { if (submitbuttonvis == value) return; submitbuttonvis = value; NotifyPropertyChanged("SubmitButtonVis"); } }
        public bool ShortAnsFrameVis { get { return shortansframevis; } set { if (shortansframevis == value) return; shortansframevis = value; NotifyPropertyChanged("ShortAnsFrameVis"); } }
        public bool MultiChoiceFrameVis { get { return multichoiceframevis; } set { if (multichoiceframevis == value) return; multichoiceframevis = value; NotifyPropertyChanged("MultiChoiceFrameVis"); } }

        /// <summary>
        /// Colors compare by value, so setting the same color again raises nothing.
        /// </summary>
        public Color ChoiceMessageBGColor { get { return choicemessagebgcolor; } set { if (choicemessagebgcolor == value) return; choicemessagebgcolor = value; NotifyPropertyChanged("ChoiceMessageBGColor"); } }
        public Color WritingResponseBGColor { get { return writingresponsebgcolor; } set { if (writingresponsebgcolor == value) return; writingresponsebgcolor = value; NotifyPropertyChanged("WritingResponseBGColor"); } }
        /// <summary>
        /// VPromptBC also records which tab is selected: black means the prompt view is active and
        /// grey #979797 means the response view is. viewPromptButton and writingResponseButton test
        /// it before switching.
        /// </summary>
        public Color VPromptBC { get { return vpromtbc; } set { if (vpromtbc == value) return; vpromtbc = value; NotifyPropertyChanged("VPromptBC"); } }
        public Color WResponseBC { get { return wresponsebc; } set { if (wresponsebc == value) return; wresponsebc = value; NotifyPropertyChanged("WResponseBC"); } }


        /// <summary>
        /// Signature matches WebClient's download progress event. The progress is BytesReceived
        /// divided by totalBytes, rounded to two decimal places, so totalBytes must already hold
        /// the full download size.
        /// </summary>
        public void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // Example: 250000 of 1000000 bytes gives 0.25, so Progress becomes 0.25.
                float newPercent = (float)(Math.Round(e.BytesReceived / totalBytes, 2));
                Progress = newPercent;
                // Continuing the example, 0.25 times 100 gives 25, so ProgressPercent reads "25%".
                ProgressPercent = (newPercent * 100).ToString() + "%";
            }
            catch (Exception er)
            {
                Crashes.TrackError(er);
            }
        }

        /// <summary>
        /// Both progress handlers write this fraction, so it reflects whichever transfer reported
        /// last.
        /// </summary>
        public float Progress { get { return progress; } set { if (progress == value) return; progress = value; NotifyPropertyChanged("Progress"); } }
        public string ProgressPercent { get { return progressPercent; } set { if (progressPercent == value) return; progressPercent = value; NotifyPropertyChanged("ProgressPercent"); } }
        public string RedownloadTxt { get { return redownloadtxt; } set { if (redownloadtxt == value) return; redownloadtxt = value; NotifyPropertyChanged("RedownloadTxt"); } }
        public bool RedownloadVis { get { return redownloadvis; } set { if (redownloadvis == value) return; redownloadvis = value; NotifyPropertyChanged("RedownloadVis"); } }

        public Color ActivityLineColor { get { return activitylinecolor; } set { if (activitylinecolor == value) return; activitylinecolor = value; NotifyPropertyChanged("ActivityLineColor"); } }
        public Color PromptLineColor { get { return promptlinecolor; } set { if (promptlinecolor == value) return; promptlinecolor = value; NotifyPropertyChanged("PromptLineColor"); } }
        public bool CheckButtonVis { get { return checkbuttonvis; } set { if (checkbuttonvis == value) return; checkbuttonvis = value; NotifyPropertyChanged("CheckButtonVis"); } }
        public bool CheckButtonEn { get { return checkbuttonen; } set { if (checkbuttonen == value) return; checkbuttonen = value; NotifyPropertyChanged("CheckButtonEn"); } }
        public Color CheckButtonColor { get { return checkbuttoncolor; } set { if (checkbuttoncolor == value) return; checkbuttoncolor = value; NotifyPropertyChanged("CheckButtonColor"); } }
        /// <summary>
        /// Reads and writes the same nextquestionvis field as NextQuestionVis. Each of the two
        /// setters raises only its own property name.
        /// </summary>
        public bool NextQuestionButtonVis { get { return nextquestionvis; } set { if (nextquestionvis == value) return; nextquestionvis = value; NotifyPropertyChanged("NextQuestionButtonVis"); } }
        public bool NextButtonEn { get { return nextbuttonen; } set { if (nextbuttonen == value) return; nextbuttonen = value; NotifyPropertyChanged("NextButtonEn"); } }

        /// <summary>
        /// Signature matches WebClient's upload progress event. The bytes sent so far are stored in
        /// bytesSent and divided by totalUploadBytes, which must hold the upload size before
        /// sending starts.
        /// </summary>
        public void UploadProgressChanged(object sender, UploadProgressChangedEventArgs e)
        {
            try
            {
                bytesSent = e.BytesSent;
                // Example: 300000 of 1200000 bytes sent gives 0.25, shown as "25%".
                float newProgressPercent = (float)(Math.Round(bytesSent / totalUploadBytes, 2));
                Progress = newProgressPercent;
                ProgressPercent = (newProgressPercent * 100).ToString() + "%";
            }
            catch (Exception er)
            {
                Crashes.TrackError(er);

                var properties = new Dictionary<string, string>() { { "File: SpeakingVM", "Method: UploadProgressChanged" } };
                Crashes.TrackError(er, properties);
            }
        }

        /// <summary>
        /// The public fields below are the backing store for the properties above. Writing a field
        /// directly changes the value without raising PropertyChanged, so bound views keep showing
        /// the old value.
        /// </summary>
        public bool submitbuttonvis;
        public bool shortansframevis;
        public bool multichoiceframevis;

        /// <summary>
        /// Grey #979797 marks the unselected tab and blue #097ABE the selected one; these defaults
        /// select the prompt view, matching the state that switchView's else branch produces.
        /// </summary>
        public Color activitylinecolor = Color.FromHex("#979797");
        public Color promptlinecolor = Color.FromHex("#097ABE");
        public Color choicemessagebgcolor = Color.Transparent;

        public bool imagebvis;

        public string entryquestiontxt = "";
        public Color writingresponsebgcolor = Color.FromHex("#979797");
        public string choicemessagetxt = " ";
        public string durationinsttxt = "Get ready to Record your response!";

        /// <summary>
        /// A black prompt background together with the grey response border marks the prompt tab as
        /// selected from the start.
        /// </summary>
        public Color vpromtbc = Color.Black;
        public Color wresponsebc = Color.FromHex("#979797");

        public string timertxt = "00:00";

        public bool undervis;

        /// <summary>
        /// overvis and entryquestionvis start true, while undervis starts false.
        /// </summary>
        public bool overvis = true;
        public bool entryquestionvis = true;
        public bool nextquestionvis;
        /// <summary>
        /// Builds a new recognizer on each call. A tap while no image is enlarged copies the tapped
        /// image into ImageBoxStack and hides the question stack and bottom controls. A tap while
        /// an image is enlarged resets the tapped image's transform and shows those regions again.
        /// </summary>
        public TapGestureRecognizer TapController()
        {
            TapGestureRecognizer tapImage = new TapGestureRecognizer();
            tapImage.Tapped += (s, e) =>
            {
                // The sender is cast to Image, so this recognizer works only on Image views;
                // attaching it to any other view throws InvalidCastException.
                Image i = (Image)s;

                if (ImageBVis == false)
                {
                    back = true;
                    // Closing an image only hides the box and leaves its child in place, so this
                    // clear removes the copy left by the previous close before the new one is
                    // added.
                    ImageBoxStack.Children.Clear();
                    Image image = new Image();
                    image.Source = i.Source;
                    // The copy gets this same recognizer, so tapping the enlarged image runs this
                    // handler again with ImageBVis true and takes the closing branch.
                    image.GestureRecognizers.Add(tapImage);
                    // Zoom and pan on the copy are handled by recognizers that iControl supplies.
                    image.GestureRecognizers.Add(iControl.PinchController());
                    image.GestureRecognizers.Add(iControl.PanController());
                    // The copy starts at MIN_Scale with no offset and its anchor at the top-left
                    // corner (0,0), so each enlarged view starts from the same zoom state.
                    image.Scale = MIN_Scale;
                    image.TranslationX = image.TranslationY = 0;
                    image.AnchorX = image.AnchorY = 0;
                    image.HorizontalOptions = LayoutOptions.FillAndExpand;
                    image.VerticalOptions = LayoutOptions.FillAndExpand;
                    image.Aspect = Aspect.AspectFit;
                    ImageBoxStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                    ImageBoxStack.VerticalOptions = LayoutOptions.FillAndExpand;
                    ImageBoxStack.Children.Add(image);
                    QuestionStackVis = false;
                    BottomControlVis = false;
                    ImageBVis = true;
                }
                else
                {
                    // Normally i is the enlarged copy. Its scale, offset and anchor are reset, but
                    // it stays in ImageBoxStack until the next open clears it.
                    i.Scale = MIN_Scale;
                    i.TranslationX = i.TranslationY = 0;
                    i.AnchorX = i.AnchorY = 0;
                    QuestionStackVis = true;
                    BottomControlVis = true;
                    ImageBVis = false;
                    back = false;
                }
            };
            return tapImage;
        }
        /// <summary>
        /// Same toggle as TapController, except that it hides and restores AudioPlayerVis instead
        /// of QuestionStackVis and leaves the question stack unchanged.
        /// </summary>
        public TapGestureRecognizer TapControllerQP()
        {
            TapGestureRecognizer tapImage = new TapGestureRecognizer();
            tapImage.Tapped += (s, e) =>
            {
                Image i = (Image)s;

                if (ImageBVis == false)
                {
                    back = true;
                    ImageBoxStack.Children.Clear();
                    Image image = new Image();
                    image.Source = i.Source;
                    image.GestureRecognizers.Add(tapImage);
                    image.GestureRecognizers.Add(iControl.PinchController());
                    image.GestureRecognizers.Add(iControl.PanController());
                    image.Scale = MIN_Scale;
                    image.TranslationX = image.TranslationY = 0;
                    image.AnchorX = image.AnchorY = 0;
                    image.HorizontalOptions = LayoutOptions.FillAndExpand;
                    image.VerticalOptions = LayoutOptions.FillAndExpand;
                    image.Aspect = Aspect.AspectFit;
                    ImageBoxStack.HorizontalOptions = LayoutOptions.FillAndExpand;
                    ImageBoxStack.VerticalOptions = LayoutOptions.FillAndExpand;
                    ImageBoxStack.Children.Add(image);
                    AudioPlayerVis = false;
                    BottomControlVis = false;
                    ImageBVis = true;
                }
                else
                {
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
        /// Starts playing the file path held in destination, which must be set beforehand. On
        /// success only Pause and Stop are offered. On failure the buttons keep their state, and
        /// the error goes to Crashes and to the console.
        /// </summary>
        public void PlayAudio_OnClicked()
        {
            try
            {
                audioPlayer.Play(destination);
                AudioStartVis = false;
                AudioPauseVis = true;
                AudioStopVis = true;
            }
            catch (Exception er)
            {
                Crashes.TrackError(er);

                System.Console.WriteLine(safeMsg + er.Message);
            }

        }
        public IAudioPlayerService audioPlayer;

        /// <summary>
        /// Returns the audio controls to their starting state, in which only the start button is
        /// visible.
        /// </summary>
        public void StopButton_OnClicked()
        {
            try
            {
                audioPlayer.Stop();
                AudioStopVis = false;
                AudioResumeVis = false;
                AudioPauseVis = false;
                AudioStartVis = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// Pauses playback and swaps the Pause button for Resume; Stop stays visible.
        /// </summary>
        public void PawsButton_OnClicked()
        {
            try
            {
                audioPlayer.Pause();
                AudioResumeVis = true;
                AudioPauseVis = false;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        public void ResumeButton_OnClicked()
        {
            try
            {
                // Calls the parameterless Play, whereas PlayAudio_OnClicked passes destination.
                audioPlayer.Play();
                AudioResumeVis = false;
                AudioPauseVis = true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        /// <summary>
        /// Handles the prompt tab. It switches only when VPromptBC is grey, meaning the response
        /// view is active, so tapping the tab that is already selected does nothing.
        /// </summary>
        public void viewPromptButton()
        {
            if (VPromptBC == Color.FromHex("#979797"))
            {
                switchView();
            }
        }
        /// <summary>
        /// Handles the response tab. It switches only when VPromptBC is black, meaning the prompt
        /// view is active.
        /// </summary>
        public void writingResponseButton()
        {
            if (VPromptBC == Color.Black)
            {
                switchView();
            }
        }

        /// <summary>
        /// Chooses the direction from QuestionStackVis and then moves the black background and the
        /// blue underline to the newly selected tab. Example: from the starting state, with
        /// QuestionStackVis true and VPromptBC black, a call sets VPromptBC grey and
        /// WritingResponseBGColor black, hides the question stack and shows the answer stack.
        /// </summary>
        public void switchView()
        {
            if (QuestionStackVis)
            {
                VPromptBC = Color.FromHex("#979797");
                WritingResponseBGColor = Color.Black;
                PromptLineColor = Color.FromHex("#979797");
                ActivityLineColor = Color.FromHex("#097ABE");
                QuestionStackVis = false;
                AnswerStackVis = true;
            }
            else
            {
                VPromptBC = Color.Black;
                WritingResponseBGColor = Color.FromHex("#979797");
                PromptLineColor = Color.FromHex("#097ABE");
                ActivityLineColor = Color.FromHex("#979797");
                QuestionStackVis = true;
                AnswerStackVis = false;
            }
        }


        public BindableStackLayout DoneFrame = new BindableStackLayout();
        public bool checkbuttonvis = true;
        public bool checkbuttonen;
        public bool redownloadvis;
        public bool bottomcontrolvis = true;
        public Color checkbuttoncolor = Color.FromHex("#509DCB");
        public string redownloadtxt;
        /// <summary>
        /// Supplies the pinch and pan recognizers added to each enlarged image.
        /// </summary>
        public ImageControl iControl = new ImageControl();
        public bool speakingpromptlabelvis = false;
        public BindableStackLayout ImageStack = new BindableStackLayout();
        /// <summary>
        /// Both tap handlers clear this layout and add the enlarged image copy to it.
        /// </summary>
        public BindableStackLayout ImageBoxStack = new BindableStackLayout();
        public BindableStackLayout InstructionsImageStack = new BindableStackLayout();
        public FormattedString lblinstructions = new FormattedString();

        public FormattedString questiontxt = new FormattedString();
        public FormattedString speakingpromptlabel = new FormattedString();
        public bool submitbuttonen = true;
        public string questionheadertxt = "";
        public string nextquestionbuttontxt = "Next Question";
        /// <summary>
        /// Starting value of QuestionProgressTxt until a screen assigns its own.
        /// </summary>
        public string questionprogresstxt = "3/3";
        public bool ulabelvis = true;
        public FormattedString ulabeltext = new FormattedString();
        public bool uploadvis;

        public float progress;
        public string progressPercent;
        /// <summary>
        /// Audio control defaults: only the start button is visible, the same state that
        /// StopButton_OnClicked restores.
        /// </summary>
        public bool audiostartvis = true, audiostopvis, audiopausevis, audioresumevis;
        public bool audioplayervis = true;
        public bool actendvis;
        public bool questionstackvis = true;
        public bool answerstackvis;



        public UserInfo user;



        public bool SecondDownload = false;



        public TextChangedEventArgs entryquestionchanged;
        public int questionStart;
        public int numberOfQuestions = 0;
        /// <summary>
        /// Last BytesSent value reported by the upload progress event, used as the numerator of the
        /// upload fraction.
        /// </summary>
        public float bytesSent;

        public bool unextbutton;
        public bool nextbuttonen = false;
        /// <summary>
        /// File path that PlayAudio_OnClicked passes to the audio player; it must be set before the
        /// start button is used.
        /// </summary>
        public string destination;

        public int numberoftimes = 0;

        public bool _isStopped = true;




        public string audioUrl = "";
        /// <summary>
        /// Divisor in ProgressChanged; it must hold the total download size before the download
        /// reports progress.
        /// </summary>
        public float totalBytes;
        /// <summary>
        /// Divisor in UploadProgressChanged; it must hold the total upload size before sending
        /// begins.
        /// </summary>
        public float totalUploadBytes;
    }
}
