/*
 * Shows one month as a Monday-first grid of day buttons and lets the user pick a date, raising
 * OnDateSelected so a subscriber can veto the choice. The constructor builds the 7x6 buttons once,
 * and Reset relabels them for CurrentMonth: GetDates pads the month to whole Monday-to-Sunday
 * weeks, GetDayNumberOfWeek and GetWeekNumberOfMonth turn each date into a column and row, and
 * ClearUnneededDays blanks the rows below the month's last week. _buttonsDates links each button
 * to the date it shows, which the click handler reads. The public property setters restyle or
 * resize the existing buttons rather than rebuilding them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CyvaZa.Services.Localization;


namespace CyvaZa.UserControls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Calendar : ContentView {
        
        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// Indexed [column, week]; column 0 is Monday and column 6 is Sunday, and week runs from 0
        /// to 5.
        /// </summary>
        private readonly Button[,] _dayButtons;

        /// <summary>
        /// Holds DateTime.MaxValue for every button until ResetDays first assigns it a date.
        /// </summary>
        private readonly Dictionary<Button, DateTime> _buttonsDates;

        private DateTime _currentMonth;

        private Color _selectedDayColor;

        /// <summary>
        /// Always SelectedDayColor with its alpha multiplied by 0.25; used when the selected date
        /// sits on a disabled padding button.
        /// </summary>
        private Color _selectedDayDisabledColor;

        private Color _selectedDayTextColor;

        /// <summary>
        /// Stays 0 until DayButtonSize is set, so the buttons built in the constructor start with
        /// zero size.
        /// </summary>
        private int _dayButtonSize;

        private DateTime _selectedDate;

        private Button _selectedButton;

        public event EventHandler<DateSelectedEventArgs> OnDateSelected;

        public DateTime CurrentMonth {
            get {
                return _currentMonth;
            }
            set {
                _currentMonth = value;
                Reset();
            }
        }

        public Color SelectedDayColor {
            get {
                return _selectedDayColor;
            }
            set {
                _selectedDayColor = value;
                _selectedDayDisabledColor = _selectedDayColor.MultiplyAlpha(0.25);
                // Restyles the button remembered as selected so the new colour shows at once.
                ApplySelectedStyleForButton(_selectedButton);
            }
        }

        public Color SelectedDayTextColor {
            get {
                return _selectedDayTextColor;
            }
            set {
                _selectedDayTextColor = value;
                ApplySelectedStyleForButton(_selectedButton);
            }
        }

        public float CornerRadius {
            get {
                return Frame.CornerRadius;
            }
            set {
                Frame.CornerRadius = value;
            }
        }

        public int DayButtonSize {
            get {
                return _dayButtonSize;
            }
            set {
                _dayButtonSize = value;
                ResizeCalendar();
            }
        }

        public new Color BackgroundColor {
            get {
                return Frame.BackgroundColor;
            }
            set {
                Frame.BackgroundColor = value;
            }
        }

        public new Thickness Padding {
            get {
                return Frame.Padding;
            }
            set {
                Frame.Padding = value;
            }
        }

        /// <summary>
        /// InitializeComponent must run first because InitButtons adds to DaysGrid, and Reset needs
        /// both the localization service and the month set by InitData.
        /// </summary>
        public Calendar() {
            _localizationService = DependencyService.Get<ILocalizationService>();
            InitializeComponent();
            _buttonsDates = new Dictionary<Button, DateTime>();
            _dayButtons = new Button[7, 6];
            InitButtons();
            InitData();
            Reset();
        }

        private void InitData() {
            _selectedDayTextColor = Color.White;
            _selectedDayColor = Color.DodgerBlue;
            _selectedDayDisabledColor = _selectedDayColor.MultiplyAlpha(0.25);
            _selectedDate = DateTime.Now.Date;
            _currentMonth = DateTime.Now.Date;
        }

        private void InitButtons() {
            for (int column = 0; column < 7; column++) {
                for (int week = 0; week < 6; week++) {
                    Button button = new Button {
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        BackgroundColor = Color.Transparent,
                        WidthRequest = _dayButtonSize,
                        HeightRequest = _dayButtonSize,
                        CornerRadius = _dayButtonSize / 2,
                        Margin = new Thickness(0),
                        Padding = new Thickness(0)
                    };
                    // MaxValue marks a button that no date has been assigned to yet.
                    _buttonsDates.Add(button, DateTime.MaxValue);
                    button.Clicked += OnDateClicked;
                    // The offset of one leaves the first row and first column of DaysGrid free for
                    // other content.
                    Grid.SetColumn(button, column + 1);
                    Grid.SetRow(button, week + 1);
                    DaysGrid.Children.Add(button);
                    _dayButtons[column, week] = button;
                }
            }
        }

        private void OnDateClicked(object sender, EventArgs e) {
            Button button = (Button)sender;
            // Clicking the date that is already selected does nothing and raises no event.
            if (_buttonsDates[button] == _selectedDate) {
                return;
            }
            DateSelectedEventArgs args = new DateSelectedEventArgs(_buttonsDates[button], false);
            OnDateSelected?.Invoke(this, args);
            // A subscriber can set ShouldCancel to keep the current selection; the styles and
            // _selectedDate are changed only after the event returns.
            if (args.ShouldCancel) {
                return;
            }
            if (_selectedButton != null) {
                ApplyDefaultStyleForButton(_selectedButton);
            }
            ApplySelectedStyleForButton(button);
            _selectedButton = button;
            _selectedDate = _buttonsDates[button];
        }

        private void OnPreviousMonthClicked(object sender, EventArgs e) {
            // Steps from the first of the month so the result is always the first day of the
            // neighbouring month.
            DateTime firstOfMonth = new DateTime(CurrentMonth.Year, CurrentMonth.Month, 1);
            CurrentMonth = firstOfMonth.AddMonths(-1);
            Reset();
        }

        private void OnNextMonthClicked(object sender, EventArgs e) {
            DateTime firstOfMonth = new DateTime(CurrentMonth.Year, CurrentMonth.Month, 1);
            CurrentMonth = firstOfMonth.AddMonths(1);
            Reset();
        }

        private void ApplySelectedStyleForButton(Button button) {
            // Padding days from other months are disabled, so a selected date among them gets the
            // faded colour.
            button.BackgroundColor = button.IsEnabled ? SelectedDayColor : _selectedDayDisabledColor;
            button.TextColor = SelectedDayTextColor;
        }

        private void ApplyDefaultStyleForButton(Button button) {
            button.BackgroundColor = Color.Transparent;
            button.TextColor = Color.Black;
        }

        /// <summary>
        /// Pads the month's dates back to the preceding Monday and forward to the next Sunday.
        /// Example: a 30-day month starting on a Wednesday gets Monday and Tuesday prepended and
        /// Friday to Sunday appended, 35 dates in five rows.
        /// </summary>
        private IEnumerable<DateTime> GetDates() {
            int year = CurrentMonth.Year;
            int month = CurrentMonth.Month;
            List<DateTime> dates = Enumerable.Range(1, DateTime.DaysInMonth(year, month))
                .Select(item => new DateTime(year, month, item))
                .ToList();
            DateTime firstDay = dates.FirstOrDefault();
            DateTime current;
            if (firstDay.DayOfWeek != DayOfWeek.Monday) {
                // The loop stops on Sunday without inserting it, so the first inserted-last date
                // is a Monday.
                for (current = firstDay.AddDays(-1); current.DayOfWeek != DayOfWeek.Sunday; current = current.AddDays(-1)) {
                    dates.Insert(0, current);
                }
            }
            DateTime lastDay = dates.LastOrDefault();
            if (lastDay.DayOfWeek == DayOfWeek.Sunday) {
                return dates;
            }
            for (current = lastDay.AddDays(1); current.DayOfWeek != DayOfWeek.Monday; current = current.AddDays(1)) {
                dates.Add(current);
            }
            return dates;
        }

        /// <summary>
        /// Maps DayOfWeek (Sunday = 0) to a Monday-first column: Monday gives 0, Saturday 5, Sunday
        /// 6.
        /// </summary>
        private static int GetDayNumberOfWeek(DateTime item) {
            if (item.DayOfWeek == DayOfWeek.Sunday) {
                return 6;
            }
            return (int)item.DayOfWeek - 1;
        }

        /// <summary>
        /// Finds the first Monday on or after the 1st; every date before it is row 0, and each
        /// later block of seven days adds a row. Example: a month starting on a Wednesday has (8 -
        /// 3) % 7 = 5, so its first Monday is the 6th; the 3rd is row 0 and the 20th gives 14 / 7 +
        /// 1 = row 3.
        /// </summary>
        private int GetWeekNumberOfMonth(DateTime date) {
            date = date.Date;
            DateTime firstOfMonth = new DateTime(CurrentMonth.Year, CurrentMonth.Month, 1);
            DateTime firstMonday = firstOfMonth.AddDays((8 - (int)firstOfMonth.DayOfWeek) % 7);
            if (date < firstMonday) {
                return 0;
            }
            TimeSpan span = date - firstMonday;
            int week = span.Days / 7 + 1;
            // When the 1st is a Monday there is no partial first week, so the row count starts at
            // 0 instead of 1.
            if (firstOfMonth.DayOfWeek == DayOfWeek.Monday) {
                week--;
            }
            return week;
        }

        private void Reset() {
            LanguageObject language = _localizationService.GetCurrentLanguage();
            // Formats the full month name and four-digit year using the current language's
            // culture.
            CurrentMonthLabel.Text = CurrentMonth.ToString("MMMM yyyy", language.CultureInfo);
            ResetDays();
            // Must run after ResetDays, since it overwrites the rows ResetDays left holding an
            // earlier month's dates.
            ClearUnneededDays();
        }

        private void ResizeCalendar() {
            foreach (KeyValuePair<Button, DateTime> pair in _buttonsDates) {
                Button button = pair.Key;
                button.HeightRequest = _dayButtonSize;
                button.WidthRequest = _dayButtonSize;
                // Half the size makes each button round.
                button.CornerRadius = _dayButtonSize / 2;
            }
            // Six rows of buttons, one size each.
            DaysGrid.HeightRequest = _dayButtonSize * 6;
        }

        private void ClearUnneededDays() {
            int daysInMonth = DateTime.DaysInMonth(CurrentMonth.Year, CurrentMonth.Month);
            DateTime lastDay = new DateTime(CurrentMonth.Year, CurrentMonth.Month, daysInMonth);
            // Rows after the row holding the last day are emptied and disabled so no earlier
            // month's numbers remain visible.
            int lastWeek = GetWeekNumberOfMonth(lastDay);
            if (lastWeek == 6) {
                return;
            }
            for (int column = 0; column < 7; column++) {
                for (int week = lastWeek + 1; week < 6; week++) {
                    Button button = _dayButtons[column, week];
                    button.Text = string.Empty;
                    button.IsEnabled = false;
                    ApplyDefaultStyleForButton(button);
                }
            }
        }

        private void ResetDays() {
            foreach (DateTime date in GetDates()) {
                int column = GetDayNumberOfWeek(date);
                int week = GetWeekNumberOfMonth(date);
                Button button = _dayButtons[column, week];
                button.Text = "";
                button.Text = date.Day.ToString();
                // Enabled state is set before styling so ApplySelectedStyleForButton can choose
                // the faded colour for padding days.
                button.IsEnabled = date.Month == CurrentMonth.Month;
                // Padding days from neighbouring months can match _selectedDate too, in which case
                // they become the selected button.
                if (date == _selectedDate) {
                    ApplySelectedStyleForButton(button);
                    _selectedButton = button;
                } else {
                    ApplyDefaultStyleForButton(button);
                }
                _buttonsDates[button] = date;
            }
        }

        protected override void OnParentSet() {
            base.OnParentSet();
            // Redraws whenever the view gets a parent, so the month label follows the language
            // current at that moment.
            Reset();
        }
    }
}
