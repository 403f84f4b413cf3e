using DewCore.Xamarin.Localization;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using CyvaZa.Utils;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa
{
	[XamlCompilationAttribute(XamlCompilationOptions.Compile)]
	public partial class dashboard : TabPageBase
	{
        /// <summary>
        /// Row item for the goals list; IsEditVisible controls the edit control per goal.
        /// </summary>
        public class Goal
        {
            public string Goal_Text { get; set; }
            public string Goal_ID { get; set; }
            public bool IsEditVisible { get; set; }

        }

        private async Task Populate_Focus()
        {
            IsGoalsLoadingIndicator.IsRunning = true;
            IsQuestionsLoadingIndicator.IsRunning = true;
            QuestionsGrid.IsVisible = false;
            GoalsGrid.IsVisible = false;
            NoGoalsLabel.IsVisible = false;

            // Grids stay hidden and indicators spin until the entity load finishes; goals are
            // initialized only after it.
            await LoadUserDashBoardEntity();
            InitializeGoals();

            // If the entity is null, the count part is null and concatenation treats it as empty,
            // so only the localized suffix shows.
            Goals.Text = _userDashBoardEntity?.NewGradedQuestionCount + @_.GetString("New_Questions_graded");


            FocusText.Text = _userDashBoardEntity?.SuggestedFocus.Message;

            QuestionsGrid.IsVisible = true;
            GoalsGrid.IsVisible = true;
            IsGoalsLoadingIndicator.IsRunning = false;
            IsQuestionsLoadingIndicator.IsRunning = false;
        }
	}
}
