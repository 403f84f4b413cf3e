/*
 * Hosts a reading test page. The constructor makes a fresh view model and sets it as the binding
 * context, then builds the XAML and moves the view model's answer-button stack and image stack
 * into this page's containers. Button and tab handlers pass the work on to view model methods, and
 * two of them first reset a scroll view to the top. The text-changed handler is attached on
 * appearing and removed on disappearing, so entry edits reach the view model only while the page
 * is shown.
 */
using System;
using CyvaZa.Extensions;
using CyvaZa.UserControls;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadingPage : ContentPageBase
    {
        readonly string _testType;

        readonly ReadingVM _viewModel;

        public ReadingPage(string testType)
        {
            _testType = testType;

            _viewModel = new ReadingVM();

            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as soon as they are created.
            BindingContext = _viewModel;

            InitializeComponent();

            // For example, a testType of "abc" gives the title "ABC Reading". A null testType
            // throws here.
            Title = _testType.ToUpper() + " Reading";

            InitializeControls();
        }

        void InitializeControls() 
        {
            var buttonList = _viewModel.AnswerButtonList;
            buttonList.Spacing = 16;
            AnswerButtonList.Children.Add(buttonList);
            ImageStack.Children.Add(_viewModel.ImageStack);
            // If the view model's image stack has been given another parent, it is put back into
            // this container.
            ImageStack.BindingContextChanged += (s, e) => {
                if (_viewModel.ImageStack.Parent != ImageStack)
                    ImageStack.Children.Add(_viewModel.ImageStack);
            };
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
        void OnCheckAnswerButtonClicked(object sender, EventArgs e)
        {
            _viewModel.ConfirmButton_OnClicked();
        }

        void OnNextQuestionButtonClicked(object sender, EventArgs e)
        {
            // Jumps to the top without animation and without awaiting, so the next question's text
            // starts at its beginning.
            ReadingTextScrollView.ScrollToAsync(0, 0, false);
            _viewModel.NextActQuestion();
        }

        void NextQuestion(object sender, EventArgs e)
        {
            QuestionContentScrollView.ScrollToAsync(0, 0, false);
            _viewModel.NextQuestion();
        }

        public void BeginQuestions(object sender, EventArgs e)
        {
            _viewModel.BeginQuestions();
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            EntryQuestion.TextChanged += OnAnswerTextEntryChanged;
            // Only the first appearance downloads, so returning from the full-screen image keeps
            // the question; as async void, a failure surfaces on the UI thread, not to the caller.
            if (_viewModel.data == null)
                await _viewModel.TimedDownload(_testType);
        }

        protected override void OnDisappearing()
        {
            EntryQuestion.TextChanged -= OnAnswerTextEntryChanged;
            base.OnDisappearing();
        }

        protected override void OnSizeAllocated(Double width, Double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs on every size change, after the base layout has finished.
            this.FixTabBarPaddingsOnIOsForModal();
        }
    }

}
