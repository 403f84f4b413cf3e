/*
 * Shows a quiz for one lesson. The constructor keeps the lesson, hides the toolbar and puts the
 * lesson title on the back button. Each time the page appears, it fetches the quiz by lesson id. A
 * null result raises an alert; otherwise it sets the title label and walks the quiz items by
 * question type and answer type.
 */
using System;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services.Api;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using CyvaZa.Views.Base;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseQuizPage : TabPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly Lesson _quiz;
        /// <summary>
        /// Set only by InitializeControls, then read by GenerateQuizForm, so the form step must
        /// follow a non-null fetch.
        /// </summary>
        private CourseQuiz _courseQuiz;

        public CourseQuizPage(Lesson lesson)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _quiz = lesson;
            // Must come before BackButton is used, since it creates the controls named in XAML.
            InitializeComponent();
            HideToolbar();
            BackButton.Text = _quiz.Title;
        }

        private async Task InitializeControls()
        {
            // The lesson id fills the QUIZ_URL format placeholder to build the request address.
            var url = new Uri(string.Format(UrlConstant.QUIZ_URL, _quiz.Id));
            _courseQuiz = await _apiClient.GetAsync<CourseQuiz>(url);
            // Returning here means GenerateQuizForm never runs on a null quiz.
            if (_courseQuiz == null)
            {
                await DisplayAlert("Quiz", "Something went wrong", _.GetString("Cancel"));
                return;
            }

            QuizTitleLabel.Text = _courseQuiz.Title;
            GenerateQuizForm();
        }

        private void GenerateQuizForm()
        {
            foreach (var quizDatum in _courseQuiz.QuizData)
            {
                switch (quizDatum.QType)
                {
                    case "audio":
                        break;

                    case "image":
                        break;

                    case "written":
                        break;

                    default:
                        break;
                }

                switch (quizDatum.AType)
                {
                    case "Written":
                    case "verbal":
                    case "Mcsa":

                        break;
                    case "Mcma":

                        break;
                }
            }
        }

        private void DisplayNext()
        {
        }

        private void DisplayPrev()
        {
        }

        private void SubmitQuiz()
        {
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            await Close();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, so coming back to the page fetches the quiz again.
            await InitializeControls();
        }
    }
}
