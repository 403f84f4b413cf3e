/*
 * Plain property bags for message threads between a student and a tutor, with lower-case
 * snake_case names that match JSON keys by name. The outer class and MessageThread carry the same
 * thread fields, and MessageThread adds the last message. Student, Tutor and Sender each hold an
 * avatar, an id and a name. No member holds logic, so every value comes from whatever fills these
 * properties.
 */
namespace CyvaZa.entity
{
    public class MessageingEntity
    {
        public Student student { get; set; }
        public Tutor tutor { get; set; }
        public int id { get; set; }
        public string created_at { get; set; }
        public string title { get; set; }
        public bool student_read { get; set; }
        public bool tutor_read { get; set; }

        public class MessageThread
        {
            public Student student { get; set; }
            public Tutor tutor { get; set; }
            public int id { get; set; }
            public string created_at { get; set; }
            public string title { get; set; }
            public bool student_read { get; set; }
            public bool tutor_read { get; set; }

            /// <summary>
            /// Holds the latest message of the thread, with its sender nested inside it.
            /// </summary>
            public LastMessage last_message { get; set; }
        }

        public class Student
        {
            public string avatar { get; set; }
            public int id { get; set; }
            public string name { get; set; }
        }

        public class Tutor
        {
            public string avatar { get; set; }
            public int id { get; set; }
            public string name { get; set; }
        }

        public class Message
        {
            
        }
        public class LastMessage
        {
            public int id { get; set; }
            public string created_at { get; set; }
            public string message { get; set; }
            /// <summary>
            /// sender_type is a free string kept beside the nested sender object, and the code does
            /// not check that the two agree.
            /// </summary>
            public string sender_type { get; set; }
            public bool notified { get; set; }
            /// <summary>
            /// Timestamps such as created_at, seen_at and update_at stay strings, so the caller
            /// must parse them into dates.
            /// </summary>
            public string seen_at { get; set; }
            public string update_at { get; set; }
            public Sender sender { get; set; }
            public string attached_file { get; set; }
            public string filename { get; set; }
        }

        public class Sender
        {
            public string avatar { get; set; }
            public int id { get; set; }
            public string name { get; set; }
        }
    }
}
