/*
 * Shows a course search page where the user narrows courses by curriculum, grade and subject, then
 * sees the matches grouped by school division. On each appearance OnAppearing fetches the filter
 * dictionaries if it has none yet, fills the three pickers with their keys, and keeps the matching
 * values as the current query. It then runs InitializeData, which calls the search endpoint and
 * passes the result to GenerateView. GenerateView rebuilds the five division frames, with one
 * ListView per group of courses. Picking a new entry in a picker reloads the results, and tapping
 * a course opens its details page.
 */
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
            // The API client is resolved before InitializeComponent runs, and listViews is created
            // after it, so both exist before OnAppearing can trigger a load.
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
        /// <summary>
        /// Counts the loads started so far, so InitializeData can tell whether a newer load has
        /// replaced its own.
        /// </summary>
        private int _loads;

        List<ListView> listViews;

        /// <summary>
        /// These controls are built in code by InitializeComponent rather than bound from markup,
        /// so they stay null until it has run.
        /// </summary>
        ExpanderDropDown CurriculumPicker, GradePicker, SubjectPicker;
        Frame PrimaryFrame, MiddleFrame, HighFrame, UnderFrame, GradFrame;
        StackLayout PrimaryListFrame, MiddleListFrame, HighListFrame, UnderListFrame, GradListFrame;
        Label MiddleLabel, HighLabel, UnderLabel, GradLabel;
        ActivityIndicator IsLoadingIndicator;

        private async Task<CourseDetailSearch> UpdateSearchResult()
        {

            // The three query values fill the URL template in order. A null value, which comes
            // from a failed picker lookup, formats as an empty string.
            var url = new Uri(string.Format(UrlConstant.COURSE_SEARCH_URL, _curriculum, _grade, _subject));
            // A null response becomes an empty result object, so GenerateView never receives null.
            return await _apiClient.GetAsync<CourseDetailSearch>(url) ?? new CourseDetailSearch();
        }

        private async Task InitializeData()
        {
            // Each picker change calls this again, so several loads can overlap; only the last one
            // started shows its result and stops the indicator.
            var load = ++_loads;
            IsLoadingIndicator.IsRunning = true;

            var searchResult = await UpdateSearchResult();
            // For example, a first load takes number 1 and a second one number 2. When load 1
            // returns, _loads is already 2, so its result is dropped and the indicator keeps
            // running until load 2 finishes.
            if (load != _loads) return;

            GenerateView(searchResult);

            IsLoadingIndicator.IsRunning = false;
        }

        private async Task InitializeFilterParameters()
        {
            var url = new Uri(string.Format(UrlConstant.COURSE_SEARCH_PARAM_URL));

            _filterParameters = await _apiClient.GetAsync<CourseDetailParams>(url);

            // On a failed fetch the pickers stay unfilled and the query values stay null. Because
            // OnAppearing checks for null, the fetch is tried again on the next appearance.
            if (_filterParameters == null) return;

            // The pickers show the dictionary keys as display text. The values are what the search
            // URL receives.
            var curriculums = _filterParameters.Curriculum.Keys.ToList();
            InitializeFilterPicker(CurriculumPicker, curriculums);

            var grades = _filterParameters.Grades.Keys.ToList();
            InitializeFilterPicker(GradePicker, grades);

            var subjects = _filterParameters.Subjects.Keys.ToList();
            InitializeFilterPicker(SubjectPicker, subjects);

            // A dictionary lists its Keys and Values in the same order, so each first value
            // matches the first key that InitializeFilterPicker selects.
            _curriculum = _filterParameters.Curriculum.Values.FirstOrDefault();
            _grade = _filterParameters.Grades.Values.FirstOrDefault();
            _subject = _filterParameters.Subjects.Values.FirstOrDefault();
        }

        private async void OnCurriculumPicked(object sender, object selectedItem)
        {
            // The picked display text is mapped back to its query value. If the key is missing,
            // TryGetValue yields null.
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

            // The tapped item is a CourseDetail because every ListView's ItemsSource holds
            // CourseDetail collections. Its Id goes to the details page as a string.
            await Navigation.PushAsync(new CourseDetailsPage(item.Id.ToString()));
        }

        private void GenerateView(CourseDetailSearch searchResult)
        {
            // These list views are about to be dropped from their layouts, so their handlers are
            // removed here before the references are cleared.
            foreach (var listView in listViews)
            {
                //TappedしたらCourseDetailPageへ。だからEntityにIDを持たせる。
                listView.ItemTapped -= ListView_ItemTapped;
            }
            listViews.Clear();

            // The five calls map each division of the result to its own stack and frame pair, all
            // of which InitializeComponent created.
            AddContentIfNeeded(PrimaryListFrame, PrimaryFrame, searchResult.Primary);
            AddContentIfNeeded(MiddleListFrame, MiddleFrame, searchResult.Middle);
            AddContentIfNeeded(HighListFrame, HighFrame, searchResult.High);
            AddContentIfNeeded(UnderListFrame, UnderFrame, searchResult.Under);
            AddContentIfNeeded(GradListFrame, GradFrame, searchResult.Grad);
        }

        private void InitializeFilterPicker(ExpanderDropDown picker, IReadOnlyCollection<string> items)
        {
            picker.ItemsSource = items;

            // ItemsSource is assigned even when items is null or empty. In those cases no default
            // selection is made.
            if (items == null) return;

            if (!items.Any()) return;

            var defaultValue = items.First();
            picker.SelectedItem = defaultValue;
        }

        private void AddContentIfNeeded(StackLayout stackLayout, VisualElement frame, Dictionary<string, ObservableCollection<CourseDetail>> dictionary)
        {
            // Old content is removed first, so a division that now has no courses shows nothing
            // stale even though its frame is hidden.
            stackLayout.Children.Clear();

            var isVisible = dictionary.AnyOrNotNull();
            frame.IsVisible = isVisible;

            if (!isVisible) return;

            GenerateFrame(stackLayout, dictionary);  
        }

        private void GenerateFrame(StackLayout layout, Dictionary<string, ObservableCollection<CourseDetail>> keyValuePairs)
        {
            foreach (var keyValuePair in keyValuePairs)
            {
                // Each group key gets its own ListView with a fixed 42 unit row, using the
                // ListTemplate resource that InitializeComponent registered.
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
                // Tracked here so that the next GenerateView can detach ListView_ItemTapped from
                // this view.
                listViews.Add(listView);

                var boxView = new BoxView()
                {
                    HeightRequest = 1,
                    BackgroundColor = (Color)_application.Resources["TBMGrey"]
                };

                // The group key becomes the card heading, above a one unit grey divider.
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


        /// <summary>
        /// The filter dictionaries are fetched only while they are null, but the search itself runs
        /// again on every appearance with the current picker values.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (_filterParameters == null)
            {
                await InitializeFilterParameters();
            }

            await InitializeData();
        }

        /// <summary>
        /// Builds the whole visual tree in code. The ListTemplate resource must be added before any
        /// GenerateFrame call looks it up. The five division frames sit in grid rows 0 to 4 and
        /// start hidden, and the loading indicator spans all five rows.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute ("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            this.SetValue(global::Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = GetColorResource("TBBlue");
            Title = Localize("Courses");

            var listTemplateLoader = new ListTemplateLoader();
            var listTemplate = new DataTemplate(listTemplateLoader.LoadDataTemplate);
            listTemplateLoader.parentValues = new object[] { listTemplate, this };
            listTemplateLoader.root = this;
            Resources.Add("ListTemplate", listTemplate);

            var headerLabel = new Label
            {
                TextColor = GetColorResource("TBSeaBlue"),
                Text = Localize("SelectTheDivisionAndCourseType")
            };

            CurriculumPicker = new global::CyvaZa.UserControls.ExpanderDropDown
            {
                AutomationId = "CurriculumPicker",
                Placeholder = Localize("PickCurriculum")
            };
            CurriculumPicker.OnItemPicked += OnCurriculumPicked;

            GradePicker = new global::CyvaZa.UserControls.ExpanderDropDown
            {
                AutomationId = "GradePicker",
                Placeholder = Localize("PickGrade")
            };
            GradePicker.OnItemPicked += OnGradePicked;

            SubjectPicker = new global::CyvaZa.UserControls.ExpanderDropDown
            {
                AutomationId = "SubjectPicker",
                Placeholder = Localize("PickSubject")
            };
            SubjectPicker.OnItemPicked += OnSubjectPicked;

            var pickerLayout = new StackLayout { Spacing = 16d };
            pickerLayout.Children.Add(CurriculumPicker);
            pickerLayout.Children.Add(GradePicker);
            pickerLayout.Children.Add(SubjectPicker);

            var divisionGrid = new Grid { RowSpacing = 16d };
            for (int i = 0; i < 5; i++)
            {
                divisionGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            PrimaryFrame = CreateDivisionFrame(0, "PrimarySchool", "PrimarySchoolGrades", "PrimarySchoolAge", out _, out var primaryListFrame);
            PrimaryListFrame = primaryListFrame;
            divisionGrid.Children.Add(PrimaryFrame);

            MiddleFrame = CreateDivisionFrame(1, "MiddleSchool", "MiddleSchoolGrades", "MiddleSchoolAge", out var middleLabel, out var middleListFrame);
            MiddleLabel = middleLabel;
            MiddleListFrame = middleListFrame;
            divisionGrid.Children.Add(MiddleFrame);

            HighFrame = CreateDivisionFrame(2, "HighSchool", "HighSchoolGrades", "HighSchoolAge", out var highLabel, out var highListFrame);
            HighLabel = highLabel;
            HighListFrame = highListFrame;
            divisionGrid.Children.Add(HighFrame);

            UnderFrame = CreateDivisionFrame(3, "Undergraduate", "UndergraduateGrades", "UndergraduateAge", out var underLabel, out var underListFrame);
            UnderLabel = underLabel;
            UnderListFrame = underListFrame;
            divisionGrid.Children.Add(UnderFrame);

            GradFrame = CreateDivisionFrame(4, "GraduateOrPD", "GraduateOrPDGrades", "GraduateOrPDAge", out var gradLabel, out var gradListFrame);
            GradLabel = gradLabel;
            GradListFrame = gradListFrame;
            divisionGrid.Children.Add(GradFrame);

            IsLoadingIndicator = new ActivityIndicator
            {
                Color = GetColorResource("TBSeaBlue"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(IsLoadingIndicator, 0);
            Grid.SetRowSpan(IsLoadingIndicator, 5);
            divisionGrid.Children.Add(IsLoadingIndicator);

            var mainLayout = new StackLayout
            {
                BackgroundColor = new Color(0.95686274766922, 0.9529411792755127, 0.9764705896377563, 1d),
                Margin = Device.Idiom == TargetIdiom.Phone
                    ? new Thickness(16d)
                    : Device.Idiom == TargetIdiom.Tablet ? new Thickness(32d) : new Thickness(),
                Spacing = 16d
            };
            mainLayout.Children.Add(headerLabel);
            mainLayout.Children.Add(pickerLayout);
            mainLayout.Children.Add(divisionGrid);

            var scrollView = new ScrollView
            {
                BackgroundColor = GetColorResource("TBBGrey"),
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = mainLayout
            };

            Content = scrollView;
        }

        /// <summary>
        /// Returns a hidden card placed in the given grid row. The listFrame out value is the stack
        /// that AddContentIfNeeded later fills, and the title label is passed out so the caller can
        /// keep it.
        /// </summary>
        private Frame CreateDivisionFrame(int row, string titleKey, string gradesKey, string ageKey, out Label titleLabel, out StackLayout listFrame)
        {
            titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                Text = Localize(titleKey),
                TextColor = GetColorResource("TBBlue")
            };
            listFrame = new StackLayout { Margin = new Thickness(0d, 10d, 0d, 0d) };

            var content = new StackLayout();
            content.Children.Add(titleLabel);
            content.Children.Add(new Label { Text = Localize(gradesKey) });
            content.Children.Add(new Label { Text = Localize(ageKey) });
            content.Children.Add(new Label { Text = Localize("AccreditedCourses") });
            content.Children.Add(listFrame);

            var frame = new Frame
            {
                CornerRadius = 8f,
                IsVisible = false,
                Content = content
            };
            Grid.SetRow(frame, row);
            return frame;
        }

        private Color GetColorResource(string key)
        {
            // Looks in the page's own resources first and falls back to the application resources.
            // The result is cast to Color.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }
            return (Color)Application.Current.Resources[key];
        }

        private static string Localize(string key)
        {
            // The key is resolved through the localization markup extension, with no service
            // provider passed.
            IMarkupExtension<string> extension = new global::DewCore.Xamarin.Localization.@_ { S = key };
            return extension.ProvideValue(null);
        }

        sealed class ListTemplateLoader
        {
            internal object[] parentValues;
            internal CourseSearchPage root;

            /// <summary>
            /// Called once for each row's cell. The label binds to the Title of the row's item,
            /// here a CourseDetail.
            /// </summary>
            public object LoadDataTemplate()
            {
                Label label = new Label
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                };
                label.SetBinding(Label.TextProperty, "Title");

                StackLayout layout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Children = {
                        label,
                    }
                };
            
                ViewCell cell = new ViewCell
                {
                    View = layout
                };
                return cell;
            }
        }
    }
}
