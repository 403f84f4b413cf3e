using System;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using CyvaZa.Core.Services;
using CyvaZa.Core.Services.Auth;
using CyvaZa.Core.ViewModels;
using CyvaZa.Services;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : ContentPageBase
    {
        /// <summary>
        /// Fields are assigned in InitializeComponent and read later by the click handlers, so it
        /// must run first.
        /// </summary>
        CachedImage ProfilePicture;
        Label StudentName;
        Label StudentEmail;
        TextButton BackButton;
        ActivityIndicator IsLoadingIndicator;
        TextButton EditButton;
        Label NicknameLabel;
        CustomEntry NicknameEditor;
        Label FirstNameLabel;
        CustomEntry FirstNameEditor;
        Label LastNameLabel;
        CustomEntry LastNameEditor;
        Label GenderLabel;
        RoundedPicker GenderEditor;
        Label EmailLabel;

        public UserProfilePage()
        {
            InitializeComponent();

            // Sets the iOS safe-area flag again after InitializeComponent, which already set
            // UseSafeAreaProperty; on Android it has no visible effect.
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
        }

        void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = ResourceColor("TBBlue");

            var pageGrid = new Grid { BackgroundColor = ResourceColor("TBBGrey") };
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            pageGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            #region Header
            var headerGrid = new Grid
            {
                Padding = OnIdiom(new Thickness(16, 4), new Thickness(32, 8), default(Thickness)),
                BackgroundColor = ResourceColor("TBBlue"),
                ColumnSpacing = 16,
                RowSpacing = 0,
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            ProfilePicture = new CachedImage
            {
                WidthRequest = 84,
                HeightRequest = 84,
                DownsampleToViewSize = true
            };
            ProfilePicture.Transformations.Add(new CircleTransformation());

            var pictureFrame = new Frame
            {
                WidthRequest = 84,
                HeightRequest = 84,
                Padding = new Thickness(0),
                CornerRadius = 42,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Content = ProfilePicture
            };
            Grid.SetColumn(pictureFrame, 0);
            headerGrid.Children.Add(pictureFrame);

            var nameGrid = new Grid { VerticalOptions = LayoutOptions.Fill };
            Grid.SetColumn(nameGrid, 1);
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            nameGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            StudentName = new Label
            {
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White
            };
            Grid.SetRow(StudentName, 0);
            nameGrid.Children.Add(StudentName);

            StudentEmail = new Label
            {
                FontSize = 20,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.White
            };
            Grid.SetRow(StudentEmail, 1);
            nameGrid.Children.Add(StudentEmail);

            headerGrid.Children.Add(nameGrid);
            pageGrid.Children.Add(headerGrid);
            #endregion

            #region Toolbar
            BackButton = new TextButton
            {
                Padding = new Thickness(10, 0, 0, 0),
                ImageSource = ImageSource.FromFile("arrowLeftSeaBlue"),
                Text = Locale._("Menu").ToString(),
                ContentLayout = new Button.ButtonContentLayout(Button.ButtonContentLayout.ImagePosition.Left, 5),
                HorizontalOptions = LayoutOptions.Start,
                TextColor = ResourceColor("TBSeaBlue"),
                TextTransform = TextTransform.None
            };
            Grid.SetRow(BackButton, 1);
            BackButton.Clicked += OnBackButtonClicked;
            pageGrid.Children.Add(BackButton);

            var actionsLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.End,
                Margin = OnIdiom(new Thickness(0, 0, 32, 0), new Thickness(0, 0, 64, 0), default(Thickness))
            };
            Grid.SetRow(actionsLayout, 1);

            IsLoadingIndicator = new ActivityIndicator
            {
                Color = ResourceColor("TBSeaBlue"),
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            actionsLayout.Children.Add(IsLoadingIndicator);

            EditButton = new TextButton
            {
                FontSize = 18,
                Text = Locale._("Edit").ToString(),
                TextColor = ResourceColor("TBSeaBlue"),
                TextTransform = TextTransform.None
            };
            EditButton.Clicked += OnEditButtonClicked;
            actionsLayout.Children.Add(EditButton);

            pageGrid.Children.Add(actionsLayout);
            #endregion

            #region Personal details
            var detailsLayout = new StackLayout();

            var detailsTitle = new Label
            {
                Text = Locale._("PersonalDetails").ToString(),
                Padding = new Thickness(0, 15),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            detailsLayout.Children.Add(detailsTitle);

            NicknameLabel = new Label();
            NicknameEditor = CreateDetailEntry("NicknameEditor");
            detailsLayout.Children.Add(CreateDetailRow("Nickname", NicknameLabel, NicknameEditor));

            FirstNameLabel = new Label();
            FirstNameEditor = CreateDetailEntry("FirstNameEditor");
            detailsLayout.Children.Add(CreateDetailRow("First_Name", FirstNameLabel, FirstNameEditor));

            LastNameLabel = new Label();
            LastNameEditor = CreateDetailEntry("LastNameEditor");
            detailsLayout.Children.Add(CreateDetailRow("Last_Name", LastNameLabel, LastNameEditor));

            GenderLabel = new Label();
            GenderEditor = new RoundedPicker
            {
                AutomationId = "GenderEditor",
                BorderColor = ResourceColor("TBMGrey"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = 25,
                Margin = OnIdiom(new Thickness(16, 9, 0, 9), new Thickness(16, 14, 0, 14), default(Thickness)),
                TextColor = ResourceColor("TBDGrey")
            };
            GenderEditor.SetValue(RoundedPicker.CornerRadiusProperty, 8d);
            GenderEditor.SetValue(RoundedPicker.BorderWidthProperty, 1f);
            detailsLayout.Children.Add(CreateDetailRow("Gender", GenderLabel, GenderEditor));

            EmailLabel = new Label();
            detailsLayout.Children.Add(CreateDetailRow("Email_Account", EmailLabel, null));

            var detailsFrame = new Frame
            {
                CornerRadius = 8,
                IsClippedToBounds = true,
                VerticalOptions = LayoutOptions.Start,
                Padding = OnIdiom(new Thickness(16, 0), new Thickness(32, 0), default(Thickness)),
                Content = detailsLayout
            };

            var detailsScroll = new ScrollView
            {
                VerticalScrollBarVisibility = ScrollBarVisibility.Never,
                Margin = OnIdiom(new Thickness(16, 0), new Thickness(32, 0), default(Thickness)),
                Padding = OnIdiom(new Thickness(0, 0, 0, 16), new Thickness(0, 0, 0, 32), default(Thickness)),
                Content = detailsFrame
            };

            var detailsGrid = new Grid();
            Grid.SetRow(detailsGrid, 2);
            detailsGrid.Children.Add(detailsScroll);
            pageGrid.Children.Add(detailsGrid);
            #endregion

            Content = pageGrid;
        }

        Grid CreateDetailRow(string captionKey, Label valueLabel, View editor)
        {
            var row = new Grid();
            // A 3:7 star split gives the caption 30% of the row width and the value 70%.
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

            var caption = new Label
            {
                Text = Locale._(captionKey).ToString(),
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                WidthRequest = OnIdiom(100d, 10000d, -1d),
                Padding = new Thickness(16, 16, 0, 16)
            };
            Grid.SetColumn(caption, 0);
            row.Children.Add(caption);

            // The value label and its editor share column 1, so edit mode overlays the editor on
            // the label instead of adding a row.
            valueLabel.Padding = new Thickness(16, 16, 0, 16);
            Grid.SetColumn(valueLabel, 1);
            row.Children.Add(valueLabel);

            // The e-mail row passes no editor, so it never becomes editable and keeps only its
            // value label.
            if (editor != null)
            {
                Grid.SetColumn(editor, 1);
                row.Children.Add(editor);
            }

            return row;
        }

        CustomEntry CreateDetailEntry(string automationId)
        {
            var entry = new CustomEntry
            {
                AutomationId = automationId,
                BorderColor = ResourceColor("TBMGrey"),
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false,
                BackgroundColor = Color.White,
                ReturnType = ReturnType.Done,
                FontSize = 14,
                HeightRequest = 25,
                Margin = OnIdiom(new Thickness(16, 9, 0, 9), new Thickness(16, 14, 0, 14), default(Thickness)),
                TextColor = ResourceColor("TBDGrey")
            };
            entry.SetValue(CustomEntry.CornerRadiusProperty, 8d);
            entry.SetValue(CustomEntry.BorderWidthProperty, 1f);
            return entry;
        }

        static Color ResourceColor(string key)
        {
            // Throws if the key is missing from the application resources or holds something other
            // than a Color.
            return (Color)Application.Current.Resources[key];
        }

        /// <summary>
        /// Picks a value by device idiom; desktop, TV, watch and unknown idioms all get the
        /// fallback.
        /// </summary>
        static T OnIdiom<T>(T phone, T tablet, T fallback)
        {
            switch (Device.Idiom)
            {
                case TargetIdiom.Phone:
                    return phone;
                case TargetIdiom.Tablet:
                    return tablet;
                default:
                    return fallback;
            }
        }


        /// <summary>
        /// async void because it is an event handler; the scale pulse (1.45 then back, 50 ms each)
        /// finishes before the page is popped.
        /// </summary>
        async void OnBackButtonClicked(object sender, EventArgs e)
        {
            #region Animation
            var btnBack = (Button)sender;
            if (btnBack != null)
            {
                await btnBack.ScaleTo(1.45, 50);
                await btnBack.ScaleTo(1, 50);
            }
            #endregion

            await Navigation.PopAsync();


        }

        /// <summary>
        /// Edit/Save state is kept only in the button's localized text: the branch is chosen by
        /// comparing Text with the "Edit" and "Save" strings, so any other text makes a click do
        /// nothing.
        /// </summary>
        async void OnEditButtonClicked(object sender, EventArgs e)
        {
            #region Animation
            if (sender is Button)
            {
                var btnEdit = (Button)sender;
                if (btnEdit.Text == Locale._("Edit").ToString())
                {
                    btnEdit.Text = Locale._("Save").ToString();
                    btnEdit.TextColor = (Color)Application.Current.Resources["TBDGrey"];
                    await btnEdit.FadeTo(0);
                    await btnEdit.FadeTo(1);

                    // Editors are only shown or hidden; the value labels stay visible underneath
                    // in the same cell, and nothing here copies text between labels and editors.
                    NicknameEditor.IsVisible = true;
                    FirstNameEditor.IsVisible = true;
                    LastNameEditor.IsVisible = true;
                    GenderEditor.IsVisible = true;
                }
                else if (btnEdit.Text == Locale._("Save").ToString())
                {
                    btnEdit.Text = Locale._("Edit").ToString();
                    btnEdit.TextColor = (Color)Application.Current.Resources["PrimaryTextColor"];
                    await btnEdit.FadeTo(0);
                    await btnEdit.FadeTo(1);

                    NicknameEditor.IsVisible = false;
                    FirstNameEditor.IsVisible = false;
                    LastNameEditor.IsVisible = false;
                    GenderEditor.IsVisible = false;
                }
            }
            #endregion
        }
    }
}
