/*
 * Fetches scheduling data from the API through HttpClientManager, turns the results into
 * LessonCellScheduling and LessonCellClasses controls, and places them in one white Frame inside
 * ClassesStack, which the parse methods clear and refill. RequestSchedule stores the chosen
 * assessment and subject ids and caches the response in _tempSchedulingEntity. ParseSchedulingData
 * and ParseGroupClasses both build cells from that cache into the shared _schedules buffer, which
 * AddScheduleCellsToLayout then drains. GetAllSchedule caches booked classes for
 * ParseScheduledClasses, and GetSubjectsAndAssessments must load _tempAssessmentEntity before
 * ParseSubjects can index into it. Bindable properties raise PropertyChanged, the two Post methods
 * return a success flag, and failures are reported to App Center Crashes instead of being
 * rethrown.
 */
using DewCore.Xamarin.Localization;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.Services;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using static CyvaZa.entity.SchedulingEntity;
using static CyvaZa.entity.AssessmentEntity;
using System.Linq;
using CyvaZa.UserControls;
using System.Net;
using Microsoft.AppCenter.Crashes;

namespace CyvaZa.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that the visibility, label and progress properties
    /// below can drive bindings; the plain public fields raise no notification when they are
    /// written directly.
    /// </summary>
    public class SchedulingVM : INotifyPropertyChanged
    {
        // byte counter
        private float bytesreceived;

        // Classes Collections Lists
        public List<Assessment> AssessmentList = new List<Assessment>();
        /// <summary>
        /// Readonly, so the same layout instance stays in place for the object's lifetime; every
        /// render path changes only its Children, never the reference.
        /// </summary>
        public readonly BindableStackLayout ClassesStack = new BindableStackLayout { Margin = new Thickness(0, 0, 0, 0), Padding = new Thickness(0, 0, 0, 0) };

        public ObservableCollection<GroupClassEntity> GroupClassesList = new ObservableCollection<GroupClassEntity>();
        // Private HttpClientManager
        private readonly HttpClientManager _httpClientManager = new HttpClientManager();

        /// <summary>
        /// Buffer shared by ParseSchedulingData and ParseGroupClasses. It is cleared only when new
        /// data has at least one entry, and AddScheduleCellsToLayout copies whatever it holds into
        /// a new frame.
        /// </summary>
        private readonly ObservableCollection<LessonCellScheduling> _schedules = new ObservableCollection<LessonCellScheduling>();
        /// <summary>
        /// Holds the completed-class cells built by ParseScheduledClasses; its count also decides,
        /// in that method's finally block, whether the no-classes label is shown.
        /// </summary>
        private readonly ObservableCollection<LessonCellClasses> _lessonCellClasses = new ObservableCollection<LessonCellClasses>();
        /// <summary>
        /// Readonly reference that ParseSubjects empties and refills in place, so any holder of
        /// this list sees the new subjects.
        /// </summary>
        public readonly List<Subjects> SubjectList = new List<Subjects>();

        // Private variables for the entities to be stored
        private AllScheduleEntity _tempAllSchedule = new AllScheduleEntity();  // Gets the first field name (data) which is the list
        /// <summary>
        /// Read by ParseSubjects through Data[index], so it must be filled by
        /// GetSubjectsAndAssessments first.
        /// </summary>
        private AssessmentEntity _tempAssessmentEntity = new AssessmentEntity();  // Gets the first field name (data) which is the list
        /// <summary>
        /// Last response from RequestSchedule; GetGroupClass re-renders from it without another
        /// network call.
        /// </summary>
        private SchedulingEntity _tempSchedulingEntity = new SchedulingEntity();  // Gets the first field name (data) which is the list

        // Visibility Classes
        public bool schedulevis = true;

        // Visablilty of the datepicker elements and lables
        private bool _overVis = true;
        /// <summary>
        /// Backing field for ClassesBelowLblVis, which ParseScheduledClasses turns off when no
        /// completed class is found.
        /// </summary>
        public bool classesbelowLblvis = true;

        // classes
        public string schedulelable;
        public string classes;

        /// <summary>
        /// Backing field for UnderVis; it starts false and becomes true, with OverVis false, once
        /// assessments load.
        /// </summary>
        private bool _undervis;
        /// <summary>
        /// These id and name fields are copied into every LessonCellScheduling built, so they must
        /// hold the current selection before a parse runs.
        /// </summary>
        public int assessmentID;
        public string assessmentName;
        /// <summary>
        /// When true, RequestSchedule also parses group classes after the individual slots; because
        /// ParseGroupClasses clears ClassesStack first, its result replaces the individual slots on
        /// screen.
        /// </summary>
        public bool GroupSelected;
        public int subjectID;
        public string subjectName;

        // Progress Bar progress in number
        private int _numberOfTimes;
        private float _progress;

        // Progress Bar progress in percentage %
        private string progressPercent;

        /// <summary>
        /// Set by Completed for the failure that may still retry, then reset after the retry
        /// finishes.
        /// </summary>
        private bool secondDownload;

        /// <summary>
        /// Builds a new Label on every call, so each place that shows the message gets its own view
        /// instance.
        /// </summary>
        private static Label GetNoAvailableSchedulingClassesLabel()
        {
            return new Label
            {
                Text = _.GetString("NoClassesAtThisDateTime"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0)
            };
        }

        /// <summary>
        /// Same layout as the scheduling label, but with the message used on the booked-classes
        /// list.
        /// </summary>
        private static Label GetNoAvailableClassesClassesLabel()
        {
            return new Label
            {
                Text = _.GetString("OnceYouHaveClasses"),
                HorizontalTextAlignment = TextAlignment.Start,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, 0),
                Padding = new Thickness(0, 0, 0, 0)
            };
        }

        // Gets schedules and formats them to show in the repeater!
        public async Task RequestSchedule(int assessmenttypeid, int subjectid, int month, DateTime fullDate)
        {
            // Any failure in the fetch or in either parse step is reported to Crashes and
            // swallowed, so the caller's await always completes normally.
            try
            {   // Saves the month int to call from the UrlConstant
                // Stored before the fetch so that the cells built by the parse methods carry these
                // ids.
                assessmentID = assessmenttypeid;
                subjectID = subjectid;

                // TimeSpan.ToString() gives a signed hours:minutes:seconds text with no plus sign,
                // for example "-05:00:00" for five hours behind UTC or "05:30:00" for five and a
                // half hours ahead.
                var utcOffset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now.ToLocalTime());
                // Fills the SCHEDULE placeholders in this order: assessment type, subject, month,
                // day, year, offset. The month comes from its own parameter, while the day and
                // year are taken from fullDate.
                var _getScheduleUrl = string.Format(UrlConstant.SCHEDULE, assessmenttypeid, subjectid, month,
                    fullDate.Day, fullDate.Year, utcOffset.ToString());

                // Gets the data from the api the the constant
                _tempSchedulingEntity = await _httpClientManager.GetSchedule(_getScheduleUrl);


                // When data is null, ParseSchedulingData is skipped and ClassesStack keeps
                // whatever the previous render left in it.
                if (_tempSchedulingEntity.data != null)
                {
                    ParseSchedulingData();
                }

                // Group classes are parsed only when the caller has set GroupSelected and the
                // response includes an available_class list.
                if (_tempSchedulingEntity.available_class != null && GroupSelected)
                {
                    ParseGroupClasses();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SchedulingVM", "Method: RequestSchedule" }
                };
                // This second report attaches the file and method names as properties so the
                // report can be traced back to this method.
                Crashes.TrackError(e, parameters);
            }
        }

        // Gets all schedules and formats them to show in the repeater! 
        public async Task GetAllSchedule()
        {
            try
            {
                // No arguments are passed, so the constant is used as the URL with no placeholders
                // filled.
                var _getAllScheduleUrl = string.Format(UrlConstant.ALL_SCHEDULE);

                // Gets the data from the api the the constant
                _tempAllSchedule = await _httpClientManager.GetAllSchedule(_getAllScheduleUrl);

                // ParseScheduledClasses catches its own exceptions, so this catch sees mostly
                // failures from the fetch itself.
                await ParseScheduledClasses();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }


        //Gets assesments lessons categories
        public async Task GetSubjectsAndAssessments()
        {
            try
            {
                // Gets the data from the api the the constant
                var _getAssessmentUrl = string.Format(UrlConstant.ASSESSMENTS);
                // A failed request is caught below, and in that case the overlay and
                // AssessmentList are left unchanged.
                _tempAssessmentEntity = await _httpClientManager.GetAssessmentsList(_getAssessmentUrl);

                // Only a response that includes Data swaps the overlay (OverVis) for the content
                // (UnderVis); with null Data, both flags and AssessmentList keep their old values.
                if (_tempAssessmentEntity.Data != null)
                {
                    OverVis = false;
                    UnderVis = true;

                    // Copies the items into a new list, so later changes to the cached entity's
                    // Data list do not change AssessmentList.
                    AssessmentList = new List<Assessment>(_tempAssessmentEntity.Data);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }

        }

        // Gets the group class in one day
        public void GetGroupClass()
        {
            try
            {
                // Reuses the cached response from the last RequestSchedule and, unlike
                // RequestSchedule, does not check GroupSelected.
                if (_tempSchedulingEntity.available_class != null)
                {
                    ParseGroupClasses();
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SchedulingVM", "Method: GetGroupClass" }
                };
                Crashes.TrackError(e, parameters);
            }
        }

        // Formats the time sent back from the api and formats it to M/d/yyyy hh:mm:ss based on the system's idea of the users current cultural info
        public void ParseGroupClasses()
        {
            try
            {   // Clear old lesson cell datetimes, so they can display new ones in the datepicker's calendar view.
                // The stack is cleared before the count check, so both the empty case and the
                // filled case start from an empty layout.
                ClassesStack.Children.Clear();

                // Throws if available_class is null; both callers check it before calling this
                // method.
                if (_tempSchedulingEntity.available_class.Count > 0)
                {   // Clear old lesson cells, so they can display new ones in the datepicker.
                    // Cleared only here; when available_class is empty, the old cells stay in the
                    // buffer but are not added to the layout.
                    _schedules.Clear();

                    foreach (var time in _tempSchedulingEntity.available_class)
                    {
                        // Gets the each mentor name from the api
                        var firstName = time.tutor.first_name ?? string.Empty;
                        var lastName = time.tutor.last_name ?? string.Empty;

                        // DateTime.Parse uses the current culture, and a string that has a UTC
                        // marker or an offset comes back as local time.
                        var startAt = DateTime.Parse(time.start_at);

                        // simple date format M/d/yyyy hh:mm:ss aka SimpleDateFormat("M/d/yyyy hh:mm:ss",Locale.getDefault())
                        var origStart = startAt.ToLocalTime().ToString(CultureInfo.CurrentCulture);
                        // The end is derived from start plus duration in minutes; for example, a
                        // 9:30 AM start with duration 90 gives an end of 11:00 AM.
                        var origEnd = startAt.AddMinutes(time.duration).ToLocalTime().ToString(CultureInfo.CurrentCulture);

                        // simpledateformat MM/dd hh:mmtt
                        var classstart = startAt.ToLocalTime().ToString(@"MM/dd hh:mmtt");
                        // Two-digit month and day, then a 12-hour time with the AM/PM designator
                        // joined directly, such as "09:30PM"; the slash is replaced by the current
                        // culture's date separator.
                        var classend = startAt.AddMinutes(time.duration).ToLocalTime().ToString(@"MM/dd hh:mmtt");

                        // don't include full classes
                        if (time.order_status == 0)
                        {
                            // Only classes with order_status 0 become cells. GroupClassId holds
                            // the class id, which tells these cells apart from individual slots,
                            // where it is null.
                            var scheduleCell = new LessonCellScheduling
                            {
                                // LessonCell User control for displaying the class time on the schedule page
                                ImageUrl = time.tutor.head_img_url,
                                MentorName = firstName + ' ' + lastName,
                                Date = DateTime.Parse(time.start_at).ToLocalTime(),
                                TutorDegree = time.tutor.degree,
                                TutorWork = time.tutor.work_year,
                                TutorBio = time.tutor.description,
                                TutorExp = time.tutor.experience,
                                TutorUni = time.tutor.university,
                                TutorID = time.tutor.id,

                                // Class Times
                                OrignalStartFormat = origStart,
                                OrignalEndFormat = origEnd,
                                ClassStart = classstart,
                                ClassEnd = classend,
                                GroupClassId = time.id,
                                AssessmentId = assessmentID,
                                AssessmentName = assessmentName,
                                SubjectId = subjectID,
                                SubjectName = subjectName
                            };

                            // Each open class adds one cell; full classes are dropped silently.
                            _schedules.Add(scheduleCell);
                        }
                    }
                    // When every class is full (order_status other than 0), the no-classes label
                    // is shown once in place of the frame.
                    if(_schedules.Count == 0)
                    {
                        // Every class was full, so the label is shown in place of an empty frame.
                        ClassesStack.Children.Add(GetNoAvailableSchedulingClassesLabel());
                    }
                    else
                    {
                        // Wraps all open group classes in one frame appended to the cleared stack.
                        AddScheduleCellsToLayout();
                    }
                }
                else
                {
                    // An empty available_class list shows the same label as the case where every
                    // class is full.
                    ClassesStack.Children.Add(GetNoAvailableSchedulingClassesLabel());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error " + e);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SchedulingVM", "Method: ParseSchedulingData" }
                };
                Crashes.TrackError(e, parameters);
            }
            finally
            {
                // Runs after success and after failure alike. The IsLoading check hides the
                // loading page only when it is showing, so repeated parses do not call
                // HideLoadingPage again.
                if (DependencyService.Get<ILodingPageService>().IsLoading)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
            }
        }

        // Formats the time sent back from the api and formats it to M/d/yyyy hh:mm:ss based on the system's idea of the users current cultural info
        public void ParseSchedulingData()
        {
            // Builds one cell for each time window of each tutor; for example, two tutors with
            // three windows and one window give four cells.
            try
            {   // Clear old lesson cell datetimes, so they can display new ones in the datepicker's calendar view.
                ClassesStack.Children.Clear();
                Console.Out.WriteLine("Fourth Point!");

                // Checks for null again because this method is public and can be called without
                // RequestSchedule's own check.
                if (_tempSchedulingEntity.data != null && _tempSchedulingEntity.data.Count > 0)
                {   // Clear old lesson cells, so they can display new ones in the datepicker.
                    _schedules.Clear();

                    foreach (var time in _tempSchedulingEntity.data)
                    {
                        // Gets the each mentor name from the api
                        var firstName = time.first_name ?? string.Empty;
                        // A missing first or last name becomes an empty string, so the mentor name
                        // never includes the text "null".
                        var lastName = time.last_name ?? string.Empty;

                        foreach (var schedule in time.times)
                        {
                            // Both ends are parsed from the API strings with the current culture;
                            // a string that fails to parse throws and ends the whole render in the
                            // catch below.
                            var tutorStartTime = DateTime.Parse(schedule.start_time);
                            var tutorEndTime = DateTime.Parse(schedule.end_time);

                            // simple date format M/d/yyyy hh:mm:ss aka SimpleDateFormat("M/d/yyyy hh:mm:ss",Locale.getDefault())
                            var origStart = tutorStartTime.ToLocalTime().ToString(CultureInfo.CurrentCulture);
                            var origEnd = tutorEndTime.ToLocalTime().ToString(CultureInfo.CurrentCulture);

                            // simpledateformat MM/dd hh:mmtt
                            var classstart = tutorStartTime.ToLocalTime().ToString(@"MM/dd hh:mmtt");
                            var classend = tutorEndTime.ToLocalTime().ToString(@"MM/dd hh:mmtt");

                            // checking time zone for conversion
                            UserInfo _user = ((App)Application.Current).GetUser().Result;
                            // When the user's time_zone is anything other than "UTC", Date,
                            // ClassStart and ClassEnd are re-expressed in that zone; for example,
                            // a zone two hours ahead of UTC turns a 13:00 UTC start into 03:00PM.
                            if (_user.time_zone != "UTC")
                            {
                                // ToUniversalTime treats a value of Unspecified kind as local;
                                // ConvertTimeFromUtc then shifts the UTC value into the user's
                                // zone.
                                DateTime _utcStart = tutorStartTime.ToUniversalTime();
                                // An id the platform does not recognize makes this throw
                                // TimeZoneNotFoundException, which the outer catch swallows; the
                                // stack was already cleared, so nothing is rendered.
                                TimeZoneInfo timeZoneInfoStart = TimeZoneInfo.FindSystemTimeZoneById(_user.time_zone);

                                tutorStartTime = TimeZoneInfo.ConvertTimeFromUtc(_utcStart, timeZoneInfoStart);
                                classstart = TimeZoneInfo.ConvertTimeFromUtc(_utcStart, timeZoneInfoStart).ToString(@"MM/dd hh:mmtt");

                                // Only the ClassEnd text is converted here; tutorEndTime itself is
                                // never reassigned.
                                DateTime _utcEnd = tutorEndTime.ToUniversalTime();
#pragma warning disable CA1416 // Validate platform compatibility
                                TimeZoneInfo timeZoneInfoEnd = TimeZoneInfo.FindSystemTimeZoneById(_user.time_zone);
#pragma warning restore CA1416 // Validate platform compatibility

                                classend = TimeZoneInfo.ConvertTimeFromUtc(_utcEnd, timeZoneInfoEnd).ToString(@"MM/dd hh:mmtt");
                            }

                            // GroupClassId is null here, unlike in ParseGroupClasses, and
                            // ExcludeTimes passes on the tutor's excluded windows.
                            var scheduleCell = new LessonCellScheduling
                            {
                                // LessonCell User control for displaying the class time on the schedule page
                                ImageUrl = time.head_img_url,
                                MentorName = firstName + ' ' + lastName,
                                Date = tutorStartTime,
                                TutorDegree = time.degree,
                                TutorWork = time.work_year,
                                TutorBio = time.description,
                                TutorExp = time.experience,
                                TutorUni = time.university,
                                TutorID = time.id,

                                // Class Times
                                OrignalStartFormat = origStart,
                                OrignalEndFormat = origEnd,
                                ClassStart = classstart,
                                ClassEnd = classend,
                                GroupClassId = null,

                                AssessmentId = assessmentID,
                                AssessmentName = assessmentName,
                                SubjectId = subjectID,
                                SubjectName = subjectName,
                                ExcludeTimes = time.excluded_times
                            };

                            _schedules.Add(scheduleCell);
                        }
                    }
                    // Runs once after all tutors have been processed, so every slot ends up in a
                    // single frame.
                    AddScheduleCellsToLayout();
                }
                else
                {
                    // Covers both a null and an empty data list.
                    ClassesStack.Children.Add(GetNoAvailableSchedulingClassesLabel());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Error " + e);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SchedulingVM", "Method: ParseSchedulingData" }
                };
                Crashes.TrackError(e, parameters);
            }
            finally
            {
                if (DependencyService.Get<ILodingPageService>().IsLoading)
                {
                    DependencyService.Get<ILodingPageService>().HideLoadingPage();
                }
            }
        }

        /// <summary>
        /// Appends one frame holding every cell currently in _schedules. It does not clear
        /// ClassesStack itself, so callers clear the stack first or the frames build up.
        /// </summary>
        public void AddScheduleCellsToLayout()
        {
            try
            {
                var scheduleFrame = new Frame()
                {
                    HasShadow = false,
                    CornerRadius = 8,
                    Padding = new Thickness(12, 12, 12, 12),
                    Margin = new Thickness(0, 0, 0, 0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    BackgroundColor = Color.White
                };

                // IsClippedToBounds keeps each cell's drawing inside this stack's bounds.
                var parentStackLayout = new StackLayout()
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    IsClippedToBounds = true
                };

                scheduleFrame.Content = parentStackLayout;

                foreach (var scheduleCell in _schedules)
                {
                    parentStackLayout.Children.Add(scheduleCell);
                }

                ClassesStack.Children.Add(scheduleFrame);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error " + e);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SchedulingVM", "Method: setupScheduleCells" }
                };
                Crashes.TrackError(e, parameters);
            }
        }

        // Formats the time sent back from the api and formats it to M/d/yyyy hh:mm:ss based on the system's idea of the users current cultural info
        public async Task ParseScheduledClasses()
        {
            // Renders only the classes marked completed from _tempAllSchedule, and shows a
            // fallback label in the finally block when none qualify.
            try
            {   // Clear old lesson cell datetimes, so they can display new ones in the datepicker's calendar view.
                // This method can continue off the UI thread after an await, so the clear is
                // queued on the main thread instead of being run directly; the frame add below is
                // queued the same way after it.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    ClassesStack.Children.Clear();
                });
                // The cell list is not a view, so it is cleared on the current thread right away.
                _lessonCellClasses.Clear();
                Console.Out.WriteLine("Fourth Point!");
                // If data is null this throws, the catch reports it, and the finally block then
                // shows the no-classes label because the cell list is empty.
                var classesCount = _tempAllSchedule.data.Count;

                // Awaited here, unlike the .Result call in ParseSchedulingData, and read once for
                // the whole list.
                UserInfo _user = await ((App)Application.Current).GetUser();

                if (classesCount > 0)
                {
                    // The frame is built off-screen and attached only if at least one completed
                    // class produced a cell.
                    var scheduleFrame = new Frame()
                    {
                        HasShadow = false,
                        CornerRadius = 8,
                        Padding = new Thickness(12, 12, 12, 12),
                        Margin = new Thickness(0, 0, 0, 0),
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        BackgroundColor = Color.White
                    };

                    var parentStackLayout = new StackLayout()
                    {
                        Padding = new Thickness(0, 0, 0, 0),
                        Margin = new Thickness(0, 0, 0, 0),
                        IsClippedToBounds = true
                    };

                    scheduleFrame.Content = parentStackLayout;

                    for (var i = 0; i < classesCount; i++)
                    {
                        var time = _tempAllSchedule.data[i];
                        var classtime = time.classtime;

                        // simpledateformat MM/dd hh:mmtt
                        var classDate = DateTime.Parse(classtime);
                        // Formatted straight from the parsed value with no zone conversion, while
                        // Date below is converted.
                        var classstart = classDate.ToString("MM/dd hh:mmtt");

                        // Points to the data fields within the json string if needed
                        subjectName = time.subject.name;
                        assessmentName = time.assessment_type.name;


                        // ToLower makes the status check ignore case, so "Completed" and
                        // "COMPLETED" both match.
                        if (time.status.ToLower().Equals("completed"))
                        {
                            DateTime date;
                            // checking time zone for conversion
                            if (_user.time_zone != "UTC")
                            {
                                DateTime _utcStart = DateTime.Parse(classtime);
                                TimeZoneInfo timeZoneInfoStart = TimeZoneInfo.FindSystemTimeZoneById(_user.time_zone);
                                // ConvertTime uses the parsed value's Kind to choose the source
                                // zone before converting into the user's zone.
                                date = TimeZoneInfo.ConvertTime(_utcStart, timeZoneInfoStart);
                            }
                            else
                            {
                                date = classDate.ToLocalTime();
                            }

                            // gets the class information from the api
                            var lessons = new LessonCellClasses
                            {
                                // Gets the each mentor name from the api
                                MentorName = time.tutor.first_name + ' ' + time.tutor.last_name.Substring(0, Math.Min(1, time.tutor.last_name.Length)),
                                ImageUrl = time.tutor.head_img_url,
                                Date = date,
                                ClassTime = classstart,
                                ClassTimeText = classstart,
                                ScheduleId = time.id,
                                Token = time.token,
                                Category = time.category,
                                TutorWork = time.tutor.work_year,
                                TutorDegree = time.tutor.degree,
                                TutorBio = time.tutor.description,
                                TutorExp = time.tutor.experience,
                                TutorUni = time.tutor.university,
                                SubjectName = time.subject.name,
                                AssessmentName = time.assessment_type.name,
                                Year = date.ToString(@"yyyy")

                            };
                            // Added both to the tracking list, which drives the count checks, and
                            // to the frame's stack, which displays it.
                            _lessonCellClasses.Add(lessons);
                            parentStackLayout.Children.Add(lessons);

                        }
                        Console.Out.WriteLine("testing race condition 1");
                    }

                    // Checks the number of completed cells, not classesCount, so a list that holds
                    // only non-completed classes shows the fallback label instead of an empty
                    // frame.
                    if (_lessonCellClasses.Count > 0)
                    {
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            ClassesStack.Children.Add(scheduleFrame);
                        });
                    }
                }

            }
            catch (Exception e)
            {
                Console.Out.WriteLine("Error " + e);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SchedulingVM", "Method: ParseScheduledClasses" }
                };
                Crashes.TrackError(e, parameters);
            }
            finally
            {
                // Runs after success and after failure alike; with no completed cells, the
                // below-list label is hidden and the message is queued on the main thread.
                if (_lessonCellClasses.Count == 0)
                {
                    Console.Out.WriteLine("testing race condition 2");
                    ClassesBelowLblVis = false;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ClassesStack.Children.Add(GetNoAvailableClassesClassesLabel());
                    });

                }
            }
        }
        // Formats and Sets our subject list accordingly
        public void ParseSubjects(int assessmentIndex)
        {
            // Needs GetSubjectsAndAssessments to have loaded Data first; there is no bounds check
            // or catch, so a bad index throws to the caller. For example, index 1 copies the
            // subjects of the second assessment.
            SubjectList.Clear();
            var number = _tempAssessmentEntity.Data[assessmentIndex].Subjects.Count;
            for (var i = 0; i < number; i++)
            {
                SubjectList.Add(_tempAssessmentEntity.Data[assessmentIndex].Subjects[i]);
            }
        }

        /// <summary>
        /// Stores the running byte count from the WebClient-style progress event; Progress and
        /// ProgressPercent are not updated here.
        /// </summary>
        public void ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                bytesreceived = e.BytesReceived;
            }
            catch (Exception error)
            {
                Crashes.TrackError(error);
                Dictionary<string, string> parameters = new Dictionary<string, string>
                {
                    { "File: SpeakingVM", "Method: ProgressChanged" }
                };
                Crashes.TrackError(error, parameters);
            }
        }


        /// <summary>
        /// async void, as an event handler needs. A cancelled or failed download shows the overlay
        /// and triggers at most one retry: the first failure raises _numberOfTimes to 1 and
        /// retries, and any later failure only logs.
        /// </summary>
        public async void Completed(object sender, AsyncCompletedEventArgs args)
        {
            if (args.Cancelled)
            {
                // shows overlay (data acqisition faild)
                OverVis = true;
                // The counter caps retries at one for the whole lifetime of this object, not per
                // download.
                if (_numberOfTimes < 1)
                {
                    secondDownload = true;
                    _numberOfTimes++;
                }

                Console.WriteLine("the Download was cancelled" + args);
                if (secondDownload)
                {
                    // The retry reloads assessments through GetSubjectsAndAssessments, which hides
                    // the overlay again if data comes back.
                    await TimedDownload();
                    secondDownload = false;
                }
                else
                {
                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }

            }
            else if (args.Error != null)
            {
                // Same retry logic as the cancelled branch above, sharing the same counter, so a
                // cancel followed by an error still gets only one retry.
                OverVis = true;
                if (_numberOfTimes < 1)
                {
                    secondDownload = true;
                    _numberOfTimes++;
                }

                Console.WriteLine("the Download threw an error: " + args);
                if (secondDownload)
                {
                    await TimedDownload();
                    secondDownload = false;
                }
                else
                {
                    Console.Out.WriteLine("There was a server error. Please try again later.");
                }


                Console.WriteLine("there was a download error " + args);
            }
            else
            {
                Console.WriteLine("the Download was completed " + args);
            }
        }

        // trying to download a lil time on a second download
        public async Task TimedDownload()
        {
            // Goes straight to GetSubjectsAndAssessments, which reports its own errors to Crashes.
            await GetSubjectsAndAssessments();
        }

        // Posts a complete lesson object back to the backend server!
        public async Task<bool> PostSchedule(int categoryNum, string classTime, string status, int assessmentTypeId,
            string additionalNotes, int subjectId, int tutorId, int duration)
        {
            try
            {
                // Newtonsoft uses the anonymous object's property names as the JSON keys, so these
                // snake_case names are the field names the server receives.
                var postObjectString = JsonConvert.SerializeObject(new
                {
                    category = categoryNum,
                    classtime = classTime,
                    status = "pending",
                    assessment_type_id = assessmentTypeId,
                    additional_notes = additionalNotes,
                    subject_id = subjectId,
                    tutor_id = tutorId,
                    duration = duration
                });
                // Marks the body as UTF-8 JSON through the Content-Type header.
                var payload = new StringContent(postObjectString, Encoding.UTF8, "application/json");

                // Saves the api url
                var _saveLessonUrl = string.Format(UrlConstant.SAVE_SCHEDULE);

                // Call the HttpClientManager
                var postResponse = await _httpClientManager.PostMessages(_saveLessonUrl, payload);

                // The response code is logged and returned to the caller as success or failure.
                Console.WriteLine("Status Code:-----" + postResponse.StatusCode.ToString());
                Console.WriteLine("-----posted");
                // Non-success status codes return false; an exception anywhere in the method also
                // returns false, so callers cannot tell a rejected request from a failed one.
                return postResponse.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }

        // Posts a complete lesson object back to the backend server!
        public async Task<bool> PostGroupSchedule(int? classId)
        {
            try
            {
                // Produces a body with class_id and a fixed status of 1; a null classId is written
                // as a JSON null by Newtonsoft's default settings, and the body is posted to
                // UrlConstant.CANCELCLASS.
                var postObjectString = JsonConvert.SerializeObject(new { class_id = classId, status = 1 });
                var payload = new StringContent(postObjectString, Encoding.UTF8, "application/json");

                // Saves the api url
                var _saveLessonUrl = string.Format(UrlConstant.CANCELCLASS);

                // Call the HttpClientManager
                var postResponse = await _httpClientManager.PostMessages(_saveLessonUrl, payload);

                Console.WriteLine("Status Code:-----" + postResponse.StatusCode.ToString());
                Console.WriteLine("-----posted");
                return postResponse.IsSuccessStatusCode;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }

        /// <summary>
        /// Each bindable property below follows one pattern: the setter returns early when the
        /// value is unchanged, so PropertyChanged fires only on real changes.
        /// </summary>
        public string ScheduleLabel
        {
            get => schedulelable;
            set
            {
                if (schedulelable == value)
                    return;
                schedulelable = value;
                NotifyPropertyChanged();
            }
        }

        public string ProgressPercent
        {
            get => progressPercent;
            set
            {
                if (progressPercent == value)
                    return;
                progressPercent = value;
                NotifyPropertyChanged();
            }
        }

        // Visibility Getter/Setter
        public bool OverVis
        {
            // True shows the overlay; Completed sets it on a failed download and
            // GetSubjectsAndAssessments clears it once data loads.
            get => _overVis;
            set
            {
                if (_overVis == value)
                    return;
                _overVis = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Set to true together with OverVis false, once the assessment data has loaded.
        /// </summary>
        public bool UnderVis
        {
            get => _undervis;
            set
            {
                if (_undervis == value)
                    return;
                _undervis = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Cleared by ParseScheduledClasses when no completed class is available.
        /// </summary>
        public bool ClassesBelowLblVis
        {
            get => classesbelowLblvis;
            set
            {
                if (classesbelowLblvis == value)
                    return;
                classesbelowLblvis = value;
                NotifyPropertyChanged();
            }
        }


        public string Classes
        {
            get => classes;
            set
            {
                if (classes == value)
                    return;
                classes = value;
                NotifyPropertyChanged();
            }
        }

        // Progress Bar getter and setter
        public float Progress
        {
            // Compared with plain float equality, so only an exactly equal value skips the
            // notification.
            get => _progress;
            set
            {
                if (_progress == value)
                    return;
                _progress = value;
                NotifyPropertyChanged();
            }
        }

        public bool ScheduleVis
        {
            get => schedulevis;
            set
            {
                if (schedulevis == value)
                    return;
                schedulevis = value;
                NotifyPropertyChanged();
            }
        }


        // Initializing the property change handler
        public event PropertyChangedEventHandler PropertyChanged;

        // Method to Notify Property Changed
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            try
            {
                // CallerMemberName fills in the calling property's name, and an exception thrown
                // by a subscriber is reported instead of reaching the setter.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}
