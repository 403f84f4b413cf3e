using System;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.ModelsDTOs;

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
        public QuestionDetailPage(string assessment,string qid,string gradeId)
        {
            _assessment = assessment;
            _questionId = qid;
            _gradeId = gradeId;
            // _questionIdSelected is assigned gradeId, not qid, so the payment handler sends the
            // grade id.
            _questionIdSelected = gradeId;
            _viewModel = new QuestionDetail();
            BindingContext = _viewModel;
            InitializeComponent();

            
        }

        async Task LoadPage()
        {
            await _viewModel.LoadDataBoth(_assessment, _questionId,_gradeId);
            // ScoreList is bound only after LoadDataBoth completes, so it shows the loaded
            // scoreList.
            BindableLayout.SetItemsSource(ScoreList, _viewModel.scoreList);
        }

     
        /// <summary>
        /// async void so the override can await; LoadPage runs on every appearance, so returning to
        /// the page reloads data and rebinds the score list.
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

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Runs after each size allocation so the modal's tab bar paddings are reapplied on
            // every layout pass.
            this.FixTabBarPaddingsOnIOsForModal();
        }

        void TeacherClicked(object b,EventArgs __)
        {if(_viewModel.moredata != null) {
                // The profile opens as a modal and is not awaited, so the handler returns before
                // the push completes.
                Navigation.PushModalAsync(new TeacherProfile(_viewModel.moredata.evaluator.nickname, _viewModel.moredata.evaluator.head_img_url, _viewModel.moredata.evaluator.work_year, _viewModel.moredata.evaluator.degree, _viewModel.moredata.evaluator.description, _viewModel.moredata.evaluator.experience, _viewModel.moredata.evaluator.university));

            }

        }
        public async void Payment_For_GradeClicked(object sender, EventArgs e)
        {
            await _viewModel.Payment_For_Grade_Clicked(_questionIdSelected);
        }




    }
}
