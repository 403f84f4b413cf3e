/*
 * Shows one message thread as chat bubbles built in code, not in XAML templates. Each time the
 * page appears, and after a text or file is sent, the view model reloads the thread with
 * GetMessages. SetupMessages then rebuilds MessageStack from VM.Messages. The page owns one
 * MessagingVM, which also serves as its binding context, so bound controls and the code here read
 * the same state. Errors are reported to App Center Crashes and are not shown to the user.
 */
namespace CyvaZa.Views {
    using System;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class ChatPage : global::CyvaZa.Views.Base.ContentPageBase {
        /// <summary>
        /// Thread id passed to every GetMessages and SendFile call on this page.
        /// </summary>
        public int MessageID;
        
        public string TutorName;
        
        /// <summary>
        /// Created with the page and never replaced, so the binding context and the Messages list
        /// that SetupMessages reads always belong to the same instance.
        /// </summary>
        private readonly CyvaZa.ViewModels.MessagingVM VM = new CyvaZa.ViewModels.MessagingVM();
        
        public ChatPage(int messageid, string tutorName) {
            this.InitializeComponent();
            this.BindingContext = this.VM;
            this.MessageID = messageid;
            this.TutorName = this.TutorName = tutorName;
            this.Title = this.TutorName;
        }
        
        /// <summary>
        /// The loading indicator stays on from before the fetch until the finally block, so it also
        /// stops when the fetch or the layout throws.
        /// </summary>
        protected override async void OnAppearing() {
            base.OnAppearing();
            this.IsMessagesLoadingIndicator.IsRunning = true;
            try  {
                await this.VM.GetMessages(this.MessageID);
                this.SetupMessages();
                // The loading page service is hidden here only if it reports that it is still
                // loading, so reappearing without one open does nothing.
                if (Xamarin.Forms.DependencyService.Get<global::CyvaZa.Services.ILodingPageService>().IsLoading) {
                    Xamarin.Forms.DependencyService.Get<global::CyvaZa.Services.ILodingPageService>().HideLoadingPage();
                }
                // Scrolls to the Y of the last bubble or timestamp without animation, so the
                // newest message is in view.
                await this.MessageScrollView.ScrollToAsync(0, global::System.Linq.Enumerable.LastOrDefault(this.MessageStack.Children).Y, false);
            }
            catch (Exception e) {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new global::System.Collections.Generic.Dictionary<string, string> {
                        {
                            "File: MessageThread",
                            "Method: SetupMessages"}});
            }
            finally {
                this.IsMessagesLoadingIndicator.IsRunning = false;
            }
        }
        
        /// <summary>
        /// A cancelled picker returns null, which ends the handler before anything is sent.
        /// </summary>
        async private void OnAttachClicked(object sender, System.EventArgs e) {
            System.Console.WriteLine("Attach clicked");
            var file = await Plugin.FilePicker.CrossFilePicker.Current.PickFile();
            if (file == null) {
                return;
            }
            // The thread is fetched again after the upload so the new attachment comes from the
            // server list and is not added locally.
            await VM.SendFile(file.FilePath, file.FileName, MessageID);
            await this.VM.GetMessages(this.MessageID);
            this.MessageStack.Children.Clear();
            this.SetupMessages();
        }
        
        /// <summary>
        /// Every call starts from an empty stack, so calling it repeatedly never duplicates
        /// bubbles. Each message adds a text bubble, an attachment bubble or both, then always a
        /// timestamp, so one message yields two or three children. Any exception ends the loop and
        /// leaves only the children built so far.
        /// </summary>
        private void SetupMessages() {
            try {
                this.MessageStack.Children.Clear();
                for (int i = 0; i < this.VM.Messages.Count; i++) {
                    // These defaults give left-aligned gray bubbles with a 30 unit gap on the
                    // right. A SenderType of "0" mirrors the alignment and the margins and changes
                    // the colours.
                    Color color = Color.LightGray;
                    Color fontColor = Color.Black;
                    LayoutOptions opt = LayoutOptions.StartAndExpand;
                    Thickness marg = new Thickness(5, 0, 30, 0);
                    if (this.VM.Messages[i].SenderType == "0") {
                        System.Console.WriteLine("From Student");
                        color = Color.FromHex("097ABE");
                        fontColor = Color.White;
                        opt = LayoutOptions.EndAndExpand;
                        marg = new Thickness(30, 0, 5, 0);
                    }
                    // A text bubble is made only when LastMessage has non-whitespace content, so a
                    // message with only an attachment shows no empty bubble.
                    if (this.VM.Messages[i].LastMessage != null && this.VM.Messages[i].LastMessage.Trim() != string.Empty && this.VM.Messages[i].LastMessage != string.Empty) {
                        Frame textBubble = new Frame {
                            BorderColor = Color.Transparent,
                            CornerRadius = 10f,
                            HasShadow = false,
                            MinimumHeightRequest = 15,
                            Padding = new Thickness(10, 5)
                        };
                        Label messageLabel = new Label {
                            Text = this.VM.Messages[i].LastMessage,
                            BackgroundColor = Color.Transparent,
                        };
                        textBubble.BackgroundColor = color;
                        messageLabel.TextColor = fontColor;
                        textBubble.HorizontalOptions = opt;
                        textBubble.Margin = marg;
                        textBubble.Content = messageLabel;
                        this.MessageStack.Children.Add(textBubble);
                    }
                    if (this.VM.Messages[i].Attachment != null && this.VM.Messages[i].Attachment != string.Empty) {
                        Frame attachmentBubble = new Frame {
                            BorderColor = Color.Transparent,
                            CornerRadius = 10f,
                            HasShadow = false,
                            MinimumHeightRequest = 15,
                            Padding = new Thickness(10, 10)
                        };
                        // The icon font is read from the application resources, so a missing "FAS"
                        // key throws and is caught below.
                        OnPlatform<string> FAS = (OnPlatform<string>)Application.Current.Resources["FAS"];
                        Label file = new Label {
                            Text = "\uF0C6",
                            FontFamily = FAS,
                            FontSize = 24,
                        };
                        Label filename = new Label {
                            Text = this.VM.Messages[i].Filename,
                        };
                        // The Auto column fits the icon label and the Star column gives the
                        // filename the rest of the width.
                        Grid fileGrid = new Grid();
                        fileGrid.ColumnDefinitions.Add(new ColumnDefinition {
                            Width = new GridLength(1, GridUnitType.Auto)
                        });
                        fileGrid.ColumnDefinitions.Add(new ColumnDefinition {
                            Width = new GridLength(1, GridUnitType.Star)
                        });
                        TapGestureRecognizer attachmentTap = new TapGestureRecognizer();
                        // The link is copied into a local first so the tap handler captures this
                        // message's string. Capturing i would read it at tap time, when the loop
                        // has already left i equal to Messages.Count.
                        string attachmentLink = this.VM.Messages[i].Attachment;
                        attachmentTap.Tapped += (sender, e) => {
                            System.Console.WriteLine("Attachment Clicked");
                            Xamarin.Essentials.Launcher.TryOpenAsync(attachmentLink);
                        };
                        attachmentBubble.GestureRecognizers.Add(attachmentTap);
                        attachmentBubble.BackgroundColor = color;
                        file.TextColor = fontColor;
                        filename.TextColor = fontColor;
                        attachmentBubble.HorizontalOptions = opt;
                        attachmentBubble.Margin = marg;
                        fileGrid.Children.Add(file, 0, 0);
                        fileGrid.Children.Add(filename, 1, 0);
                        attachmentBubble.Content = fileGrid;
                        this.MessageStack.Children.Add(attachmentBubble);
                    }
                    // The timestamp takes the bubble's alignment, so it sits under that message's
                    // bubbles on the same side.
                    Label timestamp = new Label {
                        Text = this.VM.Messages[i].TimeStamp,
                        TextColor = Color.LightGray,
                        BackgroundColor = Color.Transparent,
                    };
                    timestamp.FontSize = 10;
                    timestamp.HorizontalOptions = opt;
                    this.MessageStack.Children.Add(timestamp);
                }
            }
            catch (Exception e) {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e);
                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, new global::System.Collections.Generic.Dictionary<string, string> {
                        {
                            "File: MessageThread",
                            "Method: SetupMessages"}});
            }
        }
        
        /// <summary>
        /// Forwards edits to the view model and only tracks errors, so a failing handler does not
        /// crash the page.
        /// </summary>
        private void txtEntry_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                this.VM.txtEntry_TextChanged(sender, e);
            }
            catch (Exception x) {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x);
            }
        }
        
        /// <summary>
        /// Only writes to the console.
        /// </summary>
        public void Tapped(object sender, ItemTappedEventArgs e) {
            try {
                System.Console.Out.WriteLine("ItemTouched");
            }
            catch (Exception x) {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(x);
            }
        }
        
        async private void SendButton_Clicked(object sender, System.EventArgs e) {
            // The message text comes from the VM's bound TxtEntryTxt. The editor is cleared only
            // after the message is sent and the thread reloaded, so a failed send leaves the typed
            // text in place.
            if (!await this.VM.SendMessage()) {
                return;
            }
            // Runs only after SendMessage returns true, so the thread is reloaded and rebuilt only
            // on success.
            await this.VM.GetMessages(this.MessageID);
            this.MessageStack.Children.Clear();
            this.SetupMessages();
            this.SendMessage.Text = string.Empty;
        }
    }
}
