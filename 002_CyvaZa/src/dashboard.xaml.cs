using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using CyvaZa.Services;
using CyvaZa.net;
using CyvaZa.Services.Api;
using CyvaZa.entity;
using Xamarin.Essentials;
using Xamarin.Forms;
using CyvaZa.Views;
using CyvaZa.Views.Base;
using DewCore.Xamarin.Localization;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.PlatformConfiguration;
using System.Threading.Tasks;
using CyvaZa.Tools;
using CyvaZa.Views.Goal;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class dashboard : TabPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly string _testType;
        private readonly UserInfo _userInfo;

        private UserDashBoardEntity _userDashBoardEntity;

        public dashboard(string testType)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _testType = testType;
            var app = (App)Application.Current;
            // Blocks on the user task so _userInfo is set before any handler builds a URL from its
            // Id.
            _userInfo = app.GetUser().Result;

            InitializeComponent();
            HideToolbar();

            BackButton.Text = testType;
        }

        private async Task InitializeControls()
        {
            InitializeGoals();
        }

        private void InitializeGoals()
        {
            // A null entity, which is its state until a load finishes, and an empty goal list both
            // show the empty label with an empty item source.
            if (_userDashBoardEntity == null || _userDashBoardEntity?.Goals.Count == 0)
            {
                BindableLayout.SetItemsSource(GoalListView, new List<object>());
                NoGoalsLabel.IsVisible = true;
                return;
            }

            var goals = new ObservableCollection<Goal>();
            foreach (var goal in _userDashBoardEntity.Goals)
            {
                // Singular wording only for a score of exactly 1; zero and every other value read
                // "points".
                string scoreText = goal.Score == 1 ? "point" : "points";

                // A blank section means an overall goal. Otherwise the section name is recast to
                // one capital letter plus lowercase and used as a localization key, so "READING"
                // and "reading" both look up "Reading".
                string goalText = string.IsNullOrWhiteSpace(goal.Section)
                                    ? _.GetString("Score") + " "
                                    + goal.Score.ToString()
                                    + " " + scoreText
                                    + _.GetString("overall_on_a_test")
                                    : _.GetString("Score") + " "
                                    + goal.Score.ToString()
                                    + " " + scoreText
                                    + _.GetString("overall_on") + _.GetString(goal.Section[0].ToString().ToUpper() + goal.Section
                                        .Substring(1).ToLower());


                var vm = new Goal
                {
                    Goal_Text = goalText,
                    Goal_ID = goal.Id.ToString(),
                    IsEditVisible = true
                };
                goals.Add(vm);
            }

            BindableLayout.SetItemsSource(GoalListView, goals);
            NoGoalsLabel.IsVisible = false;
        }

        /// <summary>
        /// Clears the cached entity before the request, so a failed or null response leaves it null
        /// rather than showing stale goals or counts.
        /// </summary>
        private async Task LoadUserDashBoardEntity()
        {
            _userDashBoardEntity = null;

            // The endpoint returns snake_case keys; the snake-case naming strategy maps them onto
            // the entity's properties.
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new SnakeCaseNamingStrategy()
                },
                Formatting = Formatting.Indented
            };
            var url = new Uri(string.Format(UrlConstant.USER_DASHBOARD_URL, _testType.ToLower()));

            _userDashBoardEntity = await _apiClient.GetAsync<UserDashBoardEntity>(url, serializerSettings);
        }

        private async void OnAddGoalButtonClicked(object sender, EventArgs e)
        {
            // An id of -1 opens the goal page for a new goal; the edit handler passes a parsed
            // existing id instead.
            await Navigation.PushModalAsync(new GoalPage(_testType, -1));
        }

        private async void OnEditGoalButtonClicked(object sender, EventArgs e)
        {
            // Any sender that is not a button, or a parameter that is missing or not numeric,
            // returns quietly without opening the page.
            if (!(sender is Button editButton))
            {
                return;
            }

            string goalIdString = editButton.CommandParameter as string;
            if (goalIdString == null)
            {
                return;
            }

            if (!int.TryParse(goalIdString, out var goalId))
            {
                return;
            }

            await Navigation.PushModalAsync(new GoalPage(_testType, goalId));
        }

        private async void OnDeleteGoalButtonClicked(object sender, EventArgs e)
        {
            if (!(sender is Button deleteButton) || !(deleteButton.CommandParameter is string goalId))
            {
                return;
            }

            var choice = await DisplayAlert("Delete Goal?", "Are you sure that you want to delete this goal?",
                 "OK", "Cancel");
            if (!choice)
            {
                return;
            }

            // The goal id goes into the URL as the same string that was bound, without parsing.
            var url = new Uri(string.Format(UrlConstant.EDIT_GOAL_URL, _testType.ToLower(), _userInfo.Id, goalId));

            await _apiClient.DeleteAsync(url);

            // The spinner runs only after the delete call returns; the list is then fetched again
            // instead of dropping the item locally.
            IsGoalsLoadingIndicator.IsRunning = true;
            GoalsGrid.IsVisible = false;
            NoGoalsLabel.IsVisible = false;

            await LoadUserDashBoardEntity();
            InitializeGoals();

            GoalsGrid.IsVisible = true;
            IsGoalsLoadingIndicator.IsRunning = false;
        }

        private void OnReadingButtonClicked(object sender, EventArgs e) => Navigation.PushModalAsync(new ReadingPage(_testType));

        private void OnWritingButtonClicked(object sender, EventArgs e) => Navigation.PushModalAsync(new WritingPage(_testType));

        private void OnSpeakingButtonClicked(object sender, EventArgs e) => Navigation.PushModalAsync(new SpeakingPage(_testType));

        private void OnListeningButtonClicked(object sender, EventArgs e) =>  Navigation.PushModalAsync(new ListeningPage(_testType));

        private async void OnRefreshGradesClicked(object sender, EventArgs e)
        {
            IsQuestionsLoadingIndicator.IsRunning = true;
            QuestionsGrid.IsVisible = false;
            await LoadUserDashBoardEntity();
            // On a failed load the spinner keeps running and the questions grid stays hidden.
            if (_userDashBoardEntity == null) { return; }
            string newGradedQuestions = _userDashBoardEntity.NewGradedQuestionCount.ToString();
            // Shows the new graded count, e.g. 3 becomes "3" followed by the localized suffix.
            Goals.Text = newGradedQuestions + _.GetString("New_Questions_graded");
            QuestionsGrid.IsVisible = true;
            IsQuestionsLoadingIndicator.IsRunning = false;
        }

        private async void OnViewQuestionArchiveButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new QuestionsArchive(_testType));
        }

        private async void OnBackButtonClicked(object sender, EventArgs e) => await Close();

        /// <summary>
        /// Goals are redrawn each time the page appears, such as after a goal page closes.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await InitializeControls();
        }
    }
}
