/*
 * Fetches the user's message threads and the messages of one thread over HTTP. It turns each
 * server record into a MessageThreadCell row, with a timestamp shown in the user's time zone, and
 * it posts new text or file messages. GetMessageThreads and GetMessages await HttpClientManager
 * and pass the result to ParseMessageThreadData or ParseMessages, which clear and refill
 * MessageThreads or Messages. GetMessages records the thread id that SendMessage later posts to,
 * and txtEntry_TextChanged fills the private text that SendMessage sends, so a send reaches the
 * intended thread only after both have run. The async methods report failures through
 * Crashes.TrackError instead of throwing to the caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using static CyvaZa.entity.MessageingEntity;
using CyvaZa.net;
using CyvaZa.Services;
using Xamarin.Forms;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using System.IO;

namespace CyvaZa.ViewModels
{
    public class MessagingVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Row model used both for a thread list entry and for a single message. Its constructor
        /// creates three labels and binds them by path to LastMessage, TimeStamp and Tutor.
        /// </summary>
        public class MessageThreadCell : ViewCell, INotifyPropertyChanged 
        {
            public MessageThreadCell()
            {
                var LastMessage = new Label();
                var TimeStamp = new Label();
                var TutorLabel = new Label();
                var layout = new StackLayout();

                LastMessage.SetBinding(Label.TextProperty, new Binding("LastMessage"));
                TimeStamp.SetBinding(Label.TextProperty, new Binding("TimeStamp"));
                TutorLabel.SetBinding(Label.TextProperty, new Binding("Tutor"));

                layout.Children.Add(LastMessage);
                layout.Children.Add(TimeStamp);
                layout.Children.Add(TutorLabel);
            }
            /// <summary>
            /// The class lists INotifyPropertyChanged again, so the interface maps to this hiding
            /// event, and NotifyPropertyChanged below raises only this event.
            /// </summary>
            public new event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// These backing fields are public, so writing one directly skips the notification that
            /// its property raises; most string fields start as a single space, while tutorimage
            /// starts empty.
            /// </summary>
            public string lastmessage = " ";
            public string timestamp = " ";
            public string tutor = " ";
            public string tutorimage = "";
            public string updatedat = " ";
            public int messagethreadid;
            public string sendertype;
            public string seen_at;
            public string attachment;
            public string filename;

            public string LastMessage
            {
                get => lastmessage;
                set
                {
                    // The string setters all follow this pattern. A null value keeps the stored
                    // text but still raises the notification unless the field is already null:
                    // with lastmessage "hi", setting null keeps "hi" and notifies.
                    if (lastmessage == value)
                        return;
                    if(value != null)
                        lastmessage = value;
                    NotifyPropertyChanged(propertyName: "LastMessage");
                }
            }

            public string TimeStamp
            {
                get => timestamp;
                set
                {
                    if (timestamp == value)
                        return;
                    if (value != null)
                        timestamp = value;
                    NotifyPropertyChanged(propertyName: "TimeStamp");
                }
            }

            public string Tutor
            {
                get => tutor;
                set
                {
                    if (tutor == value)
                        return;
                    if (value != null)
                        tutor = value;
                    NotifyPropertyChanged(propertyName: "Tutor");
                }
            }

            public string UpdatedAt
            {
                get => updatedat;
                set
                {
                    if (updatedat == value)
                        return;
                    if (value != null)
                        updatedat = value;
                    NotifyPropertyChanged(propertyName: "UpdatedAt");
                }
            }

            /// <summary>
            /// Being an int, this has no null guard, and it reads 0 until assigned.
            /// </summary>
            public int MessageThreadID
            {
                get => messagethreadid;
                set
                {
                    if (messagethreadid == value)
                        return;
                    messagethreadid = value;
                    NotifyPropertyChanged(propertyName: "MessageThreadID");
                }
            }

            public string SenderType
            {
                get => sendertype;
                set
                {
                    if (sendertype == value)
                        return;
                    if (value != null)
                        sendertype = value;
                    NotifyPropertyChanged(propertyName: "SenderType");
                }
            }

            public string Seen_At
            {
                get => seen_at;
                set
                {
                    if (seen_at == value)
                        return;
                    if (value != null)
                        seen_at = value;
                    NotifyPropertyChanged(propertyName: "Seen_At");
                }
            }
            public string TutorImage
            {
                get => tutorimage;
                set
                {
                    if (tutorimage == value)
                        return;
                    if (value != null)
                        tutorimage = value;
                    NotifyPropertyChanged(propertyName: "TutorImage");
                }
            }
            public string Attachment
            {
                get => attachment;
                set
                {
                    if (attachment == value)
                        return;
                    if (value != null)
                        attachment = value;
                    NotifyPropertyChanged(propertyName: "Attachment");
                }
            }
            public string Filename
            {
                get => filename;
                set
                {
                    if (filename == value)
                        return;
                    if (value != null)
                        filename = value;
                    NotifyPropertyChanged(propertyName: "Filename");
                }
            }
            public void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// GetMessageThreads, GetMessages, SendMessage and SendFile all send their requests through
        /// this one instance.
        /// </summary>
        public HttpClientManager httpClientManager = new HttpClientManager();

        /// <summary>
        /// Messages holds the rows of the open thread and MessageThreads holds the thread list.
        /// Each parse clears its collection and then adds one row per record, so bound views see a
        /// reset followed by the adds.
        /// </summary>
        public ObservableCollection<MessageThreadCell> Messages = new ObservableCollection<MessageThreadCell>();
        public ObservableCollection<MessageThreadCell> MessageThreads = new ObservableCollection<MessageThreadCell>();

        /// <summary>
        /// Raw results of the last fetch; the parse methods read these fields instead of taking
        /// parameters.
        /// </summary>
        public List<LastMessage> messages;
        public List<MessageThread> TempMessageThread;
        /// <summary>
        /// The text that SendMessage posts; in this class only txtEntry_TextChanged writes it.
        /// </summary>
        private string text = "";

        /// <summary>
        /// Set by GetMessages and formatted into the URL that SendMessage posts to; it stays 0
        /// until GetMessages runs.
        /// </summary>
        int MessageIDForPost = 0;

        /// <summary>
        /// SendFile stores its last upload response here.
        /// </summary>
        private HttpResponseMessage serverResponse = null;

        public MessagingVM()
        {
        }

        private string txtentrytxt;
        public string TxtEntryTxt
        {
            get => txtentrytxt;
            set
            {
                // Equal values raise no notification, which keeps a two-way binding from echoing
                // the same text back.
                if (txtentrytxt == value)
                    return;
                txtentrytxt = value;
                NotifyPropertyChanged("TxtEntryTxt");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public async Task GetMessageThreads()
        {
            try
            {
                using (var httpClient = ((App)App.Current).GetHttpClient())
                {
                    Console.Out.WriteLine("First Point!");
                    var threadsTask = httpClientManager.GetMessageThreads(String.Format(UrlConstant.MESSAGETHREADS));
                    Console.Out.WriteLine("Second Point!");
                    TempMessageThread = await threadsTask;
                    // An empty result throws when indexed at [0]. The catch reports the exception,
                    // ParseMessageThreadData is skipped, and MessageThreads keeps its earlier
                    // rows.
                    Console.Out.WriteLine("==========" + TempMessageThread[0].last_message.message);
                    // This runs only after the awaited list is stored, so the parse reads the new
                    // threads.
                    ParseMessageThreadData();
                    Console.Out.WriteLine("Third Point!");
                    return;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        public async Task GetMessages(int messageid)
        {
            try
            {

                // Stored before the request, so SendMessage targets this thread even when the
                // fetch below fails.
                MessageIDForPost = messageid;

                using (var httpClient = ((App)App.Current).GetHttpClient())
                {
                    Console.Out.WriteLine("First Point!");
                    // The thread id is formatted into UrlConstant.MESSAGES; SendMessage and
                    // SendFile format the same template when posting.
                    var messagesTask = httpClientManager.GetMessages(String.Format(UrlConstant.MESSAGES, messageid));
                    Console.Out.WriteLine("Second Point!");
                    messages = await messagesTask;
                    // An empty thread logs nothing here and still goes through ParseMessages.
                    Console.Out.WriteLine("==========" + (messages.Count > 0 ? messages[0].message : ""));
                    ParseMessages();
                    Console.Out.WriteLine("Third Point!");
                    return;
                }
            }catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

        }

        /// <summary>
        /// Rebuilds MessageThreads from TempMessageThread, one row per thread. It has no catch of
        /// its own; when GetMessageThreads calls it, a parse error lands in that method's catch and
        /// leaves the rows added so far.
        /// </summary>
        public void ParseMessageThreadData()
        {
            Console.Out.WriteLine("Fourth Point!");
            int count = this.TempMessageThread.Count;
            MessageThreads.Clear();

            for (int ctr = 0; ctr < count; ctr++)
            {
                if (this.TempMessageThread != null)
                {
                    string LastMessage = this.TempMessageThread[ctr].last_message.message;
                    string timeStamp;
                    var tempdate = DateTime.Parse(TempMessageThread[ctr].created_at);
                    // Default display form, lower-cased: a thread created on March 5 at 14:07
                    // shows as "03/05 02:07 pm".
                    timeStamp = tempdate.ToString("MM/dd hh:mm tt").ToLower();

                    string Tutor = TempMessageThread[ctr].tutor.name;
                    string TutorImage = TempMessageThread[ctr].tutor.avatar;

                    String updated_at = this.TempMessageThread[ctr].created_at;


                    // The user is fetched again for each thread and waited on synchronously, and
                    // their time_zone decides whether the timestamp is shifted.
                    var userdata = ((App)App.Current).GetUser().Result;


                    // For any zone other than "UTC", the created_at value is re-parsed, turned to
                    // UTC, and shifted into the user's zone with the same lower-cased format. A
                    // zone id the system does not know makes FindSystemTimeZoneById throw.
                    if (userdata.time_zone != "UTC")
                    {
                        tempdate = DateTime.Parse(updated_at);
                        var utcdatetime = tempdate.ToUniversalTime();
                        
                        var destinationTimeZone = TimeZoneInfo.FindSystemTimeZoneById(userdata.time_zone);
                        timeStamp = TimeZoneInfo.ConvertTimeFromUtc(utcdatetime, destinationTimeZone).ToString("MM/dd hh:mm tt").ToLower();
                    }
                    
                    int MessageThreadID = this.TempMessageThread[ctr].id;
                    
                    Console.Out.WriteLine("Adding to ui Point!");
                    
                    // Thread rows leave UpdatedAt, SenderType, Attachment and Filename at their
                    // field defaults.
                    MessageThreads.Add(new MessageThreadCell { LastMessage = LastMessage, TimeStamp = timeStamp, MessageThreadID = MessageThreadID , Tutor = Tutor , TutorImage = TutorImage });
                }
            }
        }

        /// <summary>
        /// Rebuilds Messages from messages. Its own catch reports errors, so a bad record stops the
        /// loop and leaves only the rows added before it.
        /// </summary>
        public void ParseMessages()
        {
            try
            {
                Console.Out.WriteLine("Fourth Point!");
                int count = this.messages.Count;
                Messages.Clear();

                for (int ctr = 0; ctr < count; ctr++)
                {
                    if (this.messages != null)
                    {
                        string LastMessage = this.messages[ctr].message;
                        // Unlike the thread list, this format has no space before the AM/PM
                        // designator and is not lower-cased: with an en-US culture, 14:07 on March
                        // 5 shows as "03/05 02:07PM".
                        string timeStamp = DateTime.Parse(this.messages[ctr].created_at).ToString("MM/dd hh:mmtt");
                        int MessageThreadID = this.messages[ctr].id;
                        string Tutor = this.messages[ctr].sender.name;
                        string SenderType = this.messages[ctr].sender_type;

                        Console.Out.WriteLine("Adding to ui Point!");

                        string Attachment;
                        string Filename;

                        var userdata = ((App)App.Current).GetUser().Result;

                        // Same time zone shift as in ParseMessageThreadData, keeping this method's
                        // timestamp format.
                        if (userdata.time_zone != "UTC")
                        {
                            var tempdate = DateTime.Parse(this.messages[ctr].created_at);
                            var utcdatetime = tempdate.ToUniversalTime();
                            var destinationTimeZone= TimeZoneInfo.FindSystemTimeZoneById(userdata.time_zone);
                            timeStamp = TimeZoneInfo.ConvertTimeFromUtc(utcdatetime, destinationTimeZone).ToString("MM/dd hh:mmtt");
                        }

                        // Attachment and Filename are set only when attached_file is non-empty;
                        // otherwise the row leaves them null.
                        if (this.messages[ctr].attached_file != string.Empty && this.messages[ctr].attached_file != null)
                        {
                            Filename = this.messages[ctr].filename;
                            Attachment = this.messages[ctr].attached_file;

                            Messages.Add(new MessageThreadCell { LastMessage = LastMessage, TimeStamp = timeStamp, MessageThreadID = MessageThreadID, Tutor = Tutor, SenderType = SenderType,Attachment = Attachment, Filename = Filename });
                        }
                        else
                        {
                            Messages.Add(new MessageThreadCell { LastMessage = LastMessage, TimeStamp = timeStamp, MessageThreadID = MessageThreadID, Tutor = Tutor, SenderType = SenderType });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Posts the text captured by txtEntry_TextChanged, not TxtEntryTxt itself, to the thread
        /// from GetMessages. Returns true only when the server took the message, so a rejected or
        /// failed post is not taken for a sent one.
        /// </summary>
        public async Task<bool> SendMessage()
        {
            try
            {
                // With empty text the user sees an alert and the method returns false without any
                // request.
                if (text != string.Empty)
                {
                    try
                    {


                        // The body is a JSON object with a single "message" property, for example
                        // {"message":"hello"}.
                        string JsonRequest = JsonConvert.SerializeObject(new
                        {
                            message = text
                        });

                        var userData = new StringContent(JsonRequest, Encoding.UTF8, "application/json");

                        Console.WriteLine("-----posted");
                        var tempUrl = String.Format(UrlConstant.MESSAGES, MessageIDForPost);
                        // The post goes to the thread stored by GetMessages, or to id 0 if
                        // GetMessages has not run.
                        var response = await Task.Run(async () => await httpClientManager.PostMessages(tempUrl, userData));

                        Console.WriteLine("Status Code:-----" + response.StatusCode.ToString());

                        // Any status outside the 2xx range returns false here.
                        return response.IsSuccessStatusCode;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Nothing ", "OK");
                }
            }catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e, new Dictionary<String, String> { { "File: WritingVM", "Method: Submit" } });
            }
            // Reached after the empty-text alert or after either catch, so every failure path
            // returns false.
            return false;
        }


        /// <summary>
        /// Uploads one file as multipart form data to the thread named by messageID; it does not
        /// use MessageIDForPost.
        /// </summary>
        public async Task SendFile(string FilePath, string FileName, int messageID)
        {
            try
            {
                // A null path passes this check and then fails when the file is opened; the inner
                // catch reports that failure.
                if (FilePath != string.Empty)
                {
                    try
                    {

                        string URL = String.Format(UrlConstant.MESSAGES, messageID);

                        Console.WriteLine("-----" + 1);

                        Console.WriteLine("-----" + FilePath);
                        Console.WriteLine("-----" + 2);
                        var content = new MultipartFormDataContent();
                        Console.WriteLine("-----3");

                        byte[] binary = null;

                        using (FileStream stream =
                        new FileStream(FilePath, FileMode.Open, FileAccess.Read)){
                            // The whole file is read into memory before upload, with the buffer
                            // sized from the stream length.
                            binary = new byte[stream.Length];
                            stream.Read(binary, 0, (int)stream.Length);
                        }

                        Console.WriteLine("------4");

                        var fileContent = new ByteArrayContent(binary);
                        Console.WriteLine("------5");
                        // The part's content type comes from Mime.GetMimeType applied to the file
                        // name, not to the file's bytes.
                        fileContent.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(Mime.GetMimeType(FileName));

                        // The form always carries an empty "message" field next to the
                        // "file_attach" part that holds the bytes under FileName.
                        content.Add(new StringContent(""), "message");
                        content.Add(fileContent, "file_attach", FileName);

                        // The response is kept in serverResponse; a non-success status is only
                        // logged, not reported as an error.
                        serverResponse = await httpClientManager.uploadResponse(content, URL);


                        Console.WriteLine("-----" + 6);

                        Console.Out.WriteLine(serverResponse.ReasonPhrase);

                        Console.WriteLine("-----" + 7);

                        return;
                    }
                    catch (Exception ex)
                    {
                        Crashes.TrackError(ex);
                    }
                }
                else
                {
                    await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Nothing ", "OK");
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e, new Dictionary<String, String> { { "File: WritingVM", "Method: Submit" } });
            }
        }

        /// <summary>
        /// Entry handler that keeps the private text in step with the bound TxtEntryTxt.
        /// </summary>
        public void txtEntry_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            try
            {
                if (TxtEntryTxt != TxtEntryTxt)
                {
                    TxtEntryTxt = text;
                    Console.WriteLine(text);
                }
                else
                {
                    // SendMessage posts text, so this copy is what makes the typed text sendable.
                    text = TxtEntryTxt;
                }
            }catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<String, String> { { "File: MessageingVM", "Method: txtEntry_TextChanged" } });
            }
        }

    }
}
