/*
 * Maps a single lesson from JSON. LessonEntity wraps the "lesson" object, whose LessonDetail lists
 * attached files and homework, and each homework item can carry its own files. GradeEntity also
 * uses HomeworkData for lesson and quiz scores.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class LessonEntity
    {
        /// <summary>
        /// Typed as LessonDetail, not the Lesson class used in lesson lists.
        /// </summary>
        [JsonProperty("lesson")]
        public LessonDetail Lesson { get; set; }
    }

    public class LessonDetail
    {
        [JsonProperty("files")]
        public List<FileEntity> Files { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("course_session_id")]
        public long CourseSessionId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("has_homework")]
        public bool HasHomework { get; set; }

        [JsonProperty("homework_data")]
        public List<HomeworkData> HomeworkData { get; set; }
    }

    public class FileEntity
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("filename")]
        public string Filename { get; set; }

        [JsonProperty("icon")]
        public Icon Icon { get; set; }

        /// <summary>
        /// Date is a non-nullable DateTimeOffset, so a JSON null for date fails conversion. A null
        /// or missing due_date leaves DueDate null.
        /// </summary>
        [JsonProperty("date")]
        public DateTimeOffset Date { get; set; }

        [JsonProperty("due_date")]
        public DateTimeOffset? DueDate { get; set; }
    }

    public class Icon
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; }
    }

    public class HomeworkData
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// OutOf and Points are nullable, so a missing or null score stays null instead of 0.
        /// </summary>
        [JsonProperty("out_of")]
        public long? OutOf { get; set; }

        [JsonProperty("due_date")]
        public DateTimeOffset? DueDate { get; set; }

        [JsonProperty("points")]
        public long? Points { get; set; }

        [JsonProperty("total")]
        public string Total { get; set; }

        /// <summary>
        /// A null turn_in_date leaves TurnInDate null, while Time must hold a value.
        /// </summary>
        [JsonProperty("turn_in_date")]
        public DateTimeOffset? TurnInDate { get; set; }

        [JsonProperty("feedback")]
        public string Feedback { get; set; }

        [JsonProperty("time")]
        public DateTimeOffset Time { get; set; }

        [JsonProperty("files")]
        public List<FileEntity> Files { get; set; }
    }
}
