/*
 * Shows a lesson's homework folders and files as one tappable list, then opens whichever item is
 * chosen. Each time the page appears, LoadLessonData fetches the lesson from the API, keeps its
 * files and folders in fields, and binds menu items built from them. The tap handler looks the
 * tapped item up again in those same fields, so taps only resolve after a load has succeeded.
 * Folders push a homework page onto the stack, while files open modally in a viewer chosen by
 * their extension.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services.Api;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LessonContentPage : TabPageBase
    {
        private readonly IApiClient _apiClient;
        private readonly Course _course;
        private readonly Lesson _lesson;

        /// <summary>
        /// These stay null until a load returns a lesson, and each reload replaces them with the
        /// new lists.
        /// </summary>
        private List<FileEntity> _files;
        private List<HomeworkData> _folders;

        public LessonContentPage(Course course, Lesson lesson)
        {
            _apiClient = DependencyService.Get<IApiClient>();

            _course = course;
            _lesson = lesson;

            InitializeComponent();

            HideToolbar();

            BackButton.Text = _lesson.Title;
        }

        private async Task InitializeControls()
        {
            await LoadLessonData();
        }

        private async Task LoadLessonData()
        {
            IsLoadingIndicator.IsRunning = true;
            
            // The URL template is filled with the course id first and the lesson id second.
            var lessonDataUri = new Uri(string.Format(UrlConstant.LESSON_URL, _course.Id, _lesson.Id));
            var lesson = await _apiClient.GetAsync<LessonEntity>(lessonDataUri);

            // A null result only shows the no-content label and stops the spinner, so the item
            // list and content frame are left untouched.
            if (lesson == null)
            {
                NoContentLabel.IsVisible = true;
                IsLoadingIndicator.IsRunning = false;
                return;
            }

            var lessonsMenuItems = new ObservableCollection<ContentMenuItem>();
            // Missing lists become empty lists, so the loops below and the later lookups never run
            // on null.
            _files = lesson.Lesson.Files ?? new List<FileEntity>();
            _folders = lesson.Lesson.HomeworkData ?? new List<HomeworkData>();

            // Folders are added before files, so they appear first in the list.
            _folders.ForEach(folder =>
            {
                // The due date is preferred over the other timestamp. The format is lowercased, so
                // 3 March at 14:05 shows as "03/03 02:05 pm".
                var folderDate = folder.DueDate ?? folder.Time;
                
                lessonsMenuItems.Add(new ContentMenuItem
                {
                    Id = Convert.ToInt32(folder.Id),
                    Title = folder.Title,
                    Date = folderDate.ToString("MM/dd hh:mm tt").ToLower(),
                    ContentType = "Folder",
                });
            });

            // File items get no Id and are later matched by Filename alone, so of two files with
            // the same name only the first can be opened.
            _files.ForEach(file =>
            {
                var fileDate = file.DueDate ?? file.Date;
                
                lessonsMenuItems.Add(new ContentMenuItem
                {
                    Title = file.Filename,
                    Date = fileDate.ToString("MM/dd hh:mm tt").ToLower(),
                    ContentType = "File"
                });
            });

            BindableLayout.SetItemsSource(LessonsItemsList, lessonsMenuItems);

            IsLoadingIndicator.IsRunning = false;
            LessonContentFrame.IsVisible = true;
        }

        private async void OnLessonContentSelected(Object sender, EventArgs e)
        {
            var tappedEvent = e as TappedEventArgs;
            if(tappedEvent == null) return;

            var parameter = tappedEvent.Parameter;
            ContentMenuItem selectedItem = parameter as ContentMenuItem;
            
            if (selectedItem == null) return;
            
            // These cases must match the ContentType strings set while the items are built. Any
            // other value does nothing.
            switch (selectedItem.ContentType)
            {
                case "File":
                    var currentFile = _files.FirstOrDefault(file => file.Filename == selectedItem.Title);
                    
                    if (currentFile == null) return;

                    await OpenLessonContentFile(currentFile);
                    break;
                case "Folder":
                    // The Id was converted to int when the item was built, and OpenHomeWork
                    // matches it against the stored folders.
                    await OpenHomeWork(selectedItem.Id);
                    break;
            }
        }

        private async Task OpenHomeWork(int homeworkId)
        {
            var homework = _folders.FirstOrDefault(folder => folder.Id == homeworkId);
            
            if (homework == null) return;
            
            await Navigation.PushAsync(new LessonHomeworkPage(homework, _course, _lesson));
        }

        private async Task OpenLessonContentFile(FileEntity file)
        {
            // The extension is the text after the last dot and is compared case-sensitively. For
            // example, "notes.final.PDF" yields "PDF", which falls through to the default viewer.
            // A name with no dot yields the whole name.
            var destFormat = file.Filename.Split('.').Last();
            // The escaped form is only used by the PDF and Office viewers, where the file URL is
            // embedded inside another URL.
            var encodedUri = Uri.EscapeDataString(file.Url);

            switch (destFormat)
            {
                case "jpg":
                case "png":
                case "gif":
                case "jpeg":
                    await Navigation.PushModalAsync(new ImagePage(file.Url, file.Filename));
                    break;

                case "mpeg":
                case "mpg":
                case "mp4":
                case "avi":
                case "webm":
                    await Navigation.PushModalAsync(new WebVideoPage(file.Url, file.Filename));
                    break;
                
                case "pdf":
                    await Navigation.PushModalAsync(new CustomWebView(string.Format(UrlConstant.PDF_VIEWER, encodedUri), file.Filename));
                    break;

                case "xls":
                case "xlsx":
                case "ppt":
                case "pptx":
                case "doc":
                case "docx":
                    await Navigation.PushModalAsync(new CustomWebView(string.Format(UrlConstant.OFFICE_VIEWER, encodedUri), file.Filename));
                    break;
                
                // Unrecognised extensions load the file URL directly in the web view.
                default:
                    await Navigation.PushModalAsync(new CustomWebView(file.Url, file.Filename));
                    break;
            }
        }

        private async void OnBackButtonClicked(Object sender, EventArgs e) => await Close();

        /// <summary>
        /// The list is rebuilt on every appearance, including when the page shows again after a
        /// pushed homework page or a modal viewer closes.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await InitializeControls();
        }
    }
}
