/*
 * Builds a schedule page whose binding context is a new SchedulingVM. A "LoadSchedule" message
 * from a TabbedPage fetches the schedule, adds the view model's ClassesStack to the page and
 * closes any showing loading page. The Timeline items come from three localized strings.
 */
using System;
using CyvaZa.ViewModels;
using CyvaZa.Views.Base;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClassesListPage : TabPageBase
	{
		readonly SchedulingVM VM;

		public ClassesListPage()
		{
			InitializeComponent();
			HideToolbar();
			VM = new SchedulingVM();
			BindingContext = VM;
			// A null source accepts this message from any TabbedPage sender.
			MessagingCenter.Subscribe<TabbedPage>(this, "LoadSchedule", async (sender) =>
			{
				await VM.GetAllSchedule();
				classesStack.Children.Add(VM.ClassesStack);
				// HideLoadingPage is called only while IsLoading is true.
				if (DependencyService.Get<Services.ILodingPageService>().IsLoading)
				{
					DependencyService.Get<Services.ILodingPageService>().HideLoadingPage();
				}
			}, null);
			Timeline.Items.Add(DewCore.Xamarin.Localization._.GetString("Classes_list_one"));
			Timeline.Items.Add(DewCore.Xamarin.Localization._.GetString("Classes_list_two"));
			Timeline.Items.Add(DewCore.Xamarin.Localization._.GetString("Classes_list_three"));
		}
	}
}
