/*
 * Groups the nested types used to read question grading results. These cover an archive of grades
 * with their resources, question sets with their questions, per-answer grade info with its
 * evaluator, reading and listening answers, and score summaries. Every type is a property bag with
 * lower-case names that a JSON serializer can match by name, and no member runs logic. Most
 * numbers, such as score, overall and possible, arrive as strings and must be parsed before any
 * arithmetic, while a few ids are int. The resources type is shared by the archive, by question
 * sets and by single questions.
 */
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class QuestionArchiveEntity
    {
        public IList<grades> grade { get; set; }
        public List<resources> Resources { get; set; }
        
        public class grades
        {
            public string id { get; set; }
            public string status { get; set; }
            public string score { get; set; }
            /// <summary>
            /// question_grade_id is an array, so one grade entry can point to several question
            /// grades.
            /// </summary>
            public string[] question_grade_id { get; set; }
            public string question_set_id { get; set; }
            public string created_at { get; set; }
            public string completed_at { get; set; }
            public string category_name { get; set; }
        }
        public class GradeDetail
        {
            public string id { get; set; }
            public string category { get; set; }
            public string filepath { get; set; }
            public string version { get; set; }
            public string number_of_questions { get; set; }
            public string uuid { get; set; }
            public List<resources> Resources { get; set; }
        }
        public class questions
        {
            public string id { get; set; }
            public string uuid { get; set; }
            public string difficulty { get; set; }
            public string question_stem { get; set; }
            public List<resources> Resources { get; set; }
        }
        public class resources
        {
            public string url { get; set; }
            public string identifier { get; set; }
            public string content_type { get; set; }
        }
        public class gradeinfo
        {
            public string question_set_id { get; set; }
            public string question_grade_id { get; set; }
            public string uuid { get; set; }
            public string scores { get; set; }
            public string grade { get; set; }
            public string content_type { get; set; }
            public string url { get; set; }
            public string category { get; set; }
            public string created_at { get; set; }
            public string seen_at { get; set; }
            public string notes { get; set; }
            public string prompt { get; set; }
            public string annotation { get; set; }
            public string original_url { get; set; }
            public string eva_audio { get; set; }
            public evaluator evaluator { get; set; }
            /// <summary>
            /// paid is the only Boolean here; all other fields are text or nested objects.
            /// </summary>
            public Boolean paid { get; set; }
        }
        public class ReadingListeningGrades
        {
            public List<ReadingListeningGradeInfo> answers { get; set; }
            /// <summary>
            /// Pairs the submitted answers with the question set they belong to, using the same
            /// GradeDetail shape found elsewhere in this class.
            /// </summary>
            public GradeDetail question_set { get; set; }
        }
        public class ReadingListeningGradeInfo
        {
            public int id { get; set; }
            public string uuid { get; set; }
            /// <summary>
            /// question_score_id is an int here, while the score records below use string ids, so
            /// matching the two needs a conversion.
            /// </summary>
            public int question_score_id { get; set; }
            /// <summary>
            /// This is a list, so one answer record can hold more than one answer string.
            /// </summary>
            public List<String> answers { get; set; }
        }
        public class Answer
        {
            public String _answer { get; set; }
        }
        public class Question_Set_Scores
        {
            public List<Question_Set_Score> question_set_scores { get; set; }
        }
        public class Question_Set_Score
        {
            public string id { get; set; }
            public string question_set_id { get; set; }
            public string user_id { get; set; }
            public string overall { get; set; }
            /// <summary>
            /// overall and possible stay strings, so a ratio needs both parsed first: overall "18"
            /// of possible "30" gives 0.6.
            /// </summary>
            public string possible { get; set; }
            public string completed_at { get; set; }
            public List<Scores> scores { get; set; }

        }
        public class Scores
        {
            public string uuid { get; set; }
            public string score { get; set; }
            public string possible { get; set; }
        }
        public class evaluator
        {
            public string nickname { get; set; }
            public string head_img_url { get; set; }
            public string description { get; set; }
            public string experience { get; set; }
            public string degree { get; set; }
            public string university { get; set; }
            public string work_year { get; set; }
        }
    }
}
