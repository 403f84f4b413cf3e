/*
 * Links a listening page for the given test type to a new ListeningVM. The page binds to the view
 * model, mounts the views it builds (answer buttons and image stacks) into XAML containers, and
 * forwards every XAML event to a view-model method. Data downloads on appearance while the view
 * model has none, and disappearing hands cleanup to the view model.
 */
using System;
using CyvaZa.Extensions;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListeningPage : ContentPageBase
    {
        readonly string _testType;

        readonly ListeningVM _viewModel;

        public ListeningPage(string testType)
        {
            _testType = testType;

            _viewModel = new ListeningVM();

            // Set before InitializeComponent so the bindings it creates find the view model at
            // once.
            BindingContext = _viewModel;

            // Must come before the lines below, which use the named XAML elements it assigns.
            InitializeComponent();

            // _testType must not be null, or ToUpper throws; "ielts" gives the title "IELTS
            // Listening".
            Title = _testType.ToUpper() + " Listening";

            var buttonList = _viewModel.AnswerButtonList;
            buttonList.Spacing = 16;
            AnswerButtonList.Children.Add(buttonList);
            ImageStack.Children.Add(_viewModel.ImageStack);
            InstructionsImageStack.Children.Add(_viewModel.InstructionsImageStack);
            ImageBoxStack.Children.Add(_viewModel.ImageBoxStack);
        }

        void OnAnswerTextEntryChanged(object sender, EventArgs e)
        {
            _viewModel.OnAnswerTextEntryChanged();
        }
        void OnInstructionTabClicked(object sender, EventArgs e)
        {
            _viewModel.viewPromptButton();
        }
        void OnActivityTabClicked(object sender, EventArgs e)
        {
            _viewModel.writingResponseButton();
        }
        void OnPlayAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.PlayAudio_OnClicked();
        }
        void OnPauseAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.PawsButton_OnClicked();
        }
        void OnResumeAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.ResumeButton_OnClicked();
        }
        void OnStopAudioButtonClicked(object sender, EventArgs e)
        {
            _viewModel.StopButton_OnClicked();
        }
        void OnCheckAnswerButtonClicked(object sender, EventArgs e)
        {
            _viewModel.ConfirmButton_OnClicked();
        }

        void OnNextQuestionButtonClicked(object sender, EventArgs e)
        {
            // The scroll to the top is not awaited, so the next question loads while it runs;
            // false skips the animation.
            ListeningTextScrollView.ScrollToAsync(0, 0, false);
            _viewModel.NextActQuestion();
        }

        void NextQuestion(object sender, EventArgs e)
        {
            QuestionContentScrollView.ScrollToAsync(0, 0, false);
            _viewModel.NextQuestion();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            // Once data is set, returning to the page does not download again.
            if (_viewModel.data == null)
                await _viewModel.TimedDownload(_testType);
        }

        protected override void OnDisappearing()
        {
            _viewModel.OnDisappearing();
            base.OnDisappearing();
        }

        protected override void OnSizeAllocated(Double width, Double height)
        {
            base.OnSizeAllocated(width, height);
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }

}
