using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CyvaZa.entity;
using CyvaZa.helper;
using CyvaZa.net;
using CyvaZa.Services.Api;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    // ReSharper disable once RedundantExtendsListEntry
    public partial class CourseSearchPage : ContentPageBase
    {
        readonly IApiClient _apiClient;
        public CourseSearchPage()
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _application = (App)Application.Current;

            InitializeComponent();

            this.listViews = new List<ListView>();
        }

        private readonly App _application;
        private CourseDetailParams _filterParameters;

        private string _curriculum;
        private string _grade;
        private string _subject;

        List<ListView> listViews;

        /// <summary>
        /// Builds the search from the current curriculum, grade and subject values; any still null
        /// (nothing picked yet, or a picked label missing from its dictionary) is formatted as an
        /// empty segment.
        /// </summary>
        private async Task<CourseDetailSearch> UpdateSearchResult()
        {

            var url = new Uri(string.Format(UrlConstant.COURSE_SEARCH_URL, _curriculum, _grade, _subject));
            // A null response becomes an empty result so GenerateView can run; with every group
            // null, all five level frames are hidden.
            var searchResult = await _apiClient.GetAsync<CourseDetailSearch>(url) ?? new CourseDetailSearch();

            return searchResult;
        }

        private async Task InitializeData()
        {
            // Each picker change calls this again, so several loads can overlap and the last one
            // to finish decides what is shown and when the indicator stops.
            IsLoadingIndicator.IsRunning = true;

            var searchResult = await UpdateSearchResult();

            GenerateView(searchResult);

            IsLoadingIndicator.IsRunning = false;
        }

        private async Task InitializeFilterParameters()
        {
            var url = new Uri(string.Format(UrlConstant.COURSE_SEARCH_PARAM_URL));

            // Only the dictionary keys are shown in the pickers; the values are what goes into the
            // search URL.
            _filterParameters = await _apiClient.GetAsync<CourseDetailParams>(url);

            // On a failed load the pickers stay empty and _filterParameters stays null, so the
            // next OnAppearing tries again.
            if (_filterParameters == null) return;

            // Setting SelectedItem in InitializeFilterPicker may raise the picked handlers, which
            // read _filterParameters, so it has to be assigned before the pickers are filled.
            var curriculums = _filterParameters.Curriculum.Keys.ToList();
            InitializeFilterPicker(CurriculumPicker, curriculums);

            var grades = _filterParameters.Grades.Keys.ToList();
            InitializeFilterPicker(GradePicker, grades);

            var subjects = _filterParameters.Subjects.Keys.ToList();
            InitializeFilterPicker(SubjectPicker, subjects);
        }

        private async void OnCurriculumPicked(object sender, object selectedItem)
        {
            // If the label is not a key, TryGetValue gives null and that filter is left out of the
            // next search.
            _filterParameters.Curriculum.TryGetValue(selectedItem.ToString(), out var solvedValue);
            _curriculum = solvedValue;
            await InitializeData();
        }

        private async void OnGradePicked(object sender, object selectedItem)
        {
            _filterParameters.Grades.TryGetValue(selectedItem.ToString(), out var solvedValue);
            _grade = solvedValue;
            await InitializeData();
        }

        private async void OnSubjectPicked(object sender, object selectedItem)
        {
            _filterParameters.Subjects.TryGetValue(selectedItem.ToString(), out var solvedValue);
            _subject = solvedValue;
            await InitializeData();
        }

        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = (CourseDetail)e.Item;

            await Navigation.PushAsync(new CourseDetailsPage(item.Id.ToString()));
        }

        private void GenerateView(CourseDetailSearch searchResult)
        {
            // Handlers are detached before the list is dropped so the old ListViews no longer
            // point back at this page.
            foreach (var listView in listViews)
            {
                //TappedしたらCourseDetailPageへ。だからEntityにIDを持たせる。
                listView.ItemTapped -= ListView_ItemTapped;
            }
            listViews.Clear();

            AddContentIfNeeded(PrimaryListFrame, PrimaryFrame, searchResult.Primary);
            AddContentIfNeeded(MiddleListFrame, MiddleFrame, searchResult.Middle);
            AddContentIfNeeded(HighListFrame, HighFrame, searchResult.High);
            AddContentIfNeeded(UnderListFrame, UnderFrame, searchResult.Under);
            AddContentIfNeeded(GradListFrame, GradFrame, searchResult.Grad);
        }

        private void InitializeFilterPicker(ExpanderDropDown picker, IReadOnlyCollection<string> items)
        {
            picker.ItemsSource = items;

            if (items == null) return;

            // An empty list sets no default, so that filter keeps its previous value.
            if (!items.Any()) return;

            var defaultValue = items.First();
            picker.SelectedItem = defaultValue;
        }

        private void AddContentIfNeeded(StackLayout stackLayout, VisualElement frame, Dictionary<string, ObservableCollection<CourseDetail>> dictionary)
        {
            // Old cards are removed even when the group is now empty, so stale results never stay
            // under a hidden frame.
            stackLayout.Children.Clear();

            var isVisible = dictionary.AnyOrNotNull();
            frame.IsVisible = isVisible;

            if (!isVisible) return;

            GenerateFrame(stackLayout, dictionary);  
        }

        private void GenerateFrame(StackLayout layout, Dictionary<string, ObservableCollection<CourseDetail>> keyValuePairs)
        {
            // One card per category key, each with its own ListView whose taps open that course.
            foreach (var keyValuePair in keyValuePairs)
            {
                var listView = new ListView
                {
                    ItemsSource = keyValuePair.Value,
                    ItemTemplate = (DataTemplate)base.Resources["ListTemplate"],
                    SeparatorVisibility = SeparatorVisibility.None,
                    VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    RowHeight = 42,
                    Margin = new Thickness(0, 0, 0, 10),
                    BackgroundColor = Color.Transparent
                };
                // Kept so GenerateView can unhook ItemTapped when these cards are rebuilt.
                listViews.Add(listView);

                var boxView = new BoxView()
                {
                    HeightRequest = 1,
                    BackgroundColor = (Color)_application.Resources["TBMGrey"]
                };

                var label = new Label()
                {
                    Text = keyValuePair.Key,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black
                };

                var data = new StackLayout()
                {
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(20, 20, 20, 10),
                    Children = { label, boxView, listView }
                };

                listView.ItemTapped += ListView_ItemTapped;

                var frame = new Frame()
                {
                    BackgroundColor = (Color)_application.Resources["TBLGrey"],
                    Padding = new Thickness(0),
                    CornerRadius = 8,
                    IsClippedToBounds = true,
                    BorderColor = (Color)_application.Resources["TBDGrey"],
                    Content = data
                };

                layout.Children.Add(frame);
            }
        }


        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The filter lists are fetched only once, but results are reloaded every time the page
            // appears, for example after returning from a course's details.
            if (_filterParameters == null)
            {
                await InitializeFilterParameters();
            }

            await InitializeData();
        }
    }
}
