/*
 * Holds the app's endpoint URLs as static strings built on base hosts. The hosts are read from
 * environment variables, with fallback defaults, when the class is first used. Most entries are
 * templates with {0}, {1}… placeholders for string.Format, while AuthService posts to the fixed
 * login, register and verification URLs directly. Static fields initialize in declaration order,
 * so each URL keeps the HOST or STATIC_HOST value from type initialization; assigning HOST later
 * does not change them.
 */
using Xamarin.Essentials;
using System.Net.Http;

namespace CyvaZa.net

{
    public static class UrlConstant
    {
        public static readonly string CHAT_URL = "https://direct.lc.chat/YOUR_LICENSE_ID/";

        public static string HOST = System.Environment.GetEnvironmentVariable("CYVAZA_HOST") ?? "https://login.studyportal.example";

        /// <summary>
        /// Unlike HOST, this base ends with a slash, so paths appended to it start without one.
        /// </summary>
        public static string STATIC_HOST = System.Environment.GetEnvironmentVariable("CYVAZA_STATIC_HOST") ?? "https://static.studyportal.example/static/";


        // PDF Viewer
        public static string PDF_VIEWER = STATIC_HOST + "portal_base/libraries/pdfjs/web/viewer.html?file={0}";
        
        // Office Viewer
        public static string OFFICE_VIEWER = (System.Environment.GetEnvironmentVariable("CYVAZA_OFFICE_HOST") ?? "https://view.officeapps.live.com") + "/op/embed.aspx?wdDownloadButton=0&wdPrint=0&src={0}";
        
        // About 
        public static string ABOUT_URL = HOST + "/about";
        
        // Faq
        public static readonly string FAQ_HTML_URL = HOST + "/student/user_guide_app";

        // Privacy and ToS
        public static readonly string PRIVACY_POLICY_HTML_URL = HOST + "/privacy";
        public static readonly string TERMS_OF_SERVICE_HTML_URL = HOST + "/tos";
        
        // Brochure lists
        public static readonly string BROCHURES = HOST + "/api/brochures";
        
        // Welcome Brochure
        public static readonly string OPEN_BROCHURE = HOST + "/brochure/{0}";
        
        // Open Featured Class
        public static readonly string OPEN_FEATURED_CLASS = HOST + "/featuredCL/{0}";

        // Open Featured Content
        public static readonly string OPEN_FEATURED_CONTENT = HOST + "/featured/{0}";

        // Verify Access Code
        public static readonly string VERIFY_ACCESS_CODE_URL = HOST + "/api/{0}/access";

        // Verify Email
        public static readonly string EMAIL_VERIFY_URL = HOST + "/api/verifyemail";


        //login
        public static readonly string REQUEST_VERIFICATION_CODE = HOST + "/api/request/verify";
        public static readonly string SUBMIT_VERIFICATION_CODE = HOST + "/api/verify";
        /// <summary>
        /// AuthService posts sign-in, registration and password reset to LOGIN_ACCOUNT_URL,
        /// REGISTER_ACCOUNT_URL and PASSWORD_RESET_URL.
        /// </summary>
        public static readonly string LOGIN_ACCOUNT_URL = HOST + "/api/login/email";
        public static readonly string LOGINOUT_ACCOUNT_URL = HOST + "/api/logout";
        public static readonly string REGISTER_ACCOUNT_URL = HOST + "/api/register";
        public static readonly string PASSWORD_RESET_URL = HOST + "/api/password/reset";

        //profile
        public static readonly string USERS_URL = HOST + "/api/users/{0}";
        public static readonly string UPDATE_N_TOKEN = HOST + "/api/user/notification";
        public static readonly string USER_SAVE_URL = HOST + "/api/user/profile";
        public static readonly string USER_PIC_URL = HOST + "/api/profile/pic";

        //study
        public static readonly string STUDY_NEXT_URL = HOST + "/api/{0}/question_sets/next?categories={1}&difficulty=0.1";
        public static readonly string USER_DASHBOARD_URL = HOST + "/api/{0}/dashboard";

        //Test
        public static readonly string TEST_URL = HOST + "/api/{0}/tests/next";

        //submit
        public static readonly string QUESTION_SETS_URL = HOST + "/api/{0}/question_sets/scores";
        public static readonly string QUESTION_SUBMIT_URL = HOST + "/api/{0}/question_sets/urls";

        //goal
        public static readonly string ADD_GOAL_URL = HOST + "/api/{0}/users/{1}/goals";
        /// <summary>
        /// string.Format fills placeholders by index, so the three values go into {0}, {1} and {2}
        /// from left to right along the path.
        /// </summary>
        public static readonly string EDIT_GOAL_URL = HOST + "/api/{0}/users/{1}/goals/{2}";

        //submit test
        public static readonly string TEST_GRADES_URL = HOST + "/api/{0}/tests/grades";
        public static readonly string TEST_SEEN_URL = HOST + "/api/{0}/tests/{1}/seen";
        public static readonly string TEST_GRADES_LIST = HOST + "/api/{0}/tests/exam/{1}";
        public static readonly string TEST_SUBMIT_URL = HOST + "/api/{0}/tests/{1}/scores";

        //grades
        public static readonly string GRADES_QUESTIONS_URL_SHOW_ALL = HOST + "/api/{0}/grades?show=all";
        /// <summary>
        /// Same path as the show-all variant, without its query. GRADES_TESTS_URL just below is the
        /// same template as TEST_GRADES_URL.
        /// </summary>
        public static readonly string GRADES_QUESTIONS_URL = HOST + "/api/{0}/grades";
        public static readonly string GRADES_TESTS_URL = HOST + "/api/{0}/tests/grades";
        public static readonly string GRADES_QUESTIONS_DETAIL_URL = HOST + "/api/{0}/question_sets/{1}";
        public static readonly string GRADES_QUESTIONS_SEEN_URL = HOST + "/api/{0}/grades/{1}/{2}/seen";
        public static readonly string GRADES_TESTS_DETAIL_URL = HOST + "/api/{0}/tests/{1}";

        //topup history
        public static readonly string GET_CREDIT_USING_URL = HOST + "/api/{0}/users/{1}/credits/history/{2}";

        //study history
        public static readonly string STUDY_HISTORY_URL = HOST + "/api/{0}/question_sets/history/{1}/1?type={2}";

        //answers
        public static readonly string GRADES_ANSWERS = HOST + "/api/{0}/question_sets/answers/{1}";

      //payment
      public static readonly string PRODUCT_LIST_URL = HOST + "/api/ielts/product/list";
      /// <summary>
      /// Needs three values, while the payment URLs below use a fixed ielts segment instead of a
      /// {0} prefix.
      /// </summary>
      public static readonly string PRE_PAY_ORDER_URL = HOST + "/api/{0}/order/pay/{1}/{2}";
      public static readonly string ORDER_STATUS_URL = HOST + "/api/ielts/order/{0}";
      public static readonly string PAYMENT_FOR_GRADE = HOST + "/api/ielts/grades/{0}/pay";
      public static readonly string BALANCE_URL = HOST + "/api/ielts/users/{0}/credits";
      public static readonly string ORDER_HISTORY_URL = HOST + "/api/ielts/users/{0}/order";

      //sys profile
      public static readonly string PROFILE = HOST + "/api/ielts/sys/profile?version={0}&device_id={1}&platform={2}";
      public static readonly string CUSTOMER  =HOST +"/api/customer";
      //TestHistory
      public static readonly string TEST_HISTORY = HOST + "/api/{0}/tests/grades/history";

      //scheduling
      public static readonly string SCHEDULE = HOST + "/api/class/schedule/{0}/{1}/{2}/{3}/{4}?tz={5}";
      /// <summary>
      /// ALL_SCHEDULE and SAVE_SCHEDULE need no formatting, unlike SCHEDULE just above, which takes
      /// six values with the last one as the tz query value.
      /// </summary>
      public static readonly string ALL_SCHEDULE= HOST + "/api/class/schedule/all";
      public static readonly string SAVE_SCHEDULE= HOST+ "/api/class/schedule/save";

      //class detail
      public static readonly string CLASSLIST= HOST + "/api/class/";
      /// <summary>
      /// CLASSLIST, just above, ends with a slash unlike the other paths, so anything appended to
      /// it needs none.
      /// </summary>
      public static readonly string CLASSDETAIL= HOST + "/api/class/classes/{0}";
      public static readonly string CANCELCLASS= HOST+"/api/class/classes/order";

      ////Lesson Assessment
      public static readonly string ASSESSMENTS= HOST+"/api/class/assessments";

      //messaging
      public static readonly string NOTIFY= HOST+"/api/class/messages/notify";
      public static readonly string UNREAD= HOST+"/api/class/messages/unread";
      public static readonly string MESSAGETHREADS= HOST+"/api/class/messages";
      public static readonly string MESSAGES= HOST+"/api/class/messages/{0}";

      //subscription
      public static readonly string SUBPLANS= HOST+"/api/plans";
      public static readonly string CURRENTSUBPLANS=HOST+"/api/plans/subscriptions";

      ////Self Study Courses
      public static readonly string COURSE_URL = HOST + "/api/class/courses";
      public static readonly string QUIZ_URL = HOST + "/api/class/quiz/{0}";

      /// <summary>
      /// COURSE_URL must be declared before this line, because static fields initialize in text
      /// order. If it were declared later it would still be null here, and this field would be just
      /// "/{0}".
      /// </summary>
      public static readonly string LESSONS_URL = COURSE_URL + "/{0}";

      /// <summary>
      /// Expands to HOST + "/api/class/courses/grades/{0}".
      /// </summary>
      public static readonly string COURSE_GRADES_URL = COURSE_URL + "/grades/{0}";
      public static readonly string COURSE_DETAIL_URL = HOST + "/api/class/courses/detail/{0}";
      public static readonly string COURSE_SEARCH_URL = HOST + "/api/class/courses/list?types_of_curriculum={0}&grade={1}&subject={2}";
      public static readonly string COURSE_SEARCH_PARAM_URL = HOST + "/api/class/courses/list/params";

      /// <summary>
      /// Takes two values; for example, "c1" and "l2" give HOST + "/api/class/courses/c1/l2".
      /// </summary>
      public static readonly string LESSON_URL = COURSE_URL + "/{0}/{1}";

      public static readonly string LANGUAGE_URL = HOST + "/api/languages";


    }
}
