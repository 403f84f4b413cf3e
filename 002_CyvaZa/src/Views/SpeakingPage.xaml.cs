/*
 * Runs a speaking exercise page for one test type by building a SpeakingVM, binding to it, and
 * forwarding each UI event to it. Each time the page appears it first awaits a download for the
 * test type, then starts speaking with the platform audio player. Disappearing is passed to the
 * view model, and a size change reapplies an iOS tab bar padding adjustment.
 */
#pragma warning disable RECS0165 // Asynchronous methods should return a Task instead of void

namespace CyvaZa.Views
{
    using System;
    using System.Threading.Tasks;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using Base;
    using Services;
    using CyvaZa.Extensions;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SpeakingPage : ContentPageBase
    {
        private readonly string _testType;

        private readonly SpeakingVM _viewModel;

        public SpeakingPage(string testType)
        {
            _testType = testType;

            _viewModel = new SpeakingVM();

            // The binding context is set before the XAML is built, so its bindings resolve against
            // the view model from the start.
            BindingContext = _viewModel;

            InitializeComponent();

            // A null test type throws here; "abc" gives the title "ABC Speaking".
            Title = testType.ToUpper() + " Speaking";
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Speaking starts only after this download finishes.
            await _viewModel.DownloadFile(_testType);
            _viewModel.Speaking(DependencyService.Get<IAudioPlayerService>());
        }

        protected override void OnDisappearing()
        {
            _viewModel.OnDisappearing();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            this.FixTabBarPaddingsOnIOsForModal();
        }

        private void PlayAudio_OnClicked(object sender, EventArgs e)
        {
            _viewModel.PlayAudio_OnClicked();
        }

        private void TapGestureRecognizer_RecordButton(object sender, EventArgs e)
        {
            _viewModel.TapGestureRecognizer_RecordButton();
        }

        private void OnStopRecordingButtonClicked(object sender, EventArgs e)
        {
            _viewModel.StopRecording();
        }

        private void OnInstructionTabClicked(object sender, EventArgs e)
        {
            _viewModel.viewPromptButton();
        }

        private void OnActivityTabClicked(object sender, EventArgs e)
        {
            _viewModel.writingResponseButton();         
        }

        private void OnNextQuestionButtonClick(object sender, EventArgs e)
        {
            // The scroll is not awaited, so the next question loads while scrolling back to the
            // top.
            SpeakingTextScrollView.ScrollToAsync(0, 0, false);
            _viewModel.nextQuestion();
        }
    }
}
