/*
 * Loads a user's graded question history for one subject and type and exposes it as GradeCell rows
 * for a list view. LoadDataArchive clears Grades, builds the study-history URL from the type, the
 * current user's id and the subject, downloads the result into data, and calls ParseArchiveData
 * when grades came back. ParseArchiveData turns each scored entry into a GradeCell with a
 * formatted date, a normalized status and defaults for missing fields. Errors in loading or
 * parsing are caught in LoadDataArchive and reported through Crashes.TrackError.
 */
using DewCore.Xamarin.Localization;
using Microsoft.AppCenter.Crashes;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CyvaZa.entity;
using CyvaZa.net;
using CyvaZa.util;
using CyvaZa.ViewModels;
using CyvaZa.Services;
using Xamarin.Forms;

namespace CyvaZa.ViewModels
{
    public class QuestionArchiveVM
    {
        /// <summary>
        /// Each download replaces this object, and ParseArchiveData reads its grade list.
        /// </summary>
        public QuestionArchiveEntity data = new QuestionArchiveEntity();
        /// <summary>
        /// Row model for one grade. The constructor stacks three labels bound to Score, Status and
        /// CreatedAt and sets that stack as the cell's View.
        /// </summary>
        public class GradeCell : ViewCell, INotifyPropertyChanged 
        {
            public GradeCell()
            {
                var ScoreLabel = new Label();
                var StatusLabel = new Label();
                var CreatedAtLabel = new Label();
                var layout = new StackLayout();

                ScoreLabel.SetBinding(Label.TextProperty, new Binding("Score"));
                StatusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
                CreatedAtLabel.SetBinding(Label.TextProperty, new Binding("CreatedAt"));

                layout.Children.Add(ScoreLabel);
                layout.Children.Add(StatusLabel);
                layout.Children.Add(CreatedAtLabel);
                View = layout;
            }
            /// <summary>
            /// Like MessageThreadCell, this hides ViewCell's PropertyChanged.
            /// </summary>
            public new event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Public backing fields; writing them directly raises no notification. Several start
            /// as a single space rather than null.
            /// </summary>
            public string score = " ";            
            public string status = " ";
            public string createdat = " ";
            public string updatedat = " ";
            public string qgradeId;
            public string questionsetid;
            public string category;
            public string scoreId;

            public string Score
            {
                get => score;
                set
                {
                    // Like every string setter here, a null value keeps the stored text but still
                    // notifies unless the field is already null.
                    if (score == value)
                        return;
                    if (value != null)
                        score = value;
                    NotifyPropertyChanged(propertyName: "Score");
                }
            }

            public string Status
            {
                get
                {
                    // Null or empty status is returned as stored; any other value goes through
                    // _.GetString, so the getter can return different text from what the setter
                    // received.
                    if (string.IsNullOrEmpty(status))
                    {
                        return status;
                    };

                    return _.GetString(status);

                }
                set
                {
                    if (status == value)
                        return;
                    if (value != null)
                        status = value;
                    NotifyPropertyChanged(propertyName: "Status");
                }
            }

            public string CreatedAt
            {
                get => createdat;
                set
                {
                    if (createdat == value)
                        return;
                    if (value != null)
                        createdat = value;
                    NotifyPropertyChanged(propertyName: "CreatedAt");
                }
            }

            public string UpdatedAt
            {
                get => updatedat;
                set
                {
                    if (updatedat == value)
                        return;
                    if (value != null)
                        updatedat = value;
                    NotifyPropertyChanged(propertyName: "UpdatedAt");
                }
            }

            /// <summary>
            /// Backed by qgradeId, which ParseArchiveData fills with the first question grade id,
            /// or "0" when there is none.
            /// </summary>
            public string GradeID
            {
                get => qgradeId;
                set
                {
                    if (qgradeId == value)
                        return;
                    if (value != null)
                        qgradeId = value;
                    NotifyPropertyChanged(propertyName: "GradeID");
                }
            }

            public string QuestionSetId
            {
                get => questionsetid;
                set
                {
                    if (questionsetid == value)
                        return;
                    if (value != null)
                        questionsetid = value;
                    NotifyPropertyChanged(propertyName: "QuestionSetId");
                }
            }

            public string Category
            {
                get => category;
                set
                {
                    if (category == value)
                        return;
                    if (value != null)
                        category = value;
                    NotifyPropertyChanged(propertyName: "Category");
                }
            }
            public string ScoreID
            {
                get => scoreId;
                set
                {
                    if (scoreId == value)
                        return;
                    if (value != null)
                        scoreId = value;
                    NotifyPropertyChanged(propertyName: "ScoreID");
                }
            }
            public void NotifyPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Bound list of grade rows; only LoadDataArchive clears it, and ParseArchiveData only
        /// appends.
        /// </summary>
        public ObservableCollection<GradeCell> Grades = new ObservableCollection<GradeCell>();

        public HttpClientManager httpClientManager = new HttpClientManager();

        public XmlTextBuilder TextBuilder = new XmlTextBuilder();
        private UserInfo user;

        public string tempImageUrl;


        public async Task LoadDataArchive(string subject, string type)
        {
            try
            {
                // Cleared before the download, so a failed load leaves the list empty rather than
                // showing the previous subject.
                Grades.Clear();

                this.user = ((App)App.Current).GetUser().Result;

                // The type is lower-cased before formatting, so "Writing" and "writing" build the
                // same URL.
                var url = string.Format(UrlConstant.STUDY_HISTORY_URL, type.ToLower(), user.Id, subject);

                await Task.Run(async () =>
                {
                    data = await httpClientManager.DownloadGrades(url);
                });

                // A result without a grade list adds no rows, which leaves Grades empty.
                if (data.grade != null)
                    ParseArchiveData();
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                Crashes.TrackError(e, new Dictionary<String, String> { { "File: QuestionArchiveVM", "Method: LoadDataArchive" } });
            }
        }

        /// <summary>
        /// Appends one GradeCell per graded entry without clearing Grades first, so it relies on
        /// LoadDataArchive having cleared the list.
        /// </summary>
        public void ParseArchiveData()
        {
            int count = this.data.grade.Count;

            for (int ctr = 0; ctr < count; ctr++)
            {
                // Entries without a score are skipped entirely.
                if (data.grade[ctr].score != null)
                {
                    string dateString;
                    string score;
                    string status;
                    string question_category = "";
                    // Only the first grade id is kept, and "0" stands in when there is none or the
                    // array is null.
                    string qgrade = (data.grade[ctr].question_grade_id?.Length > 0) ? data.grade[ctr].question_grade_id?.First() : "0";
                    string questionSetId = " ";
                    string scoreid = "";

                    // The date is shown as month/day/year: a created_at of March 5 2024 becomes
                    // "03/05/2024".
                    dateString = DateTime.Parse(data.grade[ctr].created_at).ToString("MM/dd/yyyy");
                    score = data.grade[ctr].score;

                    // A present status is upper-cased and trimmed, so " passed " becomes "PASSED";
                    // a missing one becomes "Processing", which keeps its mixed case.
                    status = data.grade[ctr].status?.ToUpper().Trim();
                    if (data.grade[ctr].status == null)
                        status = "Processing";

                    scoreid = data.grade[ctr].id;

                    // Missing set ids fall back to a single space and missing categories to an
                    // empty string.
                    if (data.grade[ctr].question_set_id != null)
                        questionSetId = data.grade[ctr].question_set_id;

                    if (data.grade[ctr].category_name != null)
                        question_category = data.grade[ctr].category_name;

                    // Add to grades cell
                    Grades.Add(new GradeCell { Score = score, CreatedAt = dateString, Status = status, GradeID = qgrade, QuestionSetId = questionSetId, Category = question_category, ScoreID = scoreid });
                }
            }
        }
    }
}
