/*
 * A lesson card that shows a tutor's photo, name and lesson time, and carries the other lesson and
 * tutor details for the pages it opens. Several setters write straight into XAML elements, so
 * InitializeComponent must run first, as the constructor does. A tap on the photo opens a modal
 * tutor profile built from the tutor fields, and OnTapped opens a modal booking confirmation built
 * from the lesson fields, so those fields must be filled before a tap.
 */
using System;
using System.Collections.Generic;
using static CyvaZa.entity.SchedulingEntity;
using CyvaZa.Views;
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LessonCell : Frame
    {
        private string _imageUrl;
        public string ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                // The raw string is kept even when it is not a valid absolute address, and it is
                // what the profile page receives.
                _imageUrl = value;
                // Only an absolute address is loaded; a tutor without one, or with a relative one,
                // shows no photo.
                Image.Source = Uri.TryCreate(value, UriKind.Absolute, out var imageUri) ? ImageSource.FromUri(imageUri) : null;
                Image.ReloadImage();
            }
        }

        public string MentorName
        {
            // The name lives only in the label, and both pages that this card opens read it back
            // from there.
            get { return NameLabel.Text; }
            set { NameLabel.Text = value; }
        }

        public DateTime Date
        {
            // This property is write-only. A time of 14:30 on day 05 of month 03 shows as "05/03
            // 02:30 pm", because hh is a 12-hour clock and the lowercased AM/PM marker comes from
            // the current culture.
            set { DateLabel.Text = value.ToString("dd/MM   hh:mm tt").ToLower(); }
        }

        public string TutorDegree { get; set; }
        public string TutorWork { get; set; }
        public string TutorBio { get; set; }
        public string TutorExp { get; set; }
        public string TutorUni { get; set; }
        public int TutorID { get; set; }
        public string OrignalStartFormat { get; set; }
        public string OrignalEndFormat { get; set; }
        public string ClassStart { get; set; }
        public string ClassEnd { get; set; }
        public int? GroupClassId { get; set; }
        public int AssessmentId { get; set; }
        public string AssessmentName { get; set; }
        public int SubjectId { get; set; }
        public string SubjectName { get; set; }
        public List<ExcludedTimes> ExcludeTimes { get; set; }

        public LessonCell()
        {
            InitializeComponent();
        }

        private void ImageGestureRecognizerOnTapped(object sender, EventArgs e)
        {
            // The profile page is built fresh on each tap from the property values as they are at
            // that moment.
            TeacherProfile teacherProfile = new TeacherProfile(MentorName, ImageUrl, TutorWork, TutorDegree, TutorBio, TutorExp, TutorUni);
            // The push is not awaited, so the handler returns before the page appears.
            App.NavigationPage.Navigation.PushModalAsync(teacherProfile);
        }

        /// <summary>
        /// Because this method is virtual, a subclass can replace the tap action; the page gets the
        /// original start and end strings, not ClassStart or ClassEnd.
        /// </summary>
        protected virtual void OnTapped(object sender, EventArgs e)
        {
            ScheduleConfirmPage scheduleConfirmPage = new ScheduleConfirmPage(OrignalStartFormat, OrignalEndFormat, AssessmentId, SubjectId, AssessmentName, SubjectName, MentorName, TutorID, ExcludeTimes, GroupClassId);
            App.NavigationPage.Navigation.PushModalAsync(scheduleConfirmPage);
        }

    }
}
