using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
	public partial class CourseSearchPage : global::CyvaZa.Views.Base.ContentPageBase
	{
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

			// Frames start hidden and only appear once shown elsewhere.
			var frame = new Frame
			{
				CornerRadius = 8f,
				IsVisible = false,
				Content = content
			};
			// Each frame takes its own row of the five-row grid; the spinner spans all five rows
			// on top of them.
			Grid.SetRow(frame, row);
			return frame;
		}

		private Color GetColorResource(string key)
		{
			// Page resources win over application resources; a key missing from both makes the
			// indexer throw, and a non-Color value fails the cast.
			if (Resources != null && Resources.TryGetValue(key, out var value))
			{
				return (Color)value;
			}
			return (Color)Application.Current.Resources[key];
		}

		private static string Localize(string key)
		{
			// The localization extension is read through its interface, and the service provider
			// passed is null.
			IMarkupExtension<string> extension = new global::DewCore.Xamarin.Localization.@_ { S = key };
			return extension.ProvideValue(null);
		}
	}
}
