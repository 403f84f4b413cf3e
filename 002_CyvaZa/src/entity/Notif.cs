/*
 * Carries a push token, its platform and an email, serialized under lower-case JSON keys.
 */
using Newtonsoft.Json;

namespace CyvaZa.entity
{
    class Notif
    {
        [JsonProperty("token")]
        public string Token;
        [JsonProperty("platform")]
        public string Platform;
        [JsonProperty("email")]
        public string Email;
    }
}
