/*
 * Shows the detail page for one question, whose data comes from a QuestionDetail view model that
 * is also the page's binding context. Each time the page appears it loads data for the assessment,
 * question and grade ids given at construction, then binds the view model's scoreList to ScoreList
 * through a code-built item template. Tapping the evaluator opens a modal profile page. Paying for
 * a grade reloads the page unless the view model's FeedbackVis is true afterwards.
 */
using System;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CyvaZa.Extensions;
using System.Threading.Tasks;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionDetailPage : ContentPageBase
    {
       
        readonly string _assessment;
        readonly string _gradeId;
        readonly string _questionId;
        readonly string _questionIdSelected;
        readonly QuestionDetail _viewModel;
        /// <summary>
        /// The ids are only stored here; nothing is fetched until the page appears.
        /// </summary>
        public QuestionDetailPage(string assessment,string qid,string gradeId)
        {
            _assessment = assessment;
            _questionId = qid;
            _gradeId = gradeId;
            _questionIdSelected = gradeId;
            _viewModel = new QuestionDetail();
            BindingContext = _viewModel;
            InitializeComponent();
            // This must come after InitializeComponent, because ScoreList is created from the XAML
            // there.
            BindableLayout.SetItemTemplate(ScoreList, CreateScoreItemTemplate());

            
        }

        /// <summary>
        /// The items source is set only after the data load finishes, so ScoreList shows scoreList
        /// as it stands at that moment. Each call sets it again.
        /// </summary>
        async Task LoadPage()
        {
            await _viewModel.LoadDataBoth(_assessment, _questionId,_gradeId);
            BindableLayout.SetItemsSource(ScoreList, _viewModel.scoreList);
        }

     
        /// <summary>
        /// This runs on every appearance, including a return from the TeacherProfile modal, so the
        /// data is fetched again each time.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await LoadPage();
        }

        protected override void OnDisappearing()
        {
            _viewModel.OnDisappearing();
            base.OnDisappearing();
        }

        /// <summary>
        /// The extension runs again after every size allocation, so it also covers later rotations
        /// and resizes.
        /// </summary>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            this.FixTabBarPaddingsOnIOsForModal();
        }

        /// <summary>
        /// Nothing opens until the view model has loaded moredata. The navigation task is not
        /// awaited.
        /// </summary>
        void TeacherClicked(object sender, EventArgs e)
        {if(_viewModel.moredata != null) {
                Navigation.PushModalAsync(new TeacherProfile(_viewModel.moredata.evaluator.nickname, _viewModel.moredata.evaluator.head_img_url, _viewModel.moredata.evaluator.work_year, _viewModel.moredata.evaluator.degree, _viewModel.moredata.evaluator.description, _viewModel.moredata.evaluator.experience, _viewModel.moredata.evaluator.university));

            }

        }
        public async void Payment_For_GradeClicked(object sender, EventArgs e)
        {
            await _viewModel.Payment_For_Grade_Clicked(_questionIdSelected);
            // The page reloads only when FeedbackVis is false once the payment call has finished.
            if (!_viewModel.FeedbackVis)
                await LoadPage();
        }

        #region ↓↓Score list item template ---------------------------------------------------------------------
        /// <summary>
        /// The factory runs once per item, so every row gets its own views, bound to that item's
        /// ScoreLabel, Score, Color and MaxScore.
        /// </summary>
        private DataTemplate CreateScoreItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = -10
                };

                var scoreLabel = new Label
                {
                    LineBreakMode = LineBreakMode.NoWrap,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                scoreLabel.SetBinding(Label.TextProperty, "ScoreLabel");
                itemLayout.Children.Add(scoreLabel);

                var scoreGrid = new Grid();
                // The two fixed 30-unit columns hold the "0" and max labels, and the bar takes the
                // remaining width.
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                scoreGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

                var minScoreLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Text = "0",
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(minScoreLabel, 0);
                scoreGrid.Children.Add(minScoreLabel);

                var scoreBar = new ProgressBar
                {
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Scale = 3,
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    WidthRequest = 90
                };
                Grid.SetColumn(scoreBar, 1);
                scoreBar.SetBinding(ProgressBar.ProgressProperty, "Score");
                scoreBar.SetBinding(ProgressBar.ProgressColorProperty, "Color");
                scoreGrid.Children.Add(scoreBar);

                var maxScoreLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    LineBreakMode = LineBreakMode.NoWrap,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetColumn(maxScoreLabel, 2);
                maxScoreLabel.SetBinding(Label.TextProperty, "MaxScore");
                scoreGrid.Children.Add(maxScoreLabel);

                itemLayout.Children.Add(scoreGrid);
                return itemLayout;
            });
        }
        #endregion




    }
}
