/*
 * Maps course search results grouped by school level. Each of five JSON keys, such as "Primary
 * School" or "Graduate/PD", holds a dictionary from a string to an observable list of
 * CourseDetail. CourseDetailParams holds three string-to-string dictionaries matched by property
 * name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace CyvaZa.entity
{
    public class CourseDetailSearch
    {
        /// <summary>
        /// A level missing from the JSON leaves its property null, so each one needs a null check
        /// before use.
        /// </summary>
        [JsonProperty("Primary School")]
        public Dictionary<string, ObservableCollection<CourseDetail>> Primary { get; set; }


        [JsonProperty("Middle School")]
        public Dictionary<string, ObservableCollection<CourseDetail>> Middle { get; set; }


        [JsonProperty("High School")]
        public Dictionary<string, ObservableCollection<CourseDetail>> High { get; set; }

        [JsonProperty("Undergraduate")]
        public Dictionary<string, ObservableCollection<CourseDetail>> Under { get; set; }

        [JsonProperty("Graduate/PD")]
        public Dictionary<string, ObservableCollection<CourseDetail>> Grad { get; set; }
    }

    public class CourseDetailParams
    {
        public Dictionary<string, string> Curriculum { get; set; }
        public Dictionary<string, string> Grades { get; set; }
        public Dictionary<string, string> Subjects { get; set; }
    }
}
