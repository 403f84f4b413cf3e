/*
 * Holds the brochure lists from a JSON response, one list per section, each mapped to its JSON key
 * by JsonProperty. Every entry is a Brochure, whose Image setter swaps a missing picture for a
 * default image under UrlConstant.STATIC_HOST.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using CyvaZa.net;

namespace CyvaZa.entity
{
    public class BrochuresEntity
    {
        [JsonProperty("brochures")]
        public List<Brochure> FullCourseCataloguesBrochures { get; set; }

        [JsonProperty("featured_course")]
        public List<Brochure> RecommendedCoursesBrochures { get; set; }

        [JsonProperty("featured_content")]
        public List<Brochure> RecommendedContentBrochures { get; set; }

        [JsonProperty("welcome")]
        public List<Brochure> Welcome { get; set; }

        public class Brochure
        {
            private string _image;
            public string Id { get; set; }

            public string Title { get; set; }

            public string Document { get; set; }

            public string Description { get; set; }

            public string Image
            {
                get
                {
                    return _image;
                }
                set
                {
                    // A null or empty value, such as an image key sent as an empty string, stores
                    // the default image path instead. If the setter never runs, for example when
                    // the JSON omits the key, Image stays null.
                    if (string.IsNullOrEmpty(value))
                        _image = UrlConstant.STATIC_HOST + "portal_base/img/default_class.png";
                    else
                        _image = value;
                }
            }

        }
    }
}
