/*
 * Lets the user create or edit one study goal, made of a score, one of four sections and an expiry
 * date, and sends it to the goals API for the chosen test type. A goalId of -1 means create. Any
 * other value makes OnAppearing fetch the user's goals and prefill the form from the matching one,
 * and makes save send a PUT instead of a POST. The section buttons share one highlighted button
 * and one selected-section string, and save requires that string to be set. A successful save pops
 * the modal page.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CyvaZa.entity;
using CyvaZa.Extensions;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using DewCore.Xamarin.Localization;
using CyvaZa.UserControls;
using Xamarin.Forms;

namespace CyvaZa.Views.Goal
{
    public partial class GoalPage : Base.ContentPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly UserInfo _userInfo;
        private readonly string _testType;
        /// <summary>
        /// -1 is the sentinel for a new goal and also picks the page title, the HTTP verb and
        /// whether OnAppearing loads data.
        /// </summary>
        private readonly int _goalId;

        // UI
        private string _selectedSection;
        private Button _selectedButton;

        public GoalPage(string testType, int goalId = -1)
        {
            _apiClient = DependencyService.Get<IApiClient>();
            var app = (App)Application.Current;
            // Result blocks until the user is loaded, because save and OnAppearing build their
            // URLs from its Id.
            _userInfo = app.GetUser().Result;
            _testType = testType;
            _goalId = goalId;

            InitializeComponent();
            // right fab menu
            AddMenuItem(UserControls.Icon.Save, OnSaveButtonClicked);

            // set max score text
            var maxOverallScore = _testType.ToUpper() == "TOEFL" ? 30 : 9;
            // TOEFL gives a maximum of 30 and every other test type gives 9, matching the range
            // check in save.
            MaxScoreValueText.Text = $"{_.GetString("out_of")} {maxOverallScore} {_.GetString("overall_on")}";
            Title = _goalId == -1 ? _.GetString("CreateGoal") : _.GetString("Edit_Goal");
        }

        /// <summary>
        /// The previously highlighted button goes back to a transparent background with TBBlue
        /// text, so only one button is shown as selected. On the first call there is no previous
        /// button.
        /// </summary>
        private void SetSelectedButton(Button newSelectedButton)
        {
            if (_selectedButton != null)
            {
                _selectedButton.BackgroundColor = Color.Transparent;
                _selectedButton.TextColor = (Color)Xamarin.Forms.Application.Current.Resources["TBBlue"];
            }

            _selectedButton = newSelectedButton;
            _selectedButton.BackgroundColor = (Color)Xamarin.Forms.Application.Current.Resources["TBBlue"];
            _selectedButton.TextColor = Color.White;
        }

        void OnReadingButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(ReadingButton);
            _selectedSection = "reading";
        }

        void OnWritingButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(WritingButton);
            _selectedSection = "writing";
        }

        void OnSpeakingButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(SpeakingButton);
            _selectedSection = "speaking";
        }

        void OnListeningButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(ListeningButton);
            _selectedSection = "listening";
        }

        private async Task OnSaveButtonClicked()
        {
            // goal score
            if (!int.TryParse(ScoreEntry.Text, out var score))
            {
                // Empty or non-numeric text returns without any alert, unlike an out-of-range
                // number.
                return;
            }
            var maxOverallScore = _testType.ToUpper() == "TOEFL" ? 30 : 9;
            // For a non-TOEFL test, 0 and 10 are rejected and 1 through 9 pass. The text itself,
            // not the parsed int, is what gets posted.
            if (score < 1 || score > maxOverallScore)
            {
                await DisplayAlert("Alert", "Entry invalid.", "OK");
                return;
            }

            // goal section
            if (_selectedSection == null)
            {
                await DisplayAlert("Alert", "You must select a section", "OK");
                return;
            }

            // create goal
            var jsonToPost = new
            {
                goal = new
                {
                    score = ScoreEntry.Text,
                    section = _selectedSection,
                    expires = DatePicker.Date.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ssZ")
                }
            };

            HttpResponseMessage response = null;
            // Create posts to the add URL built from the lower-cased test type and the user id.
            // Edit puts to the edit URL, which also carries the goal id.
            if (_goalId == -1)
            {
                var uri = new Uri(string.Format(UrlConstant.ADD_GOAL_URL, _testType.ToLower(), _userInfo.Id));
                response = await _apiClient.PostAsync(uri, jsonToPost);
            }
            else
            {
                var uri = new Uri(string.Format(UrlConstant.EDIT_GOAL_URL, _testType.ToLower(), _userInfo.Id, _goalId));
                response = await _apiClient.PutAsync(uri, jsonToPost);
            }

            // On failure the page stays open, so the entered values remain and the user can try
            // again.
            if (!response.IsSuccessStatusCode)
            {
                await DisplayAlert("Alert", "Seting Goal Failed", "OK");
                return;
            }

            await Navigation.PopModalAsync();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_goalId == -1)
            {
                return;
            }

            // The add URL is reused for a GET that returns all of the user's goals. If none has
            // this id, the form stays blank but a save would still PUT to that id.
            var uri = new Uri(string.Format(UrlConstant.ADD_GOAL_URL, _testType.ToLower(), _userInfo.Id));
            var goal = (await _apiClient.GetAsync<StudyGoalEntity>(uri)).goals.FirstOrDefault(g => g.Id == _goalId);
            if (goal == null)
            {
                return;
            }

            ScoreEntry.Text = goal.Score.ToString();
            // DateTime.Parse reads the server string using the current culture.
            DatePicker.Date = DateTime.Parse(goal.Expires);
            _selectedSection = goal.Section.ToLower();
            // Lower-casing lets the value match the button strings. An unrecognised section
            // highlights no button, but it is still kept and sent on save.
            switch (_selectedSection)
            {
                case "listening":
                    SetSelectedButton(ListeningButton);
                    break;
                case "reading":
                    SetSelectedButton(ReadingButton);
                    break;
                case "writing":
                    SetSelectedButton(WritingButton);
                    break;
                case "speaking":
                    SetSelectedButton(SpeakingButton);
                    break;
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // This runs on every size allocation, so the padding is reapplied after rotation or
            // resize.
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }
}
