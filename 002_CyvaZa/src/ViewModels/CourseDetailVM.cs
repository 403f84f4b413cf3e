/*
 * Shows one course's details for data binding. The constructor starts an asynchronous load that
 * first fetches the current user, then requests the course by id, deserializes the response into
 * the held CourseDetail and raises change notifications for every display property. Until that
 * load completes, the string and list getters return empty values and the visibility flags return
 * false, so the page can bind before any data exists. OrderTappedVM relies on the same loaded
 * course and user: it posts the course's single plan id and returns the server's plan, or null
 * when it cannot or should not purchase. Load failures are logged and shown as an alert.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CyvaZa.entity;
using CyvaZa.net;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Xamarin.Essentials;
using CyvaZa.Extensions;
using DewCore.Extensions.Strings;

namespace CyvaZa.ViewModels
{
    public class CourseDetailVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until GetCourseDetail assigns the deserialized response; the getters below test it
        /// to fall back to empty text.
        /// </summary>
        CourseDetail courseDetail;
        /// <summary>
        /// Set at the start of the load, before the HTTP request; ButtonText and OrderTappedVM read
        /// its school's is_enterprise flag.
        /// </summary>
        Services.UserInfo userInfo;

        public int CourseId { get => (int)courseDetail.Id; }

        public string CirrLablel { get => (courseDetail != null) ? courseDetail.CurriculumType : ""; }

        public string SubjectLabel { get => (courseDetail != null) ? courseDetail.SubjectFilter : ""; }

        public string GradeLabel { get => (courseDetail != null) ? courseDetail.GradeLevel : ""; }

        public string CourseLabel
        {
            get => (courseDetail != null) ? courseDetail.Title.Capitalize() : "";
        }

        public string Banner { get => (courseDetail != null) ? courseDetail.Banner.ToString() : ""; }

        public string BannerTitle
        {
            // The three fields are joined with single spaces and the whole string then goes
            // through CapitalizeAllWords.
            get => (courseDetail != null) ? $"{courseDetail.GradeLevel} {courseDetail.SubjectFilter} {courseDetail.Title}".CapitalizeAllWords() : "";
        }

        public string AccreditedLabelText { get => (courseDetail != null) ? $"Accredited Transcripts Provided: {courseDetail.TranscriptProvidedBy}" : ""; }

        public string GradeLabelText { get => (courseDetail != null) ? $"Grade: {courseDetail.Grade}" : ""; }

        public string DurationLabelText { get => (courseDetail != null) ? $"Duration: {courseDetail.Duration} Class Hours" : ""; }

        public string CreditsLabelText
        {
            get
            {
                if(courseDetail != null)
                {
                    // Suffix for the plural: Credits of 1 gives "Credits: 1 Credit", 3 gives
                    // "Credits: 3 Credits", 0 gives "Credits: 0 Credits".
                    string s = (courseDetail.Credits == 1) ? "" : "s";
                    return $"Credits: {courseDetail.Credits} Credit{s}";
                }

                return "";
            }
        }

        public string Logo { get => (courseDetail != null) ? courseDetail.Logo.ToString() : ""; }

        public string SchoolDescription { get => (courseDetail != null) ? courseDetail.SchoolDescription : ""; }

        public string TranscriptProvidedBy { get => (courseDetail != null) ? courseDetail.TranscriptProvidedBy : ""; }

        public List<GroupClassEntity.Tutor> Teachers { get => (courseDetail != null) ? courseDetail.Teachers : new List<GroupClassEntity.Tutor>(); }

        // Teachers Visibility
        bool noTeachers = true;
        /// <summary>
        /// Has no setter of its own; it changes only through HasTeacher, and it starts true, so the
        /// no-teacher state shows until a load reports teachers.
        /// </summary>
        public bool HasNoTeacher => noTeachers;
        public bool HasTeacher
        {
            get { return !noTeachers; }
            set
            {
                // The flag is stored inverted, so both property names are raised to keep views
                // bound to either one in step.
                noTeachers = !value;
                NotifyPropertyChanged("HasTeacher");
                NotifyPropertyChanged("HasNoTeacher");
            }
        }

        public string CourseDescription { get => (courseDetail != null) ? courseDetail.CourseDescription : ""; }

        public string Semester1 { get => (courseDetail != null) ? courseDetail.CourseOutlineSemester1 : ""; }

        public string Semester2 { get => (courseDetail != null) ? courseDetail.CourseOutlineSemester2 : ""; }

        public string GradedComponents { get => (courseDetail != null) ? courseDetail.GradedComponents : ""; }


        public string CourseSchedule { get => (courseDetail != null) ? courseDetail.CourseSchedule : ""; }

        /// <summary>
        /// False before loading and whenever the first-semester outline is null or empty.
        /// </summary>
        public bool Sem1Vis { get => (courseDetail!=null) ? !Semester1.IsNullOrEmpty() : false; }

        public bool Sem2Vis { get => (courseDetail != null) ? !Semester2.IsNullOrEmpty() : false; }

        public string ButtonText
        {
            // Users whose school is flagged enterprise see "Contact your Manager"; everyone else,
            // and the state before loading, see the purchase text. The same flag blocks purchase
            // in OrderTappedVM.
            get => (courseDetail == null) ? "Purchase One on One Course" :
                ((userInfo != null && userInfo.school != null && userInfo.school.is_enterprise == true) ? "Contact your Manager" : "Purchase One on One Course");
        }

        public CourseDetailVM(string id)
        {
            // The load is started without being awaited, so the constructor returns before any
            // data arrives; the load reports its own failures.
            GetCourseDetail(id);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            try
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private async Task GetCourseDetail(string id)
        {
            // Awaited before the course request, so userInfo is already set by the time ButtonText
            // is notified below.
            userInfo = await ((App)Xamarin.Forms.Application.Current).GetUser();

            HttpClient client = ((App)Xamarin.Forms.Application.Current).GetHttpClient();
            try
            {
                // Any exception from the request, reading the body or deserializing it lands in
                // the catch block below.
                HttpResponseMessage response = await client.GetAsync(string.Format(UrlConstant.COURSE_DETAIL_URL, id));
                string jsonString = await response.Content.ReadAsStringAsync();
                // Every getter reads this field, so the notifications that follow must come after
                // the assignment; raised earlier, bindings would re-read the old empty values.
                courseDetail = JsonConvert.DeserializeObject<CourseDetail>(jsonString);

                // Label properties
                NotifyPropertyChanged("CirrLablel");
                NotifyPropertyChanged("GradeLabel");
                NotifyPropertyChanged("SubjectLabel");
                NotifyPropertyChanged("CourseLabel");

                // Header properties
                NotifyPropertyChanged("Banner");
                NotifyPropertyChanged("BannerTitle");
                NotifyPropertyChanged("AccreditedLabelText");
                NotifyPropertyChanged("GradeLabelText");
                NotifyPropertyChanged("DurationLabelText");
                NotifyPropertyChanged("CreditsLabelText");

                // School Info properties
                NotifyPropertyChanged("Logo");
                NotifyPropertyChanged("SchoolDescription");
                NotifyPropertyChanged("TranscriptProvidedBy");

                // Teachers properties
                NotifyPropertyChanged("Teachers");

                // Course Details properties
                NotifyPropertyChanged("CourseDescription");
                NotifyPropertyChanged("Sem1Vis");
                NotifyPropertyChanged("Semester1");
                NotifyPropertyChanged("Sem2Vis");
                NotifyPropertyChanged("Semester2");
                NotifyPropertyChanged("GradedComponents");

                // Course Schedule properties
                NotifyPropertyChanged("CourseSchedule");

                // Button
                NotifyPropertyChanged("ButtonText");

                // Teachers Visibility
                HasTeacher = courseDetail.Teachers.Count > 0;
            }
            catch (Exception ex)
            {
                // After logging, an alert is shown on the current main page; the properties keep
                // whatever values they had before.
                Crashes.TrackError(ex);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Alert", "Something went wrong", "OK");
            }
            finally
            {
                // The client is disposed after every load attempt, whether it succeeded or failed.
                if (client != null) client.Dispose();
            }
        }

        /// <summary>
        /// Returns null in three cases: details not loaded yet, an enterprise user, or a
        /// non-success status; otherwise the deserialized plan.
        /// </summary>
        public async Task<CustomPlan> OrderTappedVM(object sender, EventArgs args)
        {
            // Send 'single_plan_id' to server,
            // receive 'CustomPlan' object

            // block purchase until the details have loaded, or if logged in as admin user
            if (courseDetail == null || userInfo?.school?.is_enterprise == true)
            {
                return null;
            }

            HttpClient client = ((App)Xamarin.Forms.Application.Current).GetHttpClient();
            try
            {
                // The body is a JSON object with a single PlanId property holding the loaded
                // course's SinglePlanId.
                HttpContent content = new StringContent(
                    JsonConvert.SerializeObject(new
                    {
                        PlanId = courseDetail.SinglePlanId
                    }),
                    Encoding.UTF8,
                    "application/json"
                    );
                // Posts to the course detail URL formatted with the loaded course's Id rather than
                // the id string given to the constructor.
                HttpResponseMessage resp = await client.PostAsync(new Uri(String.Format(UrlConstant.COURSE_DETAIL_URL, courseDetail.Id)), content);

                // There is no catch here, so exceptions from the post or deserialization reach the
                // caller after the finally block disposes the client.
                if (resp.IsSuccessStatusCode)
                {
                    string jsonString = await resp.Content.ReadAsStringAsync();
                    return JsonConvert.DeserializeObject<CustomPlan>(jsonString);
                }
                else
                {
                    return null;
                }
            }
            finally
            {
                if (client != null) client.Dispose();
            }
        }
    }
}
