/*
 * Maps a JSON object whose "courses" array holds courses with an id, a title, a description and a
 * non-nullable date.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class CoursesEntity
    {
        [JsonProperty("courses")]
        public List<Course> Courses { get; set; }
    }

    public class Course
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// A JSON null for date fails conversion, since DateTime cannot hold null.
        /// </summary>
        [JsonProperty("date")]
        public DateTime Date { get; set; }
    }
}
