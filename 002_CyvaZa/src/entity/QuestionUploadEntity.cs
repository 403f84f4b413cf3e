/*
 * Lists upload entries, each tying a uuid and the test and question-set ids to a content type, an
 * MD5 of the content and a target url.
 */
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class QuestionUploadEntity
    {
        public List<UploadResources> resources { get; set; }
    }

    public class UploadResources
    {
        public string uuid { get; set; }
        public string test_id { get; set; }
        public string question_set_id { get; set; }
        public string content_type { get; set; }
        public string content_md5 { get; set; }
        public string url { get; set; }
    }
}
