using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DewXamarinLocalization;
using CyvaZa.ViewModels;
using Microsoft.AppCenter.Analytics;
using CyvaZa.Backend.Models;
using CyvaZa.ViewModels.Base;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuestionDetailPage : Base.ContentPageBase
    {
        public QuestionDetailPage()
        {
			InitializeComponent();
		}

        /// <summary>
        /// Tapping the teacher row toggles TeachersNotesVis.
        /// </summary>
        public void TeacherClicked(object sendEr, EventArgs e){
			if(TeachersNotesVis == true){TeachersNotesVis = false; } 
			else if(TeachersNotesVis == false){TeachersNotesVis = true;}
        }

		public void Payment_For_GradeClicked(object sendEr, EventArgs e)
		{
			// Logged before navigating, so each unlock tap is counted.
			AppCenterAnalyticsHelper.TrackEvent(AppCenterAnalyticsHelper.Events.PaymentForGradeScreenShow);
			// Inserting the payment page below this one and then popping swaps this page out, so
			// Back from payment skips this screen.
			this.Navigation.InsertPageBefore(new PaymentForGradePage(), this);
			Navigation.PopAsync();
		}
    }
}
