/*
 * Shows one scheduled class and lets the user join its online room or cancel it. The constructor
 * stores the values passed in and binds a new SchedulingVM. Each time the page appears,
 * OnAppearing first awaits GetClassRoomId, which fetches the class detail by token and keeps its
 * room id in _classLink. It then fills the labels and works out from the class time whether Join
 * is enabled and Cancel blocked. Join opens the room id through the launcher. Cancel posts a
 * ClassStatusRequest carrying status 2 and the token. The computer and mobile instruction panels
 * close each other when opened.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using static CyvaZa.entity.SchedulingEntity;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassDetailsPage : BaseContentPage
    {
        public HttpClientManager httpClientManager = new HttpClientManager();
        /// <summary>
        /// Null until GetClassRoomId stores a room id, and left as it was if that fetch throws.
        /// </summary>
        private string _classLink;
        private readonly string _tempToken;
        private readonly string AssessmentName;
        private readonly string Classtime;

        /// <summary>
        /// Replaced by each successful fetch, and keeps its earlier value when the fetch throws.
        /// </summary>
        ClassDetailData TempAllSchedule = new ClassDetailData();

        private readonly string SubjectName;
        private readonly string TutorName;
        private readonly string Year;
        private readonly SchedulingVM VM;

        /// <summary>
        /// The token identifies the class for both the detail fetch and the cancel request. The
        /// year is passed on its own and joined to classTime when the date is parsed.
        /// </summary>
        public ClassDetailsPage(
            string assessmentName, string classTime, string subjectName, string tutorName, string token, string year)
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            VM = new SchedulingVM();
            BindingContext = VM;
            AssessmentName = assessmentName;
            Classtime = classTime;
            SubjectName = _.GetString(subjectName);
            TutorName = tutorName;
            _tempToken = token;
            Year = year;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Awaited first, so the labels and button states below are set only after the detail
            // request finishes or fails.
            await GetClassRoomId();
            TestLabel.Text = AssessmentName.ToUpper();
            SubjectLabel.Text = SubjectName;
            TutorNameLabel.Text = TutorName;
            ClassTimeLabel.Text = Classtime;
            // Builds "first token/Year second token": the month/day part of Classtime, then the
            // year, a space and the time part. Classtime must contain at least one space, or
            // indexing [1] throws.
            var dateString = Classtime.Split(' ')[0]
                + "/" + Year
                + " " + Classtime.Split(" ")[1];
            // If parsing fails, classDate is left as DateTime.MinValue, and the join and cancel
            // checks below then use that value: Join stays off and Cancel is blocked. The checks
            // move the current time, not classDate, which cannot go below MinValue.
            DateTime.TryParse(dateString, out DateTime classDate);
            DateTime currentDateTime = DateTime.Now;
            // Blocks on the user lookup until it completes.
            var user = ((App)Application.Current).GetUser().Result;
            // Only the label is shown in the user's zone. classDate has Kind Unspecified, which
            // ConvertTime treats as device-local time. The join and cancel checks below still use
            // the unconverted classDate.
            if(user.time_zone != "UTC")
            {
                // Throws if the id is not known on the device, and nothing in this method catches
                // it.
                TimeZoneInfo userTimeZone = TimeZoneInfo.FindSystemTimeZoneById(user.time_zone);
                DateTime timezoneTime = TimeZoneInfo.ConvertTime(classDate, userTimeZone);
                ClassTimeLabel.Text = timezoneTime.ToString("MM/dd hh:mmtt");
            }
            
            // open from 30 minutes before the class starts until 60 minutes after it starts
            if (currentDateTime.AddMinutes(30) >= classDate && currentDateTime.AddMinutes(-60) <= classDate)
            {
                // InputTransparent false lets taps reach the button. This is the only place this
                // code turns Join on.
                JoinClass.InputTransparent = false;
                JoinClass.BackgroundColor = (Color)Application.Current.Resources["TBBlue"];
            }

            // less than 24 hours before the class starts
            if (currentDateTime.AddHours(24) >= classDate)
            {
                CancelClass.InputTransparent = true;
                CancelClass.BackgroundColor = Color.FromHex("#6c757d");
            }

            // The overlay is hidden only when the loading service reports it as showing.
            if (DependencyService.Get<ILodingPageService>().IsLoading)
            {
                DependencyService.Get<ILodingPageService>().HideLoadingPage();
            }

        }

        /// <summary>
        /// Errors are only reported to App Center, so the page still loads with whatever _classLink
        /// held.
        /// </summary>
        public async Task GetClassRoomId()
        {
            try
            {
                // The token fills the CLASSDETAIL URL template via string.Format.
                TempAllSchedule = await httpClientManager.GetClassDetail(string.Format(UrlConstant.CLASSDETAIL, _tempToken));
                _classLink = TempAllSchedule.class_room_id;
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); 
            }
        }

        /// <summary>
        /// Handler for the Join button. The launch runs on the main thread. The catch covers only
        /// queuing that call, because the launcher task is not awaited.
        /// </summary>
        public void ClickCommand(object sender, EventArgs e)
        {
            try
            {
                // With a null _classLink the string concatenation appends nothing, so only the
                // base address is opened.
                Device.BeginInvokeOnMainThread(() => Launcher.TryOpenAsync("https://meetings.example/j/" + _classLink));
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); 
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> {
                        { "File: ClassDetailsPage", "Method: ClickCommand" },
                    });
            }
        }

        private async void CancelClass_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Status 2 is sent as the cancel value. The JsonProperty names make the body
                // {"token": ..., "status": 2}.
                var cancelRequest = new ClassStatusRequest<int, string>(2, _tempToken);

                var content = new StringContent(JsonConvert.SerializeObject(cancelRequest), Encoding.UTF8, "application/json");
                // Uses the app-wide HttpClient rather than httpClientManager.
                var httpClient = ((App) Application.Current).GetHttpClient();

                var response = await httpClient.PostAsync(new Uri(UrlConstant.CANCELCLASS), content);

                
                Console.WriteLine("Status Code =======    " + response.StatusCode);
                // Only a 2xx response counts as success. Any other status shows the error alert
                // and keeps the page open.
                if (response.IsSuccessStatusCode)
                {
                    await DisplayAlert("Alert", "Class was canceled successfully", "OK");
                    // Returns to the navigation root, so this page, with its now outdated class
                    // state, leaves the stack.
                    await Navigation.PopToRootAsync();
                }
                else
                {
                    await DisplayAlert("Alert", "there was an error in canceling the class", "OK");
                }
            }
            catch(Exception ex)
            {
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex); 
                Microsoft.AppCenter.Crashes.Crashes.TrackError(ex, new Dictionary<string, string> {
                        { "File: ClassDetailsPage", "Method: CancelClass_Clicked" },
                    });
            }
            
           
        }

        /// <summary>
        /// Toggles the computer panel and restyles its header frame to match. Opening it also
        /// closes the mobile panel, so at most one of the two is open.
        /// </summary>
        private void ComputerAngle_Clicked(object sender, EventArgs e)
        {
            if (!ComputerInstruction.IsVisible)
            {
                ComputerInstrctionsFrame.BackgroundColor = (Color)Application.Current.Resources["TBBlue"];
                ComputerInstrctionsFrame.BorderColor = Color.FromHex("#797979");
                ComputerInstrctionsFrame.TextColor = Color.White;
                ComputerInstruction.IsVisible = true;
                ComputerInstruction.IsEnabled = true;
                if (MobileInstruction.IsVisible)
                {
                    MobileInstructionsFrame.BackgroundColor = Color.FromHex("#F5F6F8");
                    MobileInstructionsFrame.BorderColor = Color.FromHex("#797979");
                    MobileInstructionsFrame.TextColor = Color.FromHex("#797979");
                    MobileInstruction.IsVisible = false;
                    MobileInstruction.IsEnabled = false;
                }
            }
            else
            {
                ComputerInstrctionsFrame.BackgroundColor = Color.FromHex("#F5F6F8");
                ComputerInstrctionsFrame.BorderColor = Color.FromHex("#797979");
                ComputerInstrctionsFrame.TextColor = Color.FromHex("#797979");
                ComputerInstruction.IsVisible = false;
                ComputerInstruction.IsEnabled = false;
            }
        }

        /// <summary>
        /// Mirror of ComputerAngle_Clicked with the panels swapped. Opening the mobile panel closes
        /// the computer one.
        /// </summary>
        private void MobileAngle_Clicked(object sender, EventArgs e)
        {
            if (!MobileInstruction.IsVisible)
            {
                MobileInstructionsFrame.BackgroundColor = (Color)Application.Current.Resources["TBBlue"];
                MobileInstructionsFrame.BorderColor = Color.FromHex("#797979");
                MobileInstructionsFrame.TextColor = Color.White;
                MobileInstruction.IsVisible = true;
                MobileInstruction.IsEnabled = true;
                if (ComputerInstruction.IsVisible)
                {
                    ComputerInstrctionsFrame.BackgroundColor = Color.FromHex("#F5F6F8");
                    ComputerInstrctionsFrame.BorderColor = Color.FromHex("#797979");
                    ComputerInstrctionsFrame.TextColor = Color.FromHex("#797979");
                    ComputerInstruction.IsVisible = false;
                    ComputerInstruction.IsEnabled = false;
                }
            }
            else
            {
                MobileInstructionsFrame.BackgroundColor = Color.FromHex("#F5F6F8");
                MobileInstructionsFrame.BorderColor = Color.FromHex("#797979");
                MobileInstructionsFrame.TextColor = Color.FromHex("#797979");
                MobileInstruction.IsVisible = false;
                MobileInstruction.IsEnabled = false;
            }
        }
        
        /// <summary>
        /// Toggles its panel on its own, without touching the other two.
        /// </summary>
        private void ChinaAngle_Clicked(object sender, EventArgs e)
        {
            if (!ChinaInstruction.IsVisible)
            {
                ChinaInstruction.IsVisible = true;
                ChinaInstruction.IsEnabled = true;
            }
            else
            {
                ChinaInstruction.IsVisible = false;
                ChinaInstruction.IsEnabled = false;
            }
        }
    }
    public partial class ClassStatusRequest<TStatus, TToken>
    {
        [JsonProperty("token")]
        public TToken Token;

        [JsonProperty("status")] public TStatus Status;

        public ClassStatusRequest(TStatus status, TToken token)
        {
            Status = status;
            Token = token;
        }
    }

}
