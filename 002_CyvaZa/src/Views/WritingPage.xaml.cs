/*
 * Code-behind for a writing test page, which forwards its user actions to a WrittingVM. The
 * constructor creates the view model and makes it the binding context. It builds the XAML, sets
 * the title from the test type and places the view model's image view inside ImageStack. The
 * button and tab handlers delegate to the view model. Both appearing and the download button start
 * a timed download for the same test type.
 */
using System;
using CyvaZa.Extensions;
using CyvaZa.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    
    public partial class WritingPage
    {
        //==================================================================================\\
        //Fields
        //==================================================================================\\

        #region Fields

        private readonly string _testType;
        /// <summary>
        /// Created once per page and used by every handler, so question and answer state lives in
        /// the view model.
        /// </summary>
        private readonly WrittingVM _viewModel;

        #endregion

        //==================================================================================\\
        //Constructor
        //==================================================================================\\

        #region Constructor

        public WritingPage(string testType)
        {
            _testType = testType;
            _viewModel = new WrittingVM();
            // Set before InitializeComponent so the elements it creates inherit the view model as
            // they are added.
            BindingContext = _viewModel;
            InitializeComponent();
            // For example, "abc" gives "ABC Writing"; a null testType throws here.
            Title = testType.ToUpper() + " Writing";
            // Must follow InitializeComponent, because ImageStack is created by it.
            ImageStack.Children.Add(_viewModel.ImageStack);
        }

        #endregion

        //==================================================================================\\
        //Methods
        //==================================================================================\\

        #region Event Handlers

        SizeRequest tempSizeRequest;
        
        private async void OnCheckAnswerButtonClicked(object sender,
            EventArgs e)
        {
            await _viewModel.Submit();
        }

        private void OnNextQuestionButtonClicked(object sender,
            EventArgs e)
        {
            // Jumps to the top without animation so the next question's text starts unscrolled.
            WritingTextScrollView.ScrollToAsync(0, 0, false);
           _viewModel.nextQuestion();
        }

        private void OnInstructionTabClicked(object sender,
            EventArgs e)
        {
            _viewModel.viewPromptButton();
        }

        private void OnActivityTabClicked(object sender,
            EventArgs e)
        {
            _viewModel.writingResponseButton();
        }
        
        #endregion

        #region Overridden Methods

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            
            // Runs on every appearance, so returning to this page downloads again.
            await _viewModel.TimedDownload(_testType);
        }

        protected override void OnSizeAllocated(double width,
            double height)
        {
            base.OnSizeAllocated(width, height);
            // Runs on each size allocation, after the base layout.
            this.FixTabBarPaddingsOnIOsForModal();
        }

#endregion

        private async void Download_Clicked(object sender, EventArgs e)
        {
            
            await _viewModel.TimedDownload(_testType);
        }

        private void txtEntry_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
           // Passes the sender and event args on unchanged.
           _viewModel.txtEntry_TextChanged(sender, e);
        }
    }
}
