/*
 * Maps a list response with "lessons" and "quizes" arrays, both read as Lesson items with an id, a
 * title, a start date and an optional end date.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyvaZa.entity
{
    public class LessonsEntity
    {
        [JsonProperty("lessons")]
        public List<Lesson> Lessons { get; set; }

        [JsonProperty("quizes")]
        public List<Lesson> Quizes { get; set; }
    }

    public class Lesson : IComparable<Lesson>
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        [JsonProperty("end_date")]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Orders by Date ascending, so sorting puts the earliest first. EndDate plays no part.
        /// List.Sort is unstable, so items with equal dates may come out in any order.
        /// </summary>
        public int CompareTo(Lesson other)
        {
            return Date.CompareTo(other.Date);
        }
    }
}
