using Newtonsoft.Json;

namespace CyvaZa.Services.Auth
{
    public class AuthError
    {
        /// <summary>
        /// The JSON names are lower-case; these attributes map them to the properties.
        /// </summary>
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
