/*
 * Shows a course's grades as one list, loaded each time the page appears. The constructor gets the
 * shared API client, stores the course and labels the back button with the course title.
 * OnAppearing then calls InitializeControls, which fetches the grades and shows a no-content label
 * if none come back. Otherwise it builds rows from every lesson's homework, then every quiz, then
 * one overall row, and binds them to the layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Views.Base;
using CyvaZa.Services.Api;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseGradesPage : TabPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly Course _course;

        public CourseGradesPage(Course course)
        {
            _apiClient = DependencyService.Get<IApiClient>(DependencyFetchTarget.GlobalInstance);
            _course = course;
            // Named controls such as BackButton exist only after InitializeComponent, so the title
            // is set after it.
            InitializeComponent();
            HideToolbar();
            BackButton.Text = _course.Title;
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            await Close();
        }

        private async Task InitializeControls()
        {
            IsLoadingIndicator.IsRunning = true;
            var gradesUrl = new Uri(string.Format(UrlConstant.COURSE_GRADES_URL, _course.Id));
            GradeEntity grades = await _apiClient.GetAsync<GradeEntity>(gradesUrl);

            if (grades == null) 
            {
                NoContentLabel.IsVisible = true;
                IsLoadingIndicator.IsRunning = false;
                return;
            }

            ObservableCollection<GradeMenuItem> gradesMenuItems = new ObservableCollection<GradeMenuItem>();

            // Each lesson can hold several homework entries, and each one becomes its own row.
            grades.LessonGrades.ForEach(lessonGrade =>
            {
                lessonGrade.HomeworkData.ForEach(homeWork =>
                {
                    gradesMenuItems.Add(new GradeMenuItem()
                    {
                        Title = homeWork.Title,
                        Score = homeWork.Total,
                        Time = homeWork.Time,
                    });
                });
            });

            grades.QuizGrades.ForEach(quinzGrade =>
            {
                gradesMenuItems.Add(new GradeMenuItem()
                {
                    Title = quinzGrade.Title,
                    Score = quinzGrade.HomeworkData.Total,
                    Time = quinzGrade.HomeworkData.DueDate.GetValueOrDefault()
                });
            });
            // The overall grade is added last, titled with the course title and stamped with the
            // current time.
            gradesMenuItems.Add(new GradeMenuItem()
            {
                Title = _course.Title,
                Score = grades.OverallGrade.Total,
                Time = DateTime.Now
            });

            BindableLayout.SetItemsSource(GradeItemsList, gradesMenuItems);

            IsLoadingIndicator.IsRunning = false;
            GradesFrame.IsVisible = true;
        }

        protected async override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on every appearance, so returning to the page fetches the grades again and
            // rebuilds the list.
            await InitializeControls();
        }
    }
}
