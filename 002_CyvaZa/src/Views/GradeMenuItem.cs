/*
 * A grade menu entry whose natural ordering compares only Time, so sorting puts the earliest
 * entries first.
 */
using System;

namespace CyvaZa.Views
{
    class GradeMenuItem : IComparable<GradeMenuItem>
    {
        public string Icon { get; set; }
        public int Id { get; set; }
        public string Title { get; set; }
        public string Score { get; set; }
        public DateTimeOffset Time { get; set; }

        /// <summary>
        /// Throws when other is null, because other.Time is read directly.
        /// </summary>
        public int CompareTo(GradeMenuItem other)
        {
            return Time.CompareTo(other.Time);
        }
    }
}
