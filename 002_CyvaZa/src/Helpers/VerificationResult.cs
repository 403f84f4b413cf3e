/*
 * JSON shape holding a status string and a verification_id string.
 */
using Newtonsoft.Json;

namespace CyvaZa.Helpers
{
    public class VerificationResult
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("verification_id")]
        public string VerificationId { get; set; }
    }
}
