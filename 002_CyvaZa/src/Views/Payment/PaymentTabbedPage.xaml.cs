/*
 * Payment screen with two tabs, course plans and study credits, each wrapped in its own
 * NavigationPage with a localized title; the parameterless constructor passes null for both the
 * plan and the course id.
 */
using System.Text;
using CyvaZa.Views.Base;
using CyvaZa.entity;
using DewCore.Xamarin.Localization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views.Payment
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PaymentTabbedPage : TabbedPageBase
	{
		public PaymentTabbedPage() : this(null, null) { }

		public PaymentTabbedPage(CustomPlan customPlan, int? courseId)
		{
			InitializeComponent();
			Children.Add(new NavigationPage(new PaymentCoursePlansPage(customPlan, courseId)) { Title = _.GetString("Course_Plans") }); 
			Children.Add(new NavigationPage(new PaymentStudyCredits(customPlan)) { Title = _.GetString("Study_Credits") });
		}
	}
}
