/*
 * Shows a tab page that fetches the course list from the course endpoint each time it appears,
 * running a spinner during the request. It then shows either a no-content notice or a frame
 * listing menu items built from the courses. The fetched courses are kept so that a tapped item's
 * Id maps back to its full course, which opens a lesson page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CyvaZa.Services.Api;
using CyvaZa.Views.Base;
using CyvaZa.entity;
using CyvaZa.net;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CoursesPage : TabPageBase
	{
		private readonly IApiClient _apiClient;
		/// <summary>
		/// Set only after a non-empty fetch and read by OnCourseSelected to recover the full course
		/// behind a tapped item.
		/// </summary>
		private System.Collections.Generic.List<Course> _courses;
		
		public CoursesPage()
		{

			_apiClient = DependencyService.Get<IApiClient>();
			InitializeComponent();
			HideToolbar();
		}

		private async Task InitializeControls()
        {
			IsLoadingIndicator.IsRunning = true;
			Uri webpageURL = new Uri(UrlConstant.COURSE_URL);
			var coursesEntity = await _apiClient.GetAsync<CoursesEntity>(webpageURL);
			// A null or empty result shows the notice and stops the spinner; the course frame stays hidden.
			if(coursesEntity == null || coursesEntity.Courses.Count == 0)
            {
				NoContentLabel.IsVisible = true;
				IsLoadingIndicator.IsRunning = false;
				return;
			}

			_courses = coursesEntity.Courses;

			var courseMenuItems = new ObservableCollection<ContentMenuItem>();
			coursesEntity.Courses.ForEach(course => {
				// The date is shown as month/day with a 12-hour time, lowercased. For example, 3
				// PM on 5 March becomes "03/05 03:00 pm".
				courseMenuItems.Add(new ContentMenuItem { Id = course.Id, Title = course.Title, Date = course.Date.ToString("MM/dd hh:mm tt").ToLower() });
			});

			CourseItemsList.SetValue(BindableLayout.ItemsSourceProperty, courseMenuItems);
			IsLoadingIndicator.IsRunning = false;
			CoursesFrame.IsVisible = true;
		}

		private async void OnCourseSelected(object sender, EventArgs e)
        {
			var param = e as TappedEventArgs;
			if (param == null)
				return;

			var selectedItem = param.Parameter as ContentMenuItem;
			if (selectedItem == null)
				return;

			// The first course with the tapped Id wins. If no course matches, the tap does
			// nothing.
			var targerCourse = _courses.FirstOrDefault(course => course.Id == selectedItem.Id);
			if (targerCourse == null)
				return;

			await Navigation.PushAsync(new CourseLessonsPage(targerCourse));
		}

		protected async override void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance, so coming back from a lesson page fetches and rebuilds the
			// list again.
			await InitializeControls();
		}
	}
}
