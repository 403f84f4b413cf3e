/*
 * Dashboard tab page for one test type. Each time the page appears it fetches the user's dashboard
 * entity from the API, turns its goals into localized rows, and fills in the graded-question count
 * and the suggested-focus text. Goal rows are built in code by GoalRowTemplate, whose edit and
 * delete buttons call back into this page's handlers with the goal id as their command parameter.
 * The delete and refresh handlers re-fetch the whole entity and redraw only their own section.
 * _userDashBoardEntity is the shared state: LoadUserDashBoardEntity must run before
 * InitializeGoals or the labels read it.
 */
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
using System.Threading.Tasks;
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

        /// <summary>
        /// Set by each LoadUserDashBoardEntity call; null before the first load and after a load
        /// that yields no entity.
        /// </summary>
        private UserDashBoardEntity _userDashBoardEntity;

        /// <summary>
        /// The test type is lowercased for every API URL and shown unchanged as the back button
        /// text; the user is read synchronously through .Result, so the constructor waits until
        /// GetUser completes.
        /// </summary>
        public dashboard(string testType)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _testType = testType;
            var app = (App)Application.Current;
            _userInfo = app.GetUser().Result;

            InitializeComponent();
            HideToolbar();
            // The template is built in code and handed this page, so each row's buttons subscribe
            // to this instance's handlers.
            BindableLayout.SetItemTemplate(GoalListView, new DataTemplate(() => new GoalRowTemplate { page = this }.LoadDataTemplate()));

            BackButton.Text = testType;
        }

        private async Task InitializeControls()
        {
            await Populate_Focus();
        }

        private void InitializeGoals()
        {
            // A missing entity and an empty goal list are handled alike: the list is cleared and
            // the no-goals label is shown.
            if (_userDashBoardEntity == null || _userDashBoardEntity?.Goals.Count == 0)
            {
                BindableLayout.SetItemsSource(GoalListView, new List<object>());
                NoGoalsLabel.IsVisible = true;
                return;
            }

            var goals = new ObservableCollection<Goal>();
            foreach (var goal in _userDashBoardEntity.Goals)
            {
                // Only a score of exactly 1 takes the singular word; 0 and 2 both give "points".
                string scoreText = goal.Score == 1 ? "point" : "points";

                // With no section the text is the localized "Score", the number, the unit and the
                // "overall on a test" suffix; with a section such as "READING", it is recased to
                // "Reading" and that word is itself looked up as a localization key.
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


                // The id is stored as a string because both row buttons bind their
                // CommandParameter to it.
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

        private async Task LoadUserDashBoardEntity()
        {
            // Cleared first, so if the request throws, the field stays null and the assignment
            // below never runs.
            _userDashBoardEntity = null;

            // Snake case maps JSON names such as new_graded_question_count onto
            // NewGradedQuestionCount; indented formatting only affects serialization.
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new SnakeCaseNamingStrategy()
                },
                Formatting = Formatting.Indented
            };
            // The lowercased test type fills the first placeholder of the dashboard URL.
            var url = new Uri(string.Format(UrlConstant.USER_DASHBOARD_URL, _testType.ToLower()));

            _userDashBoardEntity = await _apiClient.GetAsync<UserDashBoardEntity>(url, serializerSettings);
        }

        private async void OnAddGoalButtonClicked(object sender, EventArgs e)
        {
            // Passes -1 as the goal id, where the edit handler passes an id parsed from the row.
            await Navigation.PushModalAsync(new GoalPage(_testType, -1));
        }

        private async void OnEditGoalButtonClicked(object sender, EventArgs e)
        {
            // A sender that is not a button, or a parameter that is missing or not an integer, is
            // ignored without feedback.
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
            // Unlike edit, the goal id string goes into the URL without being parsed as an
            // integer.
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

            // Placeholders are filled in order: lowercased test type, user id, goal id.
            var url = new Uri(string.Format(UrlConstant.EDIT_GOAL_URL, _testType.ToLower(), _userInfo.Id, goalId));

            await _apiClient.DeleteAsync(url);

            // After the delete the goals section is hidden behind its spinner while the entity is
            // re-fetched; the count and focus labels are not refreshed here.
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
            // A null entity returns at this point, before the label, the grid and the spinner are
            // updated.
            if (_userDashBoardEntity == null) { return; }
            string newGradedQuestions = _userDashBoardEntity.NewGradedQuestionCount.ToString();
            GradedQuestionsLabel.Text = newGradedQuestions + _.GetString("New_Questions_graded");
            QuestionsGrid.IsVisible = true;
            IsQuestionsLoadingIndicator.IsRunning = false;
        }

        private async void OnViewQuestionArchiveButtonClicked(object sender, EventArgs e)
        {
            await Navigation.PushModalAsync(new QuestionsArchive(_testType));
        }

        private async void OnBackButtonClicked(object sender, EventArgs e) => await Close();

        /// <summary>
        /// Runs on every appearance, so the dashboard is fetched again each time the page is shown.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await InitializeControls();
        }

        /// <summary>
        /// Row view model; the template binds to these property names as strings, so renaming one
        /// breaks its binding without a compile error.
        /// </summary>
        public class Goal
        {
            public string Goal_Text { get; set; }
            public string Goal_ID { get; set; }
            public bool IsEditVisible { get; set; }

        }

        /// <summary>
        /// Hides both sections behind their spinners, loads once, then fills goals, graded count
        /// and focus text before showing both sections again.
        /// </summary>
        private async Task Populate_Focus()
        {
            IsGoalsLoadingIndicator.IsRunning = true;
            IsQuestionsLoadingIndicator.IsRunning = true;
            QuestionsGrid.IsVisible = false;
            GoalsGrid.IsVisible = false;
            NoGoalsLabel.IsVisible = false;

            await LoadUserDashBoardEntity();
            InitializeGoals();

            // With a null entity the ?. yields null, and concatenating null leaves only the
            // localized suffix in the label.
            GradedQuestionsLabel.Text = _userDashBoardEntity?.NewGradedQuestionCount + _.GetString("New_Questions_graded");


            FocusText.Text = _userDashBoardEntity?.SuggestedFocus.Message;

            QuestionsGrid.IsVisible = true;
            GoalsGrid.IsVisible = true;
            IsGoalsLoadingIndicator.IsRunning = false;
            IsQuestionsLoadingIndicator.IsRunning = false;
        }

        /// <summary>
        /// Each row is a three-column grid: an auto-width edit button, a label that takes the
        /// remaining width, and an auto-width delete button.
        /// </summary>
        private sealed class GoalRowTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, since the Clicked handlers and the font
            /// lookup both go through it.
            /// </summary>
            internal dashboard page;

            internal object LoadDataTemplate ()
            {
			Grid goalGrid = new Grid { };
			goalGrid.SetValue (Element.AutomationIdProperty, "Goal");
			// Vertical row padding is 16 on tablets and 8 on phones.
			goalGrid.Padding = new OnIdiom<Thickness> {
			Tablet = new Thickness (0, 16),
			Phone = new Thickness (0, 8)};
			goalGrid.ColumnDefinitions.Add (new ColumnDefinition {
			Width=GridLength.Auto});
			goalGrid.ColumnDefinitions.Add (new ColumnDefinition ());
			goalGrid.ColumnDefinitions.Add (new ColumnDefinition {
			Width=GridLength.Auto});
			Button editButton = new Button { };
			editButton.SetValue (Grid.ColumnProperty, 0);
			editButton.SetValue (Element.AutomationIdProperty, "GoalEditButton");
			editButton.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);
			editButton.SetValue (VisualElement.WidthRequestProperty, 44d);
			editButton.Clicked+= page.OnEditGoalButtonClicked;
			// The edit handler receives the bound Goal_ID string from this parameter and parses it
			// back to an int.
			editButton.SetBinding (Button.CommandParameterProperty, new Binding ("Goal_ID"));
			editButton.FontFamily = FindFontResource ("FAL");
			editButton.FontSize = 18;
			// Both buttons follow IsEditVisible, which InitializeGoals sets true for every goal.
			editButton.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsEditVisible"));
			editButton.SetValue (Button.TextProperty, UserControls.Icon.Pencil);
			editButton.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
			goalGrid.Children.Add (editButton);
			Label goalLabel = new Label { };
			goalLabel.SetValue (Grid.ColumnProperty, 1);
			goalLabel.SetValue (Element.AutomationIdProperty, "GoalLabel");
			goalLabel.SetValue (View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
			goalLabel.SetBinding (Label.TextProperty, new Binding ("Goal_Text"));
			goalLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
			goalGrid.Children.Add (goalLabel);
			Button deleteButton = new Button { };
			deleteButton.SetValue (Grid.ColumnProperty, 2);
			deleteButton.SetValue (Element.AutomationIdProperty, "GoalDeleteButton");
			deleteButton.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);
			deleteButton.SetValue (VisualElement.WidthRequestProperty, 44d);
			// Delete uses the same Goal_ID binding as edit but passes the string straight into the
			// URL.
			deleteButton.Clicked+= page.OnDeleteGoalButtonClicked;
			deleteButton.SetBinding (Button.CommandParameterProperty, new Binding ("Goal_ID"));
			deleteButton.FontFamily = FindFontResource ("FAL");
			deleteButton.FontSize = 18;
			deleteButton.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsEditVisible"));
			deleteButton.SetValue (Button.TextProperty, UserControls.Icon.Trash);
			deleteButton.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
			goalGrid.Children.Add (deleteButton);
			return goalGrid;
            }

            /// <summary>
            /// Looks in the page's resources first and falls back to the application dictionary;
            /// the value found is cast to string as a font family name.
            /// </summary>
            private string FindFontResource (string key)
            {
			if (page.Resources.TryGetValue (key, out object value))
				return (string)value;
			return (string)Application.Current.Resources[key];
            }
        }

        /// <summary>
        /// Nested interface declaring a single CloseApp method.
        /// </summary>
        public interface IAndroidMethods
		{
            void CloseApp();
        }
    }
}
