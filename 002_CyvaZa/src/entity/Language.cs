/*
 * Maps a JSON object whose "languages" key holds one string.
 */
using Newtonsoft.Json;

namespace CyvaZa.entity
{
    public class Language
    {
        [JsonProperty("languages")]
        public string Languages { get; set; }
    }
}
