/*
 * Builds the dashboard page. On first appearance with a logged-in user, it fetches brochures and
 * the user's courses from the API, turns each group into a tab of course tiles, and binds the tabs
 * to the carousel. Each tile carries a callback. Most callbacks push a page onto this page's
 * navigation stack, but the user's own courses switch tabs inside the enclosing tabbed home page
 * instead. Appearing and disappearing subscribe and unsubscribe a tab-change handler that
 * broadcasts a selection-reset message. On Android, leaving the app takes two back presses.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Crashes;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.ViewModels.Dashboard;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardPage : ContentPageBase
    {
        /// <summary>
        /// Resolved once in the constructor and shared by both API requests made while building the
        /// carousel.
        /// </summary>
        private readonly IApiClient _apiClient;
        /// <summary>
        /// Reloaded on every appearance; InitializeControls reads it for the name label.
        /// </summary>
        private UserInfo _user;
        /// <summary>
        /// Set by the first Android back press and never cleared here, so every later back press
        /// closes the app.
        /// </summary>
        private bool _isExit;
        /// <summary>
        /// Set only after InitializeControls finishes, so the carousel is built once; if loading
        /// throws, the next appearance tries again.
        /// </summary>
        private bool _isLoaded;

        public DashboardPage()
        {
            _apiClient = DependencyService.Get<IApiClient>();
            InitializeComponent();
            HideToolbar();
        }

        private async Task InitializeControls()
        {
            // The null-conditionals keep a missing user from throwing; with no user, the label
            // shows a single space because null strings concatenate as empty.
            NameLabel.Text = _user?.First_name + " " + _user?.Last_name;
            await InitializeCarousel();
        }

        /// <summary>
        /// Sends the reset message only when the newly selected tab is a View bound to a
        /// DashboardTabViewModel; any other selection is ignored.
        /// </summary>
        private void OnTabCoursesChanged(object sender, object tab)
        {
            if (!(tab is View view))
            {
                return;
            }

            if (!(view.BindingContext is DashboardTabViewModel))
            {
                return;
            }

            MessagingCenter.Send(this, "ResetDashboardCourseSelectedItem");
        }

        /// <summary>
        /// One brochure request feeds four tabs, while the course-content tab makes its own
        /// request; an exception from either request propagates up to OnAppearing.
        /// </summary>
        private async Task InitializeCarousel()
        {
            IsCoursesLoadingIndicator.IsRunning = true;

            var brochuresEntity = await _apiClient.GetAsync<BrochuresEntity>(new Uri(UrlConstant.BROCHURES));

            var welcomeTab = InitializeWelcomeTab(brochuresEntity.Welcome);
            var courseCatalogueTab = InitializeCourseCatalogueTab();
            var yourCourseContentTab = await InitializeYourCourseContentTab();
            var recommendedCoursesTab = InitializeRecommendedCoursesTab(brochuresEntity.RecommendedCoursesBrochures);
            var recommendedContentTab = InitializeRecommendedContentTab(brochuresEntity.RecommendedContentBrochures);
            var fullCourseCataloguesTab = InitializeFullCourseCataloguesTab(brochuresEntity.FullCourseCataloguesBrochures);

            // The order of this list sets the tab order: Welcome, Course Catalogue, Your Course
            // Content, Recommended Courses, Recommended Content, Full Course Catalogues.
            var viewModel = new DashboardViewModel(new List<DashboardTabViewModel>
            {
                welcomeTab,
                courseCatalogueTab,
                yourCourseContentTab,
                recommendedCoursesTab,
                recommendedContentTab,
                fullCourseCataloguesTab
            });

            Carousel.BindingContext = viewModel;
            IsCoursesLoadingIndicator.IsRunning = false;
        }

        private DashboardTabViewModel InitializeCourseCatalogueTab()
        {
            // This tab has a single fixed tile that opens the course search page rather than
            // listing API data.
            var courses = new ObservableCollection<DashboardTabCourseViewModel>
            {
                new DashboardTabCourseViewModel(OpenCourseCatalogue)
                {
                    Title = _.GetString("ViewAllCourses"),
                    Description = _.GetString("ClickToViewOurCourseCatalogueRanging")
                }
            };

            return new DashboardTabViewModel
            {
                Title = _.GetString("CourseCatalogue"),
                Courses = new ObservableCollection<DashboardTabCourseViewModel>(courses)
            };
        }

        private async Task<DashboardTabViewModel> InitializeYourCourseContentTab()
        {
            var coursesEntity = await _apiClient.GetAsync<CoursesEntity>(new Uri(UrlConstant.COURSE_URL));

            // Select is lazy; the ObservableCollection constructor below enumerates it once, and
            // each tile's closure captures its own course.
            var courses = coursesEntity.Courses.Select(course =>
                new DashboardTabCourseViewModel(async () => await OpenYourCourseContent(course))
                {
                    Title = course.Title,
                    Description = course.Description
                });

            return new DashboardTabViewModel
            {
                Title = _.GetString("YourCourseContent"),
                Courses = new ObservableCollection<DashboardTabCourseViewModel>(courses)
            };
        }

        /// <summary>
        /// Same pattern as the other brochure tabs; only the localized title and the tap action
        /// differ.
        /// </summary>
        private DashboardTabViewModel InitializeRecommendedCoursesTab(IEnumerable<BrochuresEntity.Brochure> brochures)
        {
            var courses = brochures.Select(brochure =>
                new DashboardTabCourseViewModel(async () => await OpenRecommendedCourse(brochure))
                {
                    Title = brochure.Title,
                    Description = brochure.Description,
                    ImagePath = brochure.Image
                });

            return new DashboardTabViewModel
            {
                Title = _.GetString("RecommendedCourses"),
                Courses = new ObservableCollection<DashboardTabCourseViewModel>(courses)
            };
        }

        /// <summary>
        /// Welcome tiles open the brochure's Document value in the in-app web view.
        /// </summary>
        private DashboardTabViewModel InitializeWelcomeTab(IEnumerable<BrochuresEntity.Brochure> brochures)
        {
            var courses = brochures.Select(brochure =>
                new DashboardTabCourseViewModel(async () => await OpenWelcome(brochure))
                {
                    Title = brochure.Title,
                    Description = brochure.Description,
                    ImagePath = brochure.Image
                });

            return new DashboardTabViewModel
            {
                Title = _.GetString("Welcome"),
                Courses = new ObservableCollection<DashboardTabCourseViewModel>(courses)
            };
        }

        private DashboardTabViewModel InitializeRecommendedContentTab(IEnumerable<BrochuresEntity.Brochure> brochures)
        {
            var courses = brochures.Select(brochure =>
                new DashboardTabCourseViewModel(async () => await OpenRecommendedContent(brochure))
                {
                    Title = brochure.Title,
                    Description = brochure.Description,
                    ImagePath = brochure.Image
                });

            return new DashboardTabViewModel
            {
                Title = _.GetString("RecommendedContent"),
                Courses = new ObservableCollection<DashboardTabCourseViewModel>(courses)
            };
        }

        private DashboardTabViewModel InitializeFullCourseCataloguesTab(IEnumerable<BrochuresEntity.Brochure> brochures)
        {
            var courses = brochures.Select(brochure =>
                new DashboardTabCourseViewModel(async () => await OpenFullCourseCatalogues(brochure))
                {
                    Title = brochure.Title,
                    Description = brochure.Description,
                    ImagePath = brochure.Image
                });

            return new DashboardTabViewModel
            {
                Title = _.GetString("FullCourseCatalogues"),
                Courses = new ObservableCollection<DashboardTabCourseViewModel>(courses)
            };
        }

        private async Task OpenCourseCatalogue()
        {
            await Navigation.PushAsync(new CourseSearchPage());
        }

        private async Task OpenYourCourseContent(Course course)
        {
            // Expects the page tree to run dashboard, then its NavigationPage, then
            // TabbedHomePage; each check below returns silently if the structure differs.
            if (!(Parent.Parent is TabbedHomePage homePage))
            {
                return;
            }

            // The predicate casts every child it inspects to NavigationPage, so a child of another
            // type met before the match throws InvalidCastException.
            if (!(homePage.Children.FirstOrDefault(page =>
                    ((NavigationPage)page).RootPage.GetType() == typeof(CourseStudyTabbed)) is NavigationPage studyNavigationPage))
            {
                return;
            }

            if (!(studyNavigationPage.RootPage is TabbedPage studyTabbedPage))
            {
                return;
            }

            // The same cast rule applies to the study tabs while looking for the one rooted at
            // CoursesPage.
            var coursesPage = studyTabbedPage.Children.FirstOrDefault(page =>
                ((NavigationPage)page).RootPage.GetType() == typeof(CoursesPage));

            if (!(coursesPage is NavigationPage coursesNavigationPage))
            {
                return;
            }

            // Tabs are switched first, so the lessons page is pushed onto the stack the user is
            // now looking at.
            homePage.CurrentPage = studyNavigationPage;
            studyTabbedPage.CurrentPage = coursesNavigationPage;

            // Popping to root makes the lessons page sit directly on CoursesPage instead of
            // stacking on pages left from earlier visits.
            await coursesNavigationPage.Navigation.PopToRootAsync();
            await coursesNavigationPage.Navigation.PushAsync(new CourseLessonsPage(course));
        }

        private async Task OpenWelcome(BrochuresEntity.Brochure brochure)
        {
            await Navigation.PushAsync(new CustomWebView(brochure.Document));
        }

        private async Task OpenRecommendedCourse(BrochuresEntity.Brochure brochure)
        {
            await Navigation.PushAsync(new CourseDetailsPage(brochure.Id));
        }

        private async Task OpenRecommendedContent(BrochuresEntity.Brochure brochure)
        {
            // The brochure Id fills the format placeholder, for example a template ending in "{0}"
            // with Id 12 yields a URL ending in "12".
            var url = string.Format(UrlConstant.OPEN_FEATURED_CLASS, brochure.Id);
            await Navigation.PushAsync(new CustomWebView(url));
        }

        private async Task OpenFullCourseCatalogues(BrochuresEntity.Brochure brochure)
        {
            // Same as recommended content, but uses the brochure-opening URL template.
            var url = string.Format(UrlConstant.OPEN_BROCHURE, brochure.Id);
            await Navigation.PushAsync(new CustomWebView(url));
        }

        /// <summary>
        /// Because this is async void, every exception must be caught here; nothing upstream can
        /// observe it.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // The user is re-read on every appearance, so a logout elsewhere is detected when
                // the user returns to this page.
                _user = await ((App)Application.Current).GetUser();

                if (_user?.Token == null)
                {
                    // The modal login is pushed without animation, and the method returns before
                    // subscribing the tab handler or loading data.
                    await Navigation.PushModalAsync(new LoginPage(), false);
                    return;
                }

                // Subscribed before the _isLoaded check so the handler is re-attached on every
                // appearance, matching its removal in OnDisappearing.
                TopTabsControl.OnSelectedItemChanged += OnTabCoursesChanged;

                if (_isLoaded)
                {
                    return;
                }

                await InitializeControls();
                _isLoaded = true;
            }
            catch (Exception ex)
            {
                // The error is reported twice, once without properties and once tagged with a
                // location label.
                Crashes.TrackError(ex);
                Crashes.TrackError(ex, new Dictionary<string, string>
                {
                    { "File: HomePage", "Method: HomePage" }
                });
            }
        }

        protected override void OnDisappearing()
        {
            // Unsubscribing here stops the handler from being attached twice when the page appears
            // again.
            TopTabsControl.OnSelectedItemChanged -= OnTabCoursesChanged;
            base.OnDisappearing();
        }

        protected override bool OnBackButtonPressed()
        {
            // The return value tells the platform whether the press was handled. The first Android
            // press shows the alert without awaiting it and returns true, so the page stays. On
            // other platforms the flag is still false, so this returns false and default back
            // handling runs.
            if (!_isExit && Device.RuntimePlatform == Device.Android)
            {
                _isExit = true;
                DisplayAlert("Alert", "Press Back Again to exit App.", "OK");
            }
            else if (_isExit)
            {
                // A platform-specific service closes the app; the base result is returned
                // afterwards.
                DependencyService.Get<dashboard.IAndroidMethods>().CloseApp();
                return base.OnBackButtonPressed();
            }

            return _isExit;
        }
    }
}
