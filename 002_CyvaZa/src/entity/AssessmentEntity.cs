/*
 * Maps a JSON object whose "data" array lists assessments, each with a name, a color, an id and
 * its subjects.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class AssessmentEntity
    {
        [JsonProperty("data")]
        public List<Assessment> Data { get; set; }

        public class Assessment
        {
            [JsonProperty("name")]
            public string Name { get; set; }
            [JsonProperty("color")]
            public string Color { get; set; }
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("subjects")]
            public List<Subjects> Subjects { get; set; }

            /// <summary>
            /// Returning Name means any text formatting of an assessment, such as string
            /// interpolation, shows its name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        public class Subjects
        {
            [JsonProperty("id")]
            public string Id { get; set; }
            [JsonProperty("name")]
            public string Name { get; set; }

            /// <summary>
            /// Uses the same display rule as Assessment: a subject shows as its Name.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
