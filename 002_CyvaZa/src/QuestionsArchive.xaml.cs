/*
 * Shows archived grades for one test type, which is fixed when the page is built, and lets the
 * user pick a subject with one of four buttons. Each button highlights itself, sets the table
 * title from a localized string, then asks the shared view model to load that subject's grades
 * while a spinner runs. The list is bound once to the view model's Grades collection. Tapping a
 * graded row opens a detail page chosen by the row's category.
 */
using System;
using System.Threading.Tasks;
using CyvaZa.ViewModels;
using CyvaZa.Views;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using DewCore.Xamarin.Localization;
using CyvaZa.Extensions;

namespace CyvaZa
{
    public partial class QuestionsArchive : ContentPageBase
    {
        /// <summary>
        /// Subject keys sent to the view model and compared, case-sensitively, with each row's
        /// category.
        /// </summary>
        private const string Listening = "listening";

        private const string Reading = "reading";

        private const string Speaking = "speaking";

        private const string Writing = "writing";

        private readonly QuestionArchiveVM _viewModel;
        private readonly string _testType;
        private Button _selectedButton;

        
        /// <summary>
        /// Rows come from the view model's Grades collection, assigned once here, so every later
        /// load works through this same view model instance.
        /// </summary>
        public QuestionsArchive (string testType)
		{
            _viewModel = new QuestionArchiveVM();
            InitializeComponent ();
            _testType = testType;

            BindingContext = _viewModel;
            QuestionLV.ItemsSource = _viewModel.Grades;
        }

        /// <summary>
        /// Keeps one button highlighted: the previous one goes back to transparent with TBBlue
        /// text, and the new one gets a TBBlue fill and white text. On the first call there is no
        /// previous button, so only the new one is styled.
        /// </summary>
        private void SetSelectedButton(Button newSelectedButton)
        {
            if (_selectedButton != null)
            {
                _selectedButton.BackgroundColor = Color.Transparent;
                _selectedButton.TextColor = (Color)Application.Current.Resources["TBBlue"];
            }
            _selectedButton = newSelectedButton;
            _selectedButton.BackgroundColor = (Color)Application.Current.Resources["TBBlue"];
            _selectedButton.TextColor = Color.White;
        }

        /// <summary>
        /// The subject handlers all follow these steps; the title changes before the awaited load
        /// starts.
        /// </summary>
        private async void OnReadingButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(ReadingButton);
            TableTitleLabel.Text = _.GetString("Reading_Grades");

            await LoadGradesData(Reading);
        }

        private async void OnWritingButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(WritingButton);
            TableTitleLabel.Text = _.GetString("Writing_Grades");


            await LoadGradesData(Writing);
        }

        private async void OnSpeakingButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(SpeakingButton);
            TableTitleLabel.Text = _.GetString("Speaking_Grades");


            await LoadGradesData(Speaking);
        }

        private async void OnListeningButtonClicked(object sender, EventArgs e)
        {
            SetSelectedButton(ListeningButton);
            TableTitleLabel.Text = _.GetString("Listening_Grades");


            await LoadGradesData(Listening);
        }
        /// <summary>
        /// The spinner runs only around the awaited load, and the test type is passed lowercased,
        /// like the subject keys.
        /// </summary>
        private async Task LoadGradesData(string subject)
        {
            IsLoadingIndicator.IsRunning = true;
            await _viewModel.LoadDataArchive(subject, _testType.ToLower());
            IsLoadingIndicator.IsRunning = false;
        }

        /// <summary>
        /// Rows that are not of the expected cell type are ignored. A graded writing or speaking
        /// row opens a detail page by question set and grade IDs, and a reading or listening row
        /// opens one by score ID. A category matching none of the four keys does nothing.
        /// </summary>
        private async void OnListItemTapped(object sender, ItemTappedEventArgs e)
        {
            var cell = e.Item as QuestionArchiveVM.GradeCell;
            if (cell == null)
                return;
            var gradeID = cell.GradeID;
            var questionSetID = cell.QuestionSetId;
            var scoreID = cell.ScoreID;


            // The status must equal "GRADED" exactly, including case; any other status only shows
            // the alert.
            if (cell.Status.Equals("GRADED") == false)
            {
                await DisplayAlert("Please Wait", "These results will be available soon", "Ok");
            }
            else if (cell.category.Equals(Writing) || cell.category.Equals(Speaking))
            {
                await Navigation.PushModalAsync(new QuestionDetailPage(_testType.ToLower(), questionSetID, gradeID));
            }
            else if (cell.category.Equals(Listening) || cell.category.Equals(Reading))
            {
                await Navigation.PushModalAsync(new RLQuestionDetailPage(_testType.ToLower(), scoreID));
            }
        }
        #region - Overrides -

        /// <summary>
        /// Base layout runs first, and the modal padding adjustment is then applied again on every
        /// size change.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // fix padding on IOs for Modal
            this.FixTabBarPaddingsOnIOsForModal();
        }
        #endregion
    }
}
