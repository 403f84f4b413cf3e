/*
 * Shows a homework's attached files as a tappable list, opens a tapped file in a modal viewer
 * chosen by its extension, and uploads a picked file to the lesson endpoint. The constructor takes
 * the file list from the passed homework data, and each time the page appears LoadLessonData
 * rebuilds the list from _files. After an upload, the lesson is fetched again from the same URL,
 * and the matching homework's files replace _files before the list is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using DewCore.Xamarin.Localization;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services;
using CyvaZa.Services.Api;
using CyvaZa.UserControls;
using CyvaZa.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyvaZa.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class LessonHomeworkPage : TabPageBase
  {
    private readonly IApiClient _apiClient;
    private readonly Course _course;
    private readonly Lesson _lesson;
    private readonly HomeworkData _homeworkData;
    /// <summary>
    /// Not readonly because an upload swaps in the refreshed list; it starts as the same list
    /// object held by the homework data.
    /// </summary>
    private List<FileEntity> _files;

    public LessonHomeworkPage(HomeworkData homeworkData, Course course, Lesson lesson)
    {
      _apiClient = DependencyService.Get<IApiClient>();
      _course = course;
      _lesson = lesson;
      _homeworkData = homeworkData;
      _files = _homeworkData.Files;
      InitializeComponent();
      HideToolbar();
      BackButton.Text = "Homework";
    }

    private void InitializeControls()
    {
      LoadLessonData();
    }

    private void LoadLessonData()
    {
      IsLoadingIndicator.IsRunning = true;
      var lessonsMenuItems = new System.Collections.ObjectModel.ObservableCollection<ContentMenuItem>();
      _files.ForEach(file =>
      {
        // DueDate wins when set, else Date; 14:05 on March 7 formats as "03/07 02:05 PM" in an
        // English culture and is then lowercased to "03/07 02:05 pm".
        var date = file.DueDate ?? file.Date;
        lessonsMenuItems.Add(new ContentMenuItem
        {
          Title = file.Filename,
          Date = date.ToString("MM/dd hh:mm tt").ToLower(),
          ContentType = "File"
        });
      });

      BindableLayout.SetItemsSource(HomeworkItemsList, lessonsMenuItems);
      IsLoadingIndicator.IsRunning = false;
      LessonContentFrame.IsVisible = true;
      UploadButton.IsVisible = true;
    }

    private async void OnHomeworkContentSelected(object sender, EventArgs e)
    {
      if (!(e is TappedEventArgs tappedEvent)) return;
      if (!(tappedEvent.Parameter is ContentMenuItem selectedItem)) return;
      // Items carry no file reference, so the file is found again by name; with duplicate names
      // the first match is opened.
      var file = _files.FirstOrDefault(file => file.Filename == selectedItem.Title);
      if (file == null) return;

      // The extension is the text after the last dot and is compared case-sensitively, so
      // "Notes.PDF" falls to the default branch, and a name without a dot yields the whole name.
      var ext = file.Filename.Split('.').Last();
      // The escaped form is only used inside the viewer URL templates, where the file URL is
      // embedded as a parameter; the other branches open the raw URL.
      var encodedUrl = Uri.EscapeDataString(file.Url);
      switch (ext)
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
          await Navigation.PushModalAsync(new CustomWebView(string.Format(UrlConstant.PDF_VIEWER, encodedUrl), file.Filename));
          break;
        case "xls":
        case "xlsx":
        case "ppt":
        case "pptx":
        case "doc":
        case "docx":
          await Navigation.PushModalAsync(new CustomWebView(string.Format(UrlConstant.OFFICE_VIEWER, encodedUrl), file.Filename));
          break;
        default:
          await Navigation.PushModalAsync(new CustomWebView(file.Url, file.Filename));
          break;
      }
    }

    private async void Upload_Tapped(object sender, EventArgs e)
    {
      var fileData = await CrossFilePicker.Current.PickFile();

      if (fileData == null) return;

      byte[] fileBytes;
      // The whole file is loaded into memory before the multipart body is built.
      await using (var fileStream = new FileStream(fileData.FilePath, FileMode.Open, FileAccess.Read))
      {
        fileBytes = new byte[fileStream.Length];
        fileStream.Read(fileBytes, 0, (int)fileStream.Length);
      }

      var multipartFormContent = new MultipartFormDataContent();
      var data = new ByteArrayContent(fileBytes);
      data.Headers.ContentType = MediaTypeHeaderValue.Parse(Mime.GetMimeType(fileData.FileName));

      multipartFormContent.Add(new StringContent(_homeworkData.Id.ToString()), "homework_id");
      multipartFormContent.Add(data, "homework", fileData.FileName);

      var uploadUrl = new Uri(string.Format(UrlConstant.LESSON_URL, _course.Id, _lesson.Id));

      await _apiClient.PostAsync(uploadUrl, multipartFormContent);
      // If the GET returns null or the homework id is no longer present, the previous _files list
      // is kept.
      _files = (await _apiClient.GetAsync<LessonEntity>(uploadUrl))?.Lesson.HomeworkData?.FirstOrDefault(h => h.Id == _homeworkData.Id)?.Files ?? _files;
      LoadLessonData();
    }

    private async void OnBackButtonClicked(object sender, EventArgs e)
    {
      await Close();
    }

    protected override void OnAppearing()
    {
      base.OnAppearing();
      // Runs on every appearance, so returning from a modal viewer also rebuilds the list.
      InitializeControls();
    }
  }
}
