/*
 * Maps a Stripe account from JSON: the account id, the default payment source and all sources,
 * each with an id, the last four digits, an expiry, a status and a type.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CyvaZa.entity
{
    public class StripeAccount
    {
        [JsonProperty("stripe_account")]
        public string AccountId { get; set; }
        [JsonProperty("default_source")]
        public Source DefaultSource { get; set; }
        [JsonProperty("sources")]
        public List<Source> Sources { get; set; }
    }
    public class Source
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("last4")]
        public string Last4 { get; set; }
        /// <summary>
        /// Expiry month and year are nullable, so a missing or null value reads as null rather than
        /// zero.
        /// </summary>
        [JsonProperty("exp_month")]
        public long? ExpMonth { get; set; }
        [JsonProperty("exp_year")]
        public long? ExpYear { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
