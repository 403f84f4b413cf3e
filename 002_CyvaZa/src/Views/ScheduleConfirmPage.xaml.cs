/*
 * Lets a student confirm a class booking with a tutor. The constructor stores the class window,
 * subject, tutor and excluded times it is given, and each time the page appears the labels and the
 * duration and start-time pickers are filled. Picking a duration rebuilds the list of slots, which
 * start 30 minutes apart, and picking a slot stores its text in _selectedTime. On submit, a page
 * built with a temporary class id posts only that id, while any other page turns the chosen slot
 * into a UTC date-time string and posts it with the duration and ids through the SchedulingVM. A
 * loading page covers the request, and the page closes only when the booking succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DewCore.Xamarin.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static CyvaZa.entity.SchedulingEntity;
using CyvaZa.Extensions;
using CyvaZa.Services;
using CyvaZa.UserControls;
using CyvaZa.ViewModels;
using CyvaZa.ViewModels.Duration;
using CyvaZa.Views.Base;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScheduleConfirmPage : ContentPageBase
    {
        /// <summary>
        /// Shows and hides the overlay that covers the page while a booking request runs.
        /// </summary>
        private readonly ILodingPageService _loadingPageService;

        private readonly int _assessmentType;
        private readonly UserInfo _user;
        private readonly string _assessmentName;
        private readonly int _category;
        private readonly string _classEndTime;
        private readonly string _classTime;
        private readonly List<ExcludedTimes> _excluded;
        private readonly SchedulingVM _viewModel;
        private readonly string _status;
        private readonly int _subjectId;
        private readonly string _subjectName;
        private readonly int _tutorId;
        private readonly string _tutorName;
        private readonly int? _tempClassId;

        /// <summary>
        /// Class length in minutes. It starts at 60 so the slot list built before any pick matches
        /// the one-hour option, and it is replaced by the value of whichever duration is picked.
        /// </summary>
        private double _duration = 60;
        /// <summary>
        /// Slot text exactly as shown in the picker, in the form start-end. It stays null until a
        /// slot is picked, which blocks submit when there is no temporary class.
        /// </summary>
        private string _selectedTime;

        public ScheduleConfirmPage(string classTime, 
            string classEndTime, 
            int assessmentTypeId,
            int subjectId,
            string assessmentName, 
            string subjectName,
            string tutorName,
            int tutorId,
            List<ExcludedTimes> excludedTimes,
            int? classesId = null)
        {
            _loadingPageService = DependencyService.Get<ILodingPageService>();
            var app = (App) Application.Current;
            // Waits for the user lookup to finish. If the user is null, the duration picker is
            // left empty.
            _user = app.GetUser().Result;

            InitializeComponent();
            _viewModel = new SchedulingVM();
            BindingContext = _viewModel;

            // _category and _assessmentType both hold the type id.
            _category = assessmentTypeId;
            _assessmentName = assessmentName;
            _classTime = classTime;
            _classEndTime = classEndTime;
            // Every booking sent from this page carries this status.
            _status = "Pending";
            _assessmentType = assessmentTypeId;
            _subjectId = subjectId;
            _subjectName = subjectName;
            _tutorName = tutorName;
            _tutorId = tutorId;
            _excluded = excludedTimes;
            _tempClassId = classesId;
            
            // Runs after InitializeComponent because it changes the named controls.
            ShowTimeAndDurationIfTempClassIsSet();
        }

        private void ShowTimeAndDurationIfTempClassIsSet()
        {
            // Without a temporary class id, the pickers stay visible so the student can choose.
            if (!_tempClassId.HasValue)
            {
                return;
            }

            // For a temporary class the length comes from the window itself; for example, 09:00 to
            // 10:30 gives "1 hours 30 minutes".
            var timeSpan = DateTime.Parse(_classEndTime) - DateTime.Parse(_classTime);
            var label = $"{timeSpan.Hours} hours {timeSpan.Minutes} minutes";

            DurationValueLabel.Text = label;
            DurationValueLabel.IsVisible = true;
            DurationPicker.IsVisible = false;

            ClassTimeValueLabel.Text = _classTime;
            ClassTimeValueLabel.IsVisible = true;
            StartTimePicker.IsVisible = false;

            // The notes field is hidden because the temporary-class path of submit sends only the
            // class id.
            AdditionalNotesField.IsVisible = false;
        }

        private void InitializeControls()
        {
            CourseLabel.Text = _assessmentName;
            SubjectLabel.Text = _.GetString(_subjectName);
            TeacherNameLabel.Text = _tutorName;
            
            InitializeDurationPicker();
            InitializeStartTimePicker();
        }

        private void InitializeDurationPicker()
        {
            if (_user == null)
            {
                return;
            }

            var durations = new List<DurationViewModel>
            {
                new DurationViewModel {Title = _.GetString("1_Hour"), Value = 60},
                new DurationViewModel {Title = _.GetString("2_Hours"), Value = 120},
                new DurationViewModel {Title = _.GetString("3_Hours"), Value = 180}
            };
            // Users allowed half-hour bookings get three extra options, and the ordering below
            // mixes them in with the others as 30, 60, 90, 120, 150, 180.
            if (_user.can_book_half_hour)
            {
                durations.Add(new DurationViewModel {Title = _.GetString("30_Minutes"), Value = 30});
                durations.Add(new DurationViewModel {Title = _.GetString("1_1/2_Hours"), Value = 90});
                durations.Add(new DurationViewModel {Title = _.GetString("2_1/2_Hours"), Value = 150});
            }
            
            DurationPicker.ItemsSource = durations.OrderBy(duration => duration.Value);
        }

        /// <summary>
        /// Builds one slot every 30 minutes from the class start, each slot lasting the chosen
        /// duration. The loop stops after adding the first slot whose end reaches the window end,
        /// and a slot that would end after the window is not listed.
        /// For example, with a 09:00–11:00 window and 60 minutes, this gives 09:00-10:00,
        /// 09:30-10:30 and 10:00-11:00.
        /// </summary>
        private void InitializeStartTimePicker()
        {
            var availableStartTimes = new List<string>();
            var workingStart = DateTime.Parse(_classTime);
            var slotEndTime = workingStart;
            var classEndTime = DateTime.Parse(_classEndTime);
            var duration = _duration;

            while (slotEndTime < classEndTime)
            {
                if (_excluded != null)
                {
                    // Each excluded start equal to the current start pushes it 30 minutes on.
                    // Because the list is walked only once per slot, two back-to-back excluded
                    // starts are both skipped only when the earlier one comes first in the list.
                    foreach (var excludedTime in _excluded)
                    {
                        var time = DateTime.Parse(excludedTime.start_time);
                        if (workingStart == time)
                        {
                            workingStart = workingStart.AddMinutes(30);
                        }
                    }
                }

                slotEndTime = workingStart.AddMinutes(duration);
                if (slotEndTime > classEndTime)
                    break;

                // This 12-hour text with AM/PM is parsed back in OnSubmitButtonClick, so the dash
                // between the two times must stay the split point.
                availableStartTimes.Add($"{workingStart.ToString("hh:mmtt")}-{slotEndTime.ToString("hh:mmtt")}");
                workingStart = workingStart.AddMinutes(30);
            }

            StartTimePicker.ItemsSource = availableStartTimes;
        }

        private void OnDurationPicked(object sender, object item)
        {
            if (!(item is DurationViewModel duration))
            {
                return;
            }

            _duration = duration.Value;

            // Rebuilds the slot list so every slot matches the new length.
            InitializeStartTimePicker();
        }

        private void OnStartTimePicked(object sender, object item)
        {
            if (!(item is string time))
            {
                return;
            }

            _selectedTime = time;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, so the labels and picker lists are rebuilt each time the
            // page is shown.
            InitializeControls();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            this.FixTabBarPaddingsOnIOsForModal();
        }

        private async void OnSubmitButtonClick(object sender, EventArgs e)
        {
            // A temporary class already has its time, so only other bookings need a picked slot.
            if (!_tempClassId.HasValue && string.IsNullOrEmpty(_selectedTime))
            {
                await DisplayAlert("Warning", "You must select a time slot for the class", "OK");
                return;
            }
            
            _loadingPageService.ShowLoadingPage();

            bool booked;
            if (_tempClassId.HasValue)
            {
                // Only the id is sent; time, duration and notes are not part of this call.
                booked = await _viewModel.PostGroupSchedule(_tempClassId);
            }
            else
            {
                var notes = AdditionalNotesEntry.Text ?? "";

                //Takes class Date and splits it on the space which will give date then the time, selects the
                //first item from it and then parses it into date time.
                var date = DateTime.Parse(_classTime.Split(" ")[0]);
                
                //Takes the selected time slot and splits it on the dash, selects the start time
                //and then parses it into date time.
                date = date.Add(DateTime.Parse(_selectedTime.Split("-")[0]).TimeOfDay);
                //The date is converted from current time to UTC as this is required by the API
                date = date.ToUniversalTime();
                // Both parts are taken after the UTC shift, so the date itself can change; for
                // example, 00:30 local at UTC+02:00 becomes 22:30 on the previous day.
                var dateString = date.ToString("yyyy-MM-dd");
                var timeString = date.ToString("HH:mm:ss");
                
                var classTimeString = dateString + "T" + timeString;
                //Cast the class duration to an integer
                var durationInt = Convert.ToInt32(_duration);
                
                //Send API call
                booked = await _viewModel.PostSchedule(_category, classTimeString, _status, _assessmentType, notes, _subjectId, _tutorId, durationInt);
            }
            // A booking the server did not take keeps the page open, so the student can pick again.
            if (!booked)
            {
                // The overlay is removed before the alert so the student can see it and pick
                // again.
                _loadingPageService.HideLoadingPage();
                await DisplayAlert("Warning", "The class could not be booked", "OK");
                return;
            }
            // The loading page is hidden only after the page has closed.
            await Close();
            _loadingPageService.HideLoadingPage();
        }
    }
}
