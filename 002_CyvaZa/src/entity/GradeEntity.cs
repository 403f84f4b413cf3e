/*
 * Maps a grades JSON object with per-lesson and per-quiz homework scores and an overall grade. The
 * quiz key is spelled "quizes".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class GradeEntity
    {
        [JsonProperty("lessons")]
        public List<LessonGrade> LessonGrades { get; set; }

        [JsonProperty("quizes")]
        public List<QuizGrade> QuizGrades { get; set; }

        [JsonProperty("overall")]
        public OverallGrade OverallGrade { get; set; }
    }

    public class QuizGrade
    {
        /// <summary>
        /// A quiz grade holds one HomeworkData, whereas a LessonGrade holds a list of them.
        /// </summary>
        [JsonProperty("homework_data")]
        public HomeworkData HomeworkData { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }

    public class LessonGrade
    {
        [JsonProperty("homework_data")]
        public List<HomeworkData> HomeworkData { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }

    public class OverallGrade
    {
        /// <summary>
        /// OutOf and Points are nullable, so a missing or null score stays null rather than 0;
        /// Total arrives as a string.
        /// </summary>
        [JsonProperty("out_of")]
        public long? OutOf { get; set; }

        [JsonProperty("points")]
        public long? Points { get; set; }

        [JsonProperty("total")]
        public string Total { get; set; }
    }
}
