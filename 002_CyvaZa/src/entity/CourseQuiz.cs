/*
 * Maps a quiz from JSON: its metadata and dates, plus a list of QuizDatum entries. Each entry
 * holds a question, its points and the answer fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class CourseQuiz
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("quiz_data")]
        public List<QuizDatum> QuizData { get; set; }

        [JsonProperty("question_count")]
        public long QuestionCount { get; set; }

        [JsonProperty("total_worth")]
        public long TotalWorth { get; set; }

        /// <summary>
        /// All four dates are non-nullable DateTime values, so a JSON null for any of them fails
        /// conversion.
        /// </summary>
        [JsonProperty("quiz_start_date")]
        public DateTime QuizStartDate { get; set; }

        [JsonProperty("quiz_end_date")]
        public DateTime QuizEndDate { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("course_session_id")]
        public long CourseSessionId { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }

    public class QuizDatum
    {
        /// <summary>
        /// This key is "Id" with a capital I, unlike the lowercase "id" on CourseQuiz. Newtonsoft
        /// still matches it case-insensitively when reading.
        /// </summary>
        [JsonProperty("Id")]
        public long Id { get; set; }

        [JsonProperty("aType")]
        public string AType { get; set; }

        [JsonProperty("qType")]
        public string QType { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore skips a JSON null when reading, leaving the property at its
        /// current value. When writing, it omits the property if it is null.
        /// </summary>
        [JsonProperty("answer", NullValueHandling = NullValueHandling.Ignore)]
        public string Answer { get; set; }

        [JsonProperty("points")]
        public long Points { get; set; }

        [JsonProperty("question")]
        public Question Question { get; set; }

        /// <summary>
        /// AnswerChoices and Answers are separate optional lists beside the single Answer string;
        /// any of them may be absent and stay null.
        /// </summary>
        [JsonProperty("answerChoices", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> AnswerChoices { get; set; }

        [JsonProperty("answers", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Answers { get; set; }
    }

    /// <summary>
    /// Each part is optional, so a question may carry text, a file link, a caption, or any mix of
    /// them.
    /// </summary>
    public class Question
    {
        [JsonProperty("text", NullValueHandling = NullValueHandling.Ignore)]
        public string Text { get; set; }

        [JsonProperty("file", NullValueHandling = NullValueHandling.Ignore)]
        public Uri File { get; set; }

        [JsonProperty("caption", NullValueHandling = NullValueHandling.Ignore)]
        public string Caption { get; set; }
    }
}
