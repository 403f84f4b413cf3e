using DewCore.Xamarin.Localization;
using FFImageLoading.Forms;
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
        private UserInfo _userInfo;
        private bool _isEditMode;

        public UserProfilePage()
        {
            _apiClient = DependencyService.Get<IApiClient>();
            _application = Application.Current as App;
            // Blocks on the stored user while the page is built, so the user must already be
            // available; the rest of the page assumes _userInfo is not null.
            _userInfo = _application.GetUser().Result;

            InitializeComponent();
            HideToolbar();
        }

        private void InitializeControls()
        {
            ProfilePicture.Source = _application.GetProfilePic();

            // data bind values on the pickers
            System.Collections.IList genderData =
                Enum.GetValues(typeof(UserGender));
            GenderEditor.ItemsSource = genderData;

            UpdateUserInfoData();

            // add tap gesture recognizer for picture changes
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += async (_, __) =>
            {
                await GetPictureFromCameraAsync();
            };
            ProfilePicture.GestureRecognizers.Add(tapGestureRecognizer);
        }

        private void UpdateUserInfoData()
        {
            // Each part is trimmed, then the whole, so an empty last name gives "Ann" rather than
            // "Ann ".
            StudentName.Text = (_userInfo.First_name.Trim() + " " + _userInfo.Last_name.Trim()).Trim();
            StudentEmail.Text = _userInfo.Email;

            // An empty nickname falls back to the first name, both here and in the editor.
            NicknameLabel.Text =
                string.IsNullOrEmpty(_userInfo.Nickname) ? _userInfo.First_name.Trim() : _userInfo.Nickname.Trim();
            FirstNameLabel.Text = _userInfo.First_name.Trim();
            LastNameLabel.Text = _userInfo.Last_name.Trim();

            // A missing gender leaves the label with whatever text it already had.
            if (_userInfo.Sex != null)
            {
                UserGender gender = (UserGender) _userInfo.Sex;
                GenderLabel.Text = gender.ToString();
            }

            EmailLabel.Text = _userInfo.Email.Trim();
        }

        private async void OnEditButtonClicked(object b, EventArgs __)
        {
            if (_isEditMode)
            {
                EditButton.IsEnabled = false;
                IsLoadingIndicator.IsRunning = true;

                await SaveUserDataAsync();
                // Redraws the labels from _userInfo, which only changes when the server accepts
                // the save.
                UpdateUserInfoData(); // update to avoid confusion
                IsLoadingIndicator.IsRunning = false;
                EditButton.IsEnabled = true;
            }

            // Edit mode is left after a save attempt whether it succeeded, failed or was skipped
            // because a field was empty; the labels show _userInfo, so rejected edits disappear
            // from view.
            _isEditMode = !_isEditMode;
            UpdateEditingMode();
        }

        private async Task SaveUserDataAsync()
        {
            // Empty input sends nothing and shows no message.
            if (!IsValidData())
            {
                return;
            }

            var data = new
            {
                Nickname = NicknameEditor.Text,
                First_name = FirstNameEditor.Text,
                Last_name = LastNameEditor.Text,
                Sex = GenderEditor.SelectedIndex
            };

            var uri = new Uri(net.UrlConstant.USER_SAVE_URL);
            HttpResponseMessage response = await _apiClient.PostAsync(uri, data);

            // Any status other than these three shows no message, and the local user stays as it
            // was.
            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.OK:
                    // stores authenticated user to application storage
                    string result = await response.Content.ReadAsStringAsync();
                    Dictionary<string, UserInfo> user = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, UserInfo>>(result);

                    // The server reply must be a JSON object whose "user" key holds the updated
                    // user; that user replaces the local copy and is stored for the app.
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

            // -1 means no gender has been picked.
            if (GenderEditor.SelectedIndex <= -1)
            {
                return false;
            }

            return true;
        }

        private void UpdateEditingMode()
        {
            // The button names the next action: Save while editing, Edit otherwise.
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
        private void SetEditorsIsVisibility(bool isVisible)
        {
            if (isVisible)
            {
                // Editors are refilled from _userInfo each time they open, so unsaved changes from
                // an earlier edit are not kept.
                InitializeEditorDefaultData();
            }

            NicknameEditor.IsVisible = isVisible;
            FirstNameEditor.IsVisible = isVisible;
            LastNameEditor.IsVisible = isVisible;
            GenderEditor.IsVisible = isVisible;
        }

        private void InitializeEditorDefaultData()
        {
            if (_userInfo == null)
            {
                return;
            }

            NicknameEditor.Text =
                string.IsNullOrEmpty(_userInfo.Nickname) ? _userInfo.First_name.Trim() : _userInfo.Nickname.Trim();
            FirstNameEditor.Text = _userInfo.First_name.Trim();
            LastNameEditor.Text = _userInfo.Last_name.Trim();

            if (_userInfo.Sex == null)
            {
                return;
            }

            // Casts the stored gender straight to a picker index; this relies on the same 0-based
            // enum order used when saving.
            GenderEditor.SelectedIndex = (int)_userInfo.Sex;
        }

        private async Task GetPictureFromCameraAsync()
        {
            await CrossMedia.Current.Initialize();

            if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
            {
                await DisplayAlert("No Camera", ":( No camera available.", "OK");
                return;
            }

            // delete profile.jpg if it exists
            string imagePath2 =
                Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), @"ProfilePic/profile.jpg");

            if (File.Exists(imagePath2))
            {
                File.Delete(imagePath2);
            }

            MediaFile file = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
            {
                DefaultCamera = CameraDevice.Front,
                Directory = "ProfilePic",
                Name = "profile.jpg"
            });
            
            // Null means the user cancelled the camera; nothing is uploaded.
            if (file == null)
                return;

            await SaveUserPictureAsync(file);
        }

        private async Task SaveUserPictureAsync(MediaFile file)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();

            // Load file bytes from the file.
            byte[] fileBytes;
            using (FileStream stream = new FileStream(file.Path, FileMode.Open, FileAccess.Read))
            {
                fileBytes = new byte[stream.Length];
                stream.Read(fileBytes, 0, (int)stream.Length);
            }

            // Add the ByteArrayContent for the filebytes.
            var fileContent = new ByteArrayContent(fileBytes);
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");

            // You can change the key value ("file"), but the server will have to know the name too.
            form.Add(fileContent, "file", "SillyName.jpg");

            var uri = new Uri(net.UrlConstant.USER_PIC_URL);
            HttpResponseMessage response = await _apiClient.PostAsync(uri, form);
            // On a failed upload, the stored path, the shown picture and other screens are left
            // unchanged.
            if (!response.IsSuccessStatusCode)
            {
                return;
            }

            _application.SetProfilePic(file.Path);
            ProfilePicture.Source = ImageSource.FromFile( file.Path);
            // Screens listening for "GetProfilePic" must subscribe with sender type object and a
            // string argument to receive the new path.
            MessagingCenter.Send<object, string>(this, "GetProfilePic", file.Path);
        }

        private async void OnBackButtonClicked(object b, EventArgs __)
        {
            await Close();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Controls are set up each time the page appears, so the picture and labels reload
            // from app storage on every visit.
            InitializeControls();
        }

    }
}
