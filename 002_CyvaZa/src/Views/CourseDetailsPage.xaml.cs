/*
 * Shows one course's details through a view model built from the given id; an order tap asks that
 * view model for a plan, then opens payment with the plan and course id.
 */
using System;
using Xamarin.Forms;
using CyvaZa.ViewModels;
using DewCore.Xamarin;
using Xamarin.Forms.Xaml;
using CyvaZa.entity;
using FFImageLoading.Transformations;
using FFImageLoading.Forms.Platform;
using FFImageLoading.Forms;
using DewCore.Xamarin.Localization;
using CyvaZa.Views.Payment;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CourseDetailsPage : CyvaZa.Views.Base.ContentPageBase
    {
        string _id;
        CourseDetailVM VM;
        public CourseDetailsPage(string id)
        {
            _id = id;
            InitializeComponent();
            VM = new CourseDetailVM(id);
            BindingContext = VM;
            if (Device.Idiom.Equals(TargetIdiom.Tablet))
            {
                // This must follow InitializeComponent, which creates MainContentLayout; tablets
                // get 32-unit side margins.
                MainContentLayout.Padding = new Thickness(32, 0, 32, 8);
            }
        }

        async void OrderTapped(Object sender, System.EventArgs args)
        {
            CustomPlan plans = await VM.OrderTappedVM(sender, args);
            // With no plan returned, the page stays put.
            if (plans == null) return;
            await Navigation.PushAsync(new PaymentTabbedPage(plans,VM.CourseId));
        }
    }
}
