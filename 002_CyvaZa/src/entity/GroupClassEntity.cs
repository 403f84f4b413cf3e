/*
 * Maps a group class list from JSON. data holds the classes, each with its own Tutor. Property
 * names are the snake_case keys themselves, with no attributes. Values such as start_at and
 * reserved_number stay strings, so no parsing happens here. CourseDetail also reuses Tutor for its
 * teachers.
 */
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class GroupClassEntity
    {
        public class GroupClass
        {
            /// <summary>
            /// id
            /// </summary>
            public int id { get; set; }

            /// <summary>
            /// 网站图像
            /// </summary>
            public string image { get; set; }

            public string title { get; set; }

            /// <summary>
            /// 类别
            /// </summary>
            public string category { get; set; }

            /// <summary>
            /// 持续时间
            /// </summary>
            public int duration { get; set; }

            /// <summary>
            /// 状态
            /// </summary>
            public string status { get; set; }

            /// <summary>
            /// 保留继续
            /// </summary>
            public string reserved_number { get; set; }

            public string description { get; set; }

            /// <summary>
            /// 课程开始时间
            /// </summary>
            public string start_at { get; set; }
            public string token { get; set; }
            public int order_status { get; set; }

            public GroupClassEntity.Tutor tutor { get; set; }
        }

        public class Tutor
        {
            public int id { get; set; }
            public string nickname { get; set; }
            public int sex { get; set; }
            public string first_name { get; set; }
            public string degree { get; set; }
            public string university { get; set; }

            /// <summary>
            /// 姓
            /// </summary>
            public string last_name { get; set; }
            //URI头像
            public string head_img_url { get; set; }
            public string work_year { get; set; }
            public string email { get; set; }
            /// <summary>
            /// 完整名称
            /// </summary>
            public string getFullName
            {
                get
                {
                    return $"{first_name} {last_name}";
                }
            }
        }

        public List<GroupClass> data { get; set; }
    }
}
