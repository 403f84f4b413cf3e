/*
 * Shows the profile of the user held by App, lets the user switch between read-only labels and
 * editable fields, posts the edits to the server, and uploads a front-camera photo as the new
 * profile picture. The constructor reads the user synchronously, builds every control in code
 * through InitializeComponent, and hooks a tap on the picture to the camera flow. OnAppearing then
 * fills the controls from _userInfo. Each Edit click flips _isEditMode: entering copies _userInfo
 * into the editors, and leaving saves them and refreshes the labels. A successful upload stores
 * the photo path in App, shows it, and broadcasts it through MessagingCenter.
 */
using DewCore.Xamarin.Localization;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using CyvaZa.entity;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserProfilePage : ContentPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly App _application;
        /// <summary>
        /// Source for both the labels and the editors; it is replaced only by the server's copy
        /// after an OK save response.
        /// </summary>
        private UserInfo _userInfo;
        /// <summary>
        /// False shows the labels and true shows the editors; it flips after every Edit click,
        /// whatever the save outcome.
        /// </summary>
        private bool _isEditMode;

        /// <summary>
        /// These control fields stay null until InitializeComponent assigns them, so nothing may
        /// touch them before that call.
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
            _apiClient = DependencyService.Get<IApiClient>();
            _application = Application.Current as App;
            // Blocks until the stored user is loaded, so _userInfo is set before OnAppearing reads
            // it.
            _userInfo = _application.GetUser().Result;

            // Must come before the gesture hookup below, since ProfilePicture is created here.
            InitializeComponent();
            HideToolbar();

            // add tap gesture recognizer for picture changes
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (_, __) =>
            {
                await GetPictureFromCameraAsync();
            };
            ProfilePicture.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void InitializeControls()
        {
            // Runs on every appearance, so the picture is reset from App's stored value each time.
            ProfilePicture.Source = _application.GetProfilePic();

            // data bind values on the pickers
            System.Collections.IList genderData =
                Enum.GetValues(typeof(UserGender));
            // Items are the UserGender values in declaration order; the save sends SelectedIndex
            // as Sex and the editor setup turns Sex back into SelectedIndex, so a position stands
            // for a gender.
            GenderEditor.ItemsSource = genderData;

            UpdateUserInfoData();
        }

        private void UpdateUserInfoData()
        {
            // Each part is trimmed, then the whole, so First "Ana " with Last "" gives "Ana " and
            // then "Ana" with no trailing space.
            StudentName.Text = (_userInfo.First_name.Trim() + " " + _userInfo.Last_name.Trim()).Trim();
            StudentEmail.Text = _userInfo.Email;

            // An empty or null nickname falls back to the trimmed first name.
            NicknameLabel.Text =
                string.IsNullOrEmpty(_userInfo.Nickname) ? _userInfo.First_name.Trim() : _userInfo.Nickname.Trim();
            FirstNameLabel.Text = _userInfo.First_name.Trim();
            LastNameLabel.Text = _userInfo.Last_name.Trim();

            // A null Sex leaves the gender label with whatever text it had before.
            if (_userInfo.Sex != null)
            {
                UserGender gender = (UserGender) _userInfo.Sex;
                GenderLabel.Text = gender.ToString();
            }

            EmailLabel.Text = _userInfo.Email.Trim();
        }

        /// <summary>
        /// In edit mode the click saves first, with the button disabled and the spinner running;
        /// the mode then flips in either case.
        /// </summary>
        private async void OnEditButtonClicked(object sender, EventArgs e)
        {
            if (_isEditMode)
            {
                EditButton.IsEnabled = false;
                IsLoadingIndicator.IsRunning = true;

                await SaveUserDataAsync();
                // Labels come from _userInfo, which changes only on an OK response, so a failed or
                // rejected save shows the earlier values.
                UpdateUserInfoData(); // update to avoid confusion
                IsLoadingIndicator.IsRunning = false;
                EditButton.IsEnabled = true;
            }

            _isEditMode = !_isEditMode;
            UpdateEditingMode();
        }

        private async Task SaveUserDataAsync()
        {
            // Failed validation returns before any request; the caller still leaves edit mode.
            if (!IsValidData())
            {
                await DisplayAlert("Info Update Failed", "Please fill in every field and choose a gender.", "OK");
                return;
            }

            // Sex is the picker position, not the enum value itself.
            var data = new
            {
                Nickname = NicknameEditor.Text,
                First_name = FirstNameEditor.Text,
                Last_name = LastNameEditor.Text,
                Sex = GenderEditor.SelectedIndex
            };

            var uri = new Uri(net.UrlConstant.USER_SAVE_URL);
            HttpResponseMessage response = await _apiClient.PostAsync(uri, data);

            // Any status other than these three shows no alert and leaves _userInfo unchanged.
            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    // stores authenticated user to application storage
                    string result = await response.Content.ReadAsStringAsync();
                    // The body must be a JSON object with a "user" key; if that key is absent, the
                    // indexer below throws KeyNotFoundException.
                    Dictionary<string, UserInfo> user = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, UserInfo>>(result);

                    _userInfo = user["user"];
                    await _application.SetUser(_userInfo);

                    await this.DisplayAlert("Info Updated", "Your account info was updated successfully.", "OK");
                    break;
                case System.Net.HttpStatusCode.UnprocessableEntity:
                    await this.DisplayAlert("Info Update Failed", "Your account info failed to update.", "OK");
                    break;
                case System.Net.HttpStatusCode.BadRequest:
                    await this.DisplayAlert("Info Update Failed", "Your account info failed to update.", "OK");
                    break;
            }
        }

        private bool IsValidData()
        {
            if (string.IsNullOrWhiteSpace(NicknameEditor.Text))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(FirstNameEditor.Text))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(LastNameEditor.Text))
            {
                return false;
            }

            // A SelectedIndex of -1 means no gender is chosen.
            if (GenderEditor.SelectedIndex <= -1)
            {
                return false;
            }

            return true;
        }

        private void UpdateEditingMode()
        {
            // The button reads Save while editing and Edit otherwise.
            EditButton.Text = _isEditMode ? _.GetString("Save") : _.GetString("Edit");
            SetLabelsIsVisibility(!_isEditMode);
            SetEditorsIsVisibility(_isEditMode);
        }

        private void SetLabelsIsVisibility(bool isVisible)
        {
            NicknameLabel.IsVisible = isVisible;
            FirstNameLabel.IsVisible = isVisible;
            LastNameLabel.IsVisible = isVisible;
            GenderLabel.IsVisible = isVisible;
        }
        /// <summary>
        /// Showing the editors always refills them from _userInfo, so text typed earlier and not
        /// saved is discarded.
        /// </summary>
        private void SetEditorsIsVisibility(bool isVisible)
        {
            if (isVisible)
            {
                InitializeEditorDefaultData();
            }

            NicknameEditor.IsVisible = isVisible;
            FirstNameEditor.IsVisible = isVisible;
            LastNameEditor.IsVisible = isVisible;
            GenderEditor.IsVisible = isVisible;
        }

        private void InitializeEditorDefaultData()
        {
            // With no user there is nothing to copy, and the editors keep their current text.
            if (_userInfo == null)
            {
                return;
            }

            NicknameEditor.Text =
                string.IsNullOrEmpty(_userInfo.Nickname) ? _userInfo.First_name.Trim() : _userInfo.Nickname.Trim();
            FirstNameEditor.Text = _userInfo.First_name.Trim();
            LastNameEditor.Text = _userInfo.Last_name.Trim();

            // A null Sex leaves the picker's previous selection in place.
            if (_userInfo.Sex == null)
            {
                return;
            }

            GenderEditor.SelectedIndex = (int)_userInfo.Sex;
        }

        private async Task GetPictureFromCameraAsync()
        {
            // The media plugin must be initialized before its availability flags are read.
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("No Camera", ":( No camera available.", "OK");
                return;
            }

            // delete profile.jpg once an uploaded picture stored under another name replaces it
            string cameraPhotoPath =
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"ProfilePic/profile.jpg");

            // Returns null when the user cancels, and then nothing is uploaded.
            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                DefaultCamera = CameraDevice.Front,
                Directory = "ProfilePic",
                Name = "profile.jpg"
            });
            
            if (file == null)
                return;

            await SaveUserPictureAsync(file);

            // The cast expects App to return a FileImageSource. Example: if the upload fails, App
            // keeps the old path, which differs from cameraPhotoPath, so the camera file is
            // deleted; if it succeeds with the same path, the file is kept.
            if (File.Exists(cameraPhotoPath) && ((FileImageSource)_application.GetProfilePic()).File != cameraPhotoPath)
            {
                File.Delete(cameraPhotoPath);
            }
        }

        private async Task SaveUserPictureAsync(MediaFile file)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();

            // Load file bytes from the file.
            byte[] fileBytes;
            // The whole photo is read into memory with one Read call sized to the stream length.
            using (FileStream stream = new FileStream(file.Path, FileMode.Open, FileAccess.Read))
            {
                fileBytes = new byte[stream.Length];
                stream.Read(fileBytes, 0, (int)stream.Length);
            }

            // Add the ByteArrayContent for the filebytes.
            var fileContent = new ByteArrayContent(fileBytes);
            // The part is labelled JPEG, matching the .jpg name the camera was asked to use.
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");

            // You can change the key value ("file"), but the server will have to know the name too.
            form.Add(fileContent, "file", "SillyName.jpg");

            var uri = new Uri(net.UrlConstant.USER_PIC_URL);
            HttpResponseMessage response = await _apiClient.PostAsync(uri, form);
            // On a non-success status the method returns without a message, and the stored and
            // shown picture stay unchanged.
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            _application.SetProfilePic(file.Path);
            ProfilePicture.Source = ImageSource.FromFile( file.Path);
            // Sends the new path to any subscriber of "GetProfilePic" so other views can refresh
            // their picture.
            MessagingCenter.Send<object, string>(this, "GetProfilePic", file.Path);
        }

        private async void OnBackButtonClicked(object sender, EventArgs e)
        {
            await Close();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Controls are refilled on every appearance, not once at construction.
            InitializeControls();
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
                Text = _.GetString("Menu"),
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
                Text = _.GetString("Edit"),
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
                Text = _.GetString("PersonalDetails"),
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

        /// <summary>
        /// Builds a two-column row split 3:7, with the caption on the left and the value on the
        /// right. The value label and the editor share column 1, and UpdateEditingMode shows only
        /// one of them at a time. A null editor, as for email, leaves the row read-only in both
        /// modes.
        /// </summary>
        Grid CreateDetailRow(string captionKey, Label valueLabel, View editor)
        {
            var row = new Grid();
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

            // Phones cap the caption width at 100, tablets use a width large enough not to limit
            // it, and other idioms pass -1, the unset value.
            var caption = new Label
            {
                Text = _.GetString(captionKey),
                HorizontalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                WidthRequest = OnIdiom(100d, 10000d, -1d),
                Padding = new Thickness(16, 16, 0, 16)
            };
            Grid.SetColumn(caption, 0);
            row.Children.Add(caption);

            // The label's padding is set here, so any padding set before this call is overwritten.
            valueLabel.Padding = new Thickness(16, 16, 0, 16);
            Grid.SetColumn(valueLabel, 1);
            row.Children.Add(valueLabel);

            if (editor != null)
            {
                Grid.SetColumn(editor, 1);
                row.Children.Add(editor);
            }

            return row;
        }

        /// <summary>
        /// Entries start hidden, so they appear only when edit mode shows them.
        /// </summary>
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
            // Corner radius and border width are set as bindable-property values, as a double and
            // a float.
            entry.SetValue(CustomEntry.CornerRadiusProperty, 8d);
            entry.SetValue(CustomEntry.BorderWidthProperty, 1f);
            return entry;
        }

        static Color ResourceColor(string key)
        {
            // The value under the key must be a Color, or the cast throws.
            return (Color)Application.Current.Resources[key];
        }

        static T OnIdiom<T>(T phone, T tablet, T fallback)
        {
            // Only phones and tablets get their own value; desktop, TV, watch and unknown idioms
            // get the fallback, which callers often pass as a zero Thickness.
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

    }
}
