/*
 * Carries a selected date, fixed at construction, and a ShouldCancel flag that handlers may
 * change.
 */
using System;

namespace CyvaZa.UserControls {
    public class DateSelectedEventArgs : EventArgs {

        public DateTime Date { get; }

        public bool ShouldCancel { get; set; }

        public DateSelectedEventArgs(DateTime date, bool shouldCancel) {
            Date = date;
            ShouldCancel = shouldCancel;
        }
    }
}
