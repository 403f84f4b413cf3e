/*
 * Drives a class-scheduling screen. When a TabbedPage sends the "LoadSchedule" message, the page
 * clears its filters and has the view model fetch subjects and assessments. It then attaches the
 * view model's class list, runs the timed download, fills the pickers and shows the results. The
 * user picks an assessment, which loads that assessment's subjects, and then a subject, which
 * stores its id. Choosing a date then asks the view model for that month's schedule, using the
 * stored ids and the individual or group choice. The _isLoading flag is shared by the two
 * loading-state methods and OnDateSelected, and it blocks new date picks while a request is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using static CyvaZa.entity.AssessmentEntity;
using CyvaZa.UserControls;
using CyvaZa.ViewModels;
using Xamarin.Essentials;

using Xamarin.Forms.Xaml;
using DewCore.Xamarin.Localization;

namespace CyvaZa.Views
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SchedulingPage 
    {
        /// <summary>
        /// Set only by SetLoadingState and SetNotLoadingState, and read by OnDateSelected.
        /// </summary>
        bool _isLoading;

        private readonly SchedulingVM VM = new SchedulingVM();

        /// <summary>
        /// These ids are filled in by the picker handlers and passed to RequestSchedule. They stay
        /// 0 until a pick is made.
        /// </summary>
        private int _assessmentTypeId;
        private int _subjectId;
        private DateTime _selectedDate;
        /// <summary>
        /// Order matters here: index 0 is individual and index 1 is group. UpdateSchedule and the
        /// group picker handler both depend on these positions.
        /// </summary>
        private readonly List<string> _groupClassChoice;

        public SchedulingPage()
        {
            InitializeComponent();
            HideToolbar();

            BindingContext = VM;

            

            _groupClassChoice = new List<string>
            {
                DewCore.Xamarin.Localization._.GetString("Individual"),
                DewCore.Xamarin.Localization._.GetString("Group")
            };

            // The subscription is made once per page instance and runs each time the message
            // arrives. PopulatePickers runs only after both awaits, so the view model's lists are
            // already filled.
            MessagingCenter.Subscribe<TabbedPage>(this, "LoadSchedule", async (sender) =>
            {
                ResetFilters();

                await VM.GetSubjectsAndAssessments();

                classesStack.Children.Add(VM.ClassesStack);
                await VM.TimedDownload();

                PopulatePickers();
                SetNotLoadingState();
            });
        }

        private void SetLoadingState()
        {
            _isLoading = true;
            IsLoadingIndicator.IsRunning = true;
            IsLoadingIndicator.IsVisible = true;
            ClassesScroll.IsVisible = false;
        }

        private void SetNotLoadingState()
        {
            _isLoading = false;
            IsLoadingIndicator.IsRunning = false;
            IsLoadingIndicator.IsVisible = false;
            ClassesScroll.IsVisible = true;
        }

        private async void OnDateSelected(object __, DateSelectedEventArgs args)
        {
            if (_isLoading)
            {
                // Flags the new date as cancelled so the request that is still running is not
                // replaced.
                args.ShouldCancel = true;

                await DisplayAlert(DewCore.Xamarin.Localization._.GetString("AlreadyLoading"), DewCore.Xamarin.Localization._.GetString("WaitUntilLoaded"), "OK");
                return;
            }

            // A schedule request needs both an assessment and a subject. If either is missing, the
            // user is warned and the filters are cleared.
            if (AssessmentDropdown.SelectedItem != null && SubjectDropdown.SelectedItem != null)
            {

                await UpdateSchedule(args.Date);
            }
            else
            {
                args.ShouldCancel = true;

                await DisplayAlert("Warning", "Please choose an course and subject first","OK");
                ResetFilters();
            }
        }
        public void PopulatePickers()
        {
            try
            {
                AssessmentDropdown.SetBinding(ExpanderDropDown.ItemsSourceProperty, "Assessment");
                AssessmentDropdown.ItemsSource = VM.AssessmentList;
                AssessmentDropdown.OnItemPicked += (sender, item) =>
                {

                    // Ignores picks that are not an Assessment or are not in the view model's
                    // list.
                    if (!(item is Assessment assessmentItem)) return;
                    if (!VM.AssessmentList.Contains(assessmentItem)) return;

                    int index = VM.AssessmentList.IndexOf(assessmentItem);
                    AssessmentSelected(index);

                    // Id is a string, and int.Parse throws if it is not a whole number. The
                    // handler runs after PopulatePickers has returned, so its try block does not
                    // cover this.
                    _assessmentTypeId = int.Parse(VM.AssessmentList[index].Id);
                    VM.assessmentID = _assessmentTypeId;

                    VM.assessmentName = VM.AssessmentList[index].Name;
                };

                GroupDropdown.ItemsSource = _groupClassChoice;
                GroupDropdown.OnItemPicked += (sender, item) =>
                {
                    // The first choice (Individual) makes the view model re-parse its scheduling
                    // data, and any other choice loads group classes.
                    if (item == _groupClassChoice.FirstOrDefault())
                    {
                        VM.ParseSchedulingData();
                    }
                    else
                    {
                        VM.GetGroupClass();
                    }
                };
                // Preselects Individual, so group classes are off until the user changes the
                // choice.
                GroupDropdown.SelectedItem = _groupClassChoice.FirstOrDefault();

            }
            catch (Exception ex)
            {
                // Reports the error to App Center and leaves the pickers configured only as far as
                // they got.
                Crashes.TrackError(ex);
                return;
            }
        }
        private async Task UpdateSchedule(DateTime selectedDate)
        {
            SetLoadingState();

            // Selected month in DateTime
            int selectedMonth = Convert.ToInt32(selectedDate.ToString("MM"));

            // The default DateTime for dates
            _selectedDate = selectedDate;

            // The information label is removed once a schedule is requested, so results take its
            // place in the grid.
            if (ClassesGrid.Children.Contains(InformationLabel))
            {
                ClassesGrid.Children.Remove(InformationLabel);
            }

            var groupClassIndex = _groupClassChoice.IndexOf(GroupDropdown.SelectedItem as string);
            // Index 1 means group classes. A missing or unmatched selection gives -1, which counts
            // as individual.
            VM.GroupSelected = groupClassIndex == 1;
            try
            {
                await VM.RequestSchedule(_assessmentTypeId, _subjectId, selectedMonth, _selectedDate);

                // Scrolls to the results after a quarter second. Returning false makes the timer
                // fire only once.
                Device.StartTimer(TimeSpan.FromSeconds(0.25), () =>
                {
                    RootScroll.ScrollToAsync(ClassesGrid, ScrollToPosition.Start, true);
                    return false;
                });
                SetNotLoadingState();
            }
            catch (Exception)
            {
                // Clears the spinner before the alert so the page does not stay in its loading
                // state.
                SetNotLoadingState();
                await DisplayAlert(DewCore.Xamarin.Localization._.GetString("Error"), "Failed to request schedule", DewCore.Xamarin.Localization._.GetString("ok"));
                return;
            }

        }

        public void AssessmentSelected(int assessmentIndex)
        {
            try
            {
                // Fills SubjectList for the chosen assessment index and clears any earlier subject
                // selection in the picker.
                VM.ParseSubjects(assessmentIndex);
                SubjectDropdown.SelectedItem = null;
                SubjectDropdown.SetBinding(Picker.ItemsSourceProperty, "Subjects");
                SubjectDropdown.OnItemPicked += (sender, item) =>
                {
                    if (!(item is Subjects subjectItem)) return;
                    if (!VM.SubjectList.Contains(subjectItem)) return;

                    int index = VM.SubjectList.IndexOf(subjectItem);

                    _subjectId = int.Parse(VM.SubjectList[index].Id);
                    VM.subjectID = _subjectId;

                    VM.subjectName = VM.SubjectList[index].Name;

                };
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            // Runs even if the block above failed, giving the picker a list copy and showing both
            // the subject and group pickers.
            SubjectDropdown.ItemsSource = VM.SubjectList.ToList();
            SubjectDropdown.IsVisible = GroupDropdown.IsVisible = true;
        }

        void ResetFilters_Clicked(object sender, System.EventArgs e)
        {
            ResetFilters();
        }

        /// <summary>
        /// Clears the picker selections and the shown classes. The stored ids are kept, but
        /// OnDateSelected checks the pickers, so no date can be used until both choices are made
        /// again.
        /// </summary>
        void ResetFilters()
        {
            AssessmentDropdown.SelectedItem = null;
            SubjectDropdown.SelectedItem = null;
            SubjectDropdown.SelectedItem = null;
            VM.ClassesStack.Children.Clear();
        }
    }
}
