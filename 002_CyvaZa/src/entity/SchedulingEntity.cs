/*
 * Shapes scheduling data for tutoring classes as read from JSON. It covers tutors with their time
 * windows and excluded windows, open group classes, booked class records and class details.
 * SchedulingEntity itself holds a tutor list and a class list, and AllScheduleEntity wraps the
 * booked records. Each booked record ties a student, a tutor, a subject and an assessment type to
 * a class time and a token. Names are lower-case snake_case to match JSON keys by name, no member
 * runs logic, and times stay strings that must be parsed before they can be compared or sorted.
 */
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class SchedulingEntity
    {
        /// <summary>
        /// ScheduleData repeats the Tutor profile fields and adds the two time-window lists.
        /// </summary>
        public List<ScheduleData> data { get; set; }

        public List<GroupClass> available_class { get; set; }

        public class ScheduleData
        {
            public int id { get; set; }
            public string nickname { get; set; }
            public string sex { get; set; }
            public string first_name { get; set; }
            public string degree { get; set; }
            public string last_name { get; set; }
            public string head_img_url { get; set; }
            public string work_year { get; set; }
            public string email { get; set; }
            public string university { get; set; }
            public string description { get; set; }
            public string experience { get; set; }
            /// <summary>
            /// times and excluded_times use two separate classes with the same start_time and
            /// end_time strings, so the type system keeps the two lists apart.
            /// </summary>
            public List<Times> times { get; set; }
            public List<ExcludedTimes> excluded_times { get; set; }
        }

        public class GroupClass
        {
            public int id { get; set; }
            public string image { get; set; }
            public string title { get; set; }
            public string category { get; set; }
            /// <summary>
            /// duration is an int here but a string in ClassDetailData, so code that copies a value
            /// between the two must convert it.
            /// </summary>
            public int duration { get; set; }
            public string status { get; set; }
            public string reserved_number { get; set; }
            public string description { get; set; }
            public string start_at { get; set; }
            public string token { get; set; }
            /// <summary>
            /// order_status is likewise an int here but a string in ClassDetailData.
            /// </summary>
            public int order_status { get; set; }
            /// <summary>
            /// Tutor and Student here resolve to the types nested in SchedulingEntity, which differ
            /// from the same-named types in MessageingEntity.
            /// </summary>
            public Tutor tutor { get; set; }
        }

        public class Times
        {
            public string end_time { get; set; }
            public string start_time { get; set; }
        }
        public class ExcludedTimes
        {
            public string end_time { get; set; }
            public string start_time { get; set; }
        }
        public class AllScheduleData
        {
            public int id { get; set; }
            /// <summary>
            /// The two participants have different id types: Student.id is a string, while Tutor.id
            /// is an int.
            /// </summary>
            public Student student { get; set; }
            public Tutor tutor { get; set; }
            public string classtime { get; set; }
            public string created_at { get; set; }
            public string status { get; set; }
            public string updated_at { get; set; }
            public AssessmentType assessment_type { get; set; }
            /// <summary>
            /// category is an int, unlike the string category of GroupClass.
            /// </summary>
            public int category { get; set; }
            public string token { get; set; }
            public Subject subject { get; set; }
        }
        public class ClassDetailData
        {
            public int id { get; set; }
            public string image { get; set; }
            public string title { get; set; }
            public Subject subject { get; set; }
            public string duration { get; set; }
            public string description { get; set; }
            public Tutor tutor { get; set; }
            public string reserved_number { get; set; }
            public AssessmentType assessment_type { get; set; }
            public string status { get; set; }
            public string start_at { get; set; }
            public string order_status { get; set; }
            public string token { get; set; }
            /// <summary>
            /// class_room_id appears only on the detail shape, not on GroupClass or
            /// AllScheduleData.
            /// </summary>
            public string class_room_id { get; set; }    
        }
        public class AssessmentType
        {
            public int id { get; set; }
            public string name { get; set; }
            public string color { get; set; }
        }

        public class Subject
        {
            /// <summary>
            /// Subject.id is a string, while AssessmentType.id is an int.
            /// </summary>
            public string id { get; set; }
            public string name { get; set; }
        }

        public class AllScheduleEntity
        {
            public List<AllScheduleData> data { get; set; }
        }

        public class Student
        {
            public string id { get; set; }
            public string nickname { get; set; }
            public string sex { get; set; }
            public string first_name { get; set; }
            public string degree { get; set; }
            public string last_name { get; set; }
            public string head_img_url { get; set; }
            public string work_year { get; set; }
            public string email { get; set; }
        }

        public class Tutor
        {
            public int id { get; set; }
            public string nickname { get; set; }
            public string sex { get; set; }
            public string first_name { get; set; }
            public string degree { get; set; }
            public string last_name { get; set; }
            public string head_img_url { get; set; }
            public string work_year { get; set; }
            public string email { get; set; }
            public string university { get; set; }
            public string description { get; set; }
            public string experience { get; set; }
        }
        /// <summary>
        /// Carries only a token and a status, the same two field names that AllScheduleData and
        /// ClassDetailData have.
        /// </summary>
        public class CancelClassEntity
        {
            public string token { get; set; }
            public string status { get; set; }
        }
    }
}
