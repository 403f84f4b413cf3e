/*
 * Shows one question's detail as two tabs, a prompt and a response, backed by a QuestionDetail
 * view model that the constructor creates and sets as the binding context. On first appearance the
 * page has the view model load data for the assessment and question id, then adds the view model's
 * two grids to their containers on the page. The selected tab is tracked only through label text
 * colors: black marks the selected tab, and the tab handlers and SwitchView read those colors to
 * decide whether to toggle. The audio buttons pass straight through to the view model.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using CyvaZa.Extensions;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;

namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RLQuestionDetailPage : ContentPageBase
	{
		readonly string _assessment;
		readonly string _questionId;
        readonly QuestionDetail _viewModel;

        public RLQuestionDetailPage
		(
			string assessment,
			string qid
		)
		{
			_assessment = assessment;
			_questionId = qid;
            _viewModel = new QuestionDetail();
            BindingContext = _viewModel;

			InitializeComponent();

			// The prompt tab starts selected, and these colors are the state the tab handlers read
			// later.
			viewPrompt.TextColor = Color.Black;
			Response.TextColor = Color.FromHex("#979797");
		}

		private async Task LoadPage()
		{
            await _viewModel.LoadRLData(_assessment, _questionId);
            PromptGridContent.Children.Add(_viewModel.PromptGrid);
            QuestionGridContent.Children.Add(_viewModel.QuestionGrid);

            // Hides the response grid after loading so only the prompt content shows, matching the
            // tab colors set in the constructor.
            QuestionGrid.IsVisible = false;
        }

        private void OnPlayAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.PlayAudio_OnClicked();
        }

        private void OnStopAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.StopButton_OnClicked();
        }

        private void OnResumeAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.ResumeButton_OnClicked();
        }

        private void OnPauseAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.PawsButton_OnClicked();
        }

        private void OnInstructionTabClicked(object sender, EventArgs e)
        {
            // Switches only when the other tab is selected, so clicking the current tab does
            // nothing.
            if(Response.TextColor == Color.Black)
            {
                SwitchView();
            }
        }

        protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Only the first appearance loads, so returning to the page keeps its grids and tab.
			if (_viewModel.QuestionData == null)
				await LoadPage();
		}

		protected override void OnSizeAllocated
		(
			double width,
			double height
		)
		{
			base.OnSizeAllocated(width, height);
			/* Fix the weird padding above tab bar */
			this.FixTabBarPaddingsOnIOsForModal();
		}

        private void OnActivityTabClicked(object sender, EventArgs e)
        {
            if(viewPrompt.TextColor == Color.Black)
            {
                SwitchView();
            }
        }

        /// <summary>
        /// Flips to the tab that is not current, judged by Response's color alone: if it is black,
        /// the response tab is showing and the page returns to the prompt.
        /// </summary>
        private void SwitchView()
        {
            if (Response.TextColor == Color.Black)
            {
                viewPrompt.TextColor = Color.Black;
                Response.TextColor = Color.FromHex("#979797");
                viewPromptUnderLine.BackgroundColor = Color.FromHex("#097ABE");
                ResponseUnderline.BackgroundColor = Color.FromHex("#979797");

                PromptGrid.IsVisible = true;
                QuestionGrid.IsVisible = false;
            }
            else
            {
                Response.TextColor = Color.Black;
                viewPrompt.TextColor = Color.FromHex("#979797");
                viewPromptUnderLine.BackgroundColor = Color.FromHex("#979797");
                ResponseUnderline.BackgroundColor = Color.FromHex("#097ABE");

                PromptGrid.IsVisible = false;
                QuestionGrid.IsVisible = true;
            }
            // Scrolls back to the top so the newly shown tab opens at its beginning.
            ContentScrollView.ScrollToAsync(0, 0, false);
        }
	}
}
