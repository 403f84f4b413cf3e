/*
 * Holds one question's earned score, possible score and uuid.
 */
namespace CyvaZa.util
{
    public class QuestionScoreObject
    {
        public int score { get; set; }
        public int possible { get; set; }
        public string uuid { get; set; }
    }
}
