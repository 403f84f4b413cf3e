/*
 * Holds a user's profile and session data in settable properties, with nested School and Account
 * objects for enterprise status and tutoring and group-class minutes.
 */
namespace CyvaZa.Services
{
    public class UserInfo
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public string First_name { get; set; }
        public string Last_name { get; set; }
        public string Nickname { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Sex is a nullable int, so an absent value stays null instead of becoming 0.
        /// </summary>
        public int? Sex { get; set; }
        public string time_zone { get; set; }
        public string language { get; set; }
        public bool can_book_half_hour { get; set; }
        public School school { get; set; }
        public Account account { get; set; }

        public class School
        {
            public bool? is_enterprise { get; set; }
        }

        public class Account
        {
            public int minutes_of_tutoring { get; set; }
            public int minutes_of_group_class { get; set; }
        }
    }
}
