/*
 * Shows a course's lessons and quizzes as one tappable list and opens the matching page for a
 * tapped item. Each time the page appears, InitializeControls fetches the course's content through
 * the API client, merges quizzes and lessons into one sorted list, appends a Grades entry, and
 * binds it to the layout. OnLessonSelected uses the tapped item's ContentType and Id to find the
 * entry in the stored _lessons or _quizes lists, so taps depend on a load having finished.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services.Api;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseLessonsPage : TabPageBase
    {
        private readonly IApiClient _apiClient;

        private readonly Course _course;

        private List<Lesson> _lessons;

        private List<Lesson> _quizes;

        public CourseLessonsPage(Course course)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _course = course;

            InitializeComponent();

            HideToolbar();
            BackButton.Text = _course.Title;
        }

        private async Task InitializeControls()
        {
            IsLoadingIndicator.IsRunning = true;

            // The course Id fills the placeholder in the lessons URL template.
            var uri = new Uri(string.Format(UrlConstant.LESSONS_URL, _course.Id));
            var data = await _apiClient.GetAsync<LessonsEntity>(uri);

            // On a null response the empty-state label is shown and the spinner stopped, while the
            // lessons frame stays hidden.
            if (data is null)
            {
                NoContentLabel.IsVisible = true;
                IsLoadingIndicator.IsRunning = false;
                return;
            }

            _lessons = data.Lessons;
            _quizes = data.Quizes;

            var combinedLessons = new List<Lesson>(_quizes);
            combinedLessons.AddRange(_lessons);
            // No comparer is passed, so the order comes from Lesson's own comparison.
            combinedLessons.Sort();

            var lessonsMenuItems = new ObservableCollection<ContentMenuItem>();
            // An item counts as a quiz only when it has an EndDate; the date shows as 12-hour
            // month/day time, e.g. "03/07 02:30 pm".
            combinedLessons.ForEach(lesson => lessonsMenuItems.Add(new ContentMenuItem
            {
                Id = lesson.Id,
                Title = lesson.Title,
                Date = lesson.Date.ToString("MM/dd hh:mm tt").ToLower(),
                ContentType = lesson.EndDate is null ? "Lesson" : "Quiz"
            }));
            // The Grades entry has no Id and is routed by its ContentType alone.
            lessonsMenuItems.Add(new ContentMenuItem {Title = "Grades", ContentType = "Grades"});


            BindableLayout.SetItemsSource(LessonsItemsList, lessonsMenuItems);

            IsLoadingIndicator.IsRunning = false;
            LessonsFrame.IsVisible = true;
        }

        private async void OnLessonSelected(object sender, EventArgs e)
        {
            if (e is not TappedEventArgs tappedEvent) return;

            var parameter = tappedEvent.Parameter;
            if (parameter is not ContentMenuItem selectedItem) return;

            switch (selectedItem.ContentType)
            {
                case "Grades":
                {
                    await Navigation.PushAsync(new CourseGradesPage(_course));
                    break;
                }
                case "Quiz":
                {
                    var selectedQuiz = _quizes.FirstOrDefault(quiz => quiz.Id == selectedItem.Id);
                    if (selectedQuiz is null) return;

                    var start = selectedQuiz.Date;
                    var end = selectedQuiz.EndDate;
                    var now = DateTime.Now;

                    // A quiz opens only when start <= now < end; with a 9:00–10:00 window, a tap
                    // at exactly 10:00 is refused.
                    if (start > now || end <= now)
                    {
                        await DisplayAlert("Quiz", "You cannot currently take the quiz at this time", _.GetString("Cancel"));
                        return;
                    }

                    await Navigation.PushAsync(new CourseQuizPage(selectedQuiz));
                    break;
                }
                // Every other ContentType, in practice "Lesson", is looked up by Id in _lessons.
                default:
                {
                    var selectedLesson = _lessons.FirstOrDefault(lesson => lesson.Id == selectedItem.Id);
                    if (selectedLesson is null) return;

                    await Navigation.PushAsync(new LessonContentPage(_course, selectedLesson));
                    break;
                }
            }
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            await Close();
        }

        /// <summary>
        /// Runs on every appearance, so coming back from a pushed page fetches and rebuilds the
        /// list again.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await InitializeControls();
        }
    }
}
