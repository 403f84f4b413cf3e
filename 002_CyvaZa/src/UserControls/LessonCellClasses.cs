/*
 * Turns a tap on a class lesson cell into navigation: the loading page is shown first, then a
 * class details page is pushed with the cell's assessment, subject and mentor names, class time,
 * token and year.
 */
using System;
using CyvaZa.Services;
using CyvaZa.Views;
using Xamarin.Forms;

namespace CyvaZa.UserControls
{
    public class LessonCellClasses : LessonCell
    {
        public string ClassTime { get; set; }
        public string ClassTimeText { get; set; }
        public int ScheduleId { get; set; }
        public string Token { get; set; }
        public int Category { get; set; }
        public string Year { get; set; }

        protected override void OnTapped(object sender, EventArgs e)
        {
            DependencyService.Get<ILodingPageService>().ShowLoadingPage();
            Navigation.PushAsync(new ClassDetailsPage(AssessmentName, ClassTime, SubjectName, MentorName, Token, Year));
        }
    }
}
