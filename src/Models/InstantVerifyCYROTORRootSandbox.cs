/*
 * Newtonsoft.Json classes that a sandbox verification response deserializes into. The root's
 * fields match the production shape one for one. Only its nested integration results resolve
 * through a key with a different prefix, in two wrapper classes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TemplateApp.Models
{
    /// <summary>
    /// Response shape for the sandbox verification call. It mirrors InstantVerifyCYROTORRootProduction
    /// except for the integration_hub_results type.
    /// </summary>
    public class InstantVerifyCYROTORRootSandbox
    {
        public string account_address_city { get; set; }
        public string account_address_state { get; set; }
        public string account_address_street1 { get; set; }
        public string account_address_street2 { get; set; }
        public string account_address_zip { get; set; }
        public string account_date_of_birth { get; set; }
        public string account_email { get; set; }
        public string account_email_domain { get; set; }
        public string account_first_name { get; set; }
        public string account_last_name { get; set; }
        public string account_name { get; set; }
        public string account_telephone { get; set; }
        public string account_telephone_country_code { get; set; }
        public string account_telephone_geo { get; set; }
        /// <summary>
        /// Boolean-like values such as is_possible and is_valid are strings here, so callers
        /// compare the text instead of reading a bool.
        /// </summary>
        public string account_telephone_is_possible { get; set; }
        public string account_telephone_is_valid { get; set; }
        public string account_telephone_type { get; set; }
        public string api_call_datetime { get; set; }
        public string api_caller_ip { get; set; }
        public string api_type { get; set; }
        public string champion_request_duration { get; set; }
        public string custom_count_1 { get; set; }
        public string custom_count_2 { get; set; }
        /// <summary>
        /// If a list key is missing from the response, its property is left null, not empty.
        /// </summary>
        public List<string> custom_output_1 { get; set; }
        public List<string> custom_output_2 { get; set; }
        public List<string> custom_output_4 { get; set; }
        public string event_datetime { get; set; }
        public string event_type { get; set; }
        public string input_ip_address { get; set; }
        /// <summary>
        /// A dotted JSON key cannot be a C# name, so JsonProperty binds it to a PascalCase
        /// property. The following two properties are mapped the same way.
        /// </summary>
        [JsonProperty("instantid.conversation_id")]
        public string InstantidConversationId { get; set; }
        [JsonProperty("instantid.transaction_reason_code")]
        public string InstantidTransactionReasonCode { get; set; }
        [JsonProperty("instantid.transaction_status")]
        public string InstantidTransactionStatus { get; set; }
        public IntegrationHubResultsCYROTORSandBox integration_hub_results { get; set; }
        public string national_id_number { get; set; }
        public string national_id_type { get; set; }
        public string org_id { get; set; }
        public string policy { get; set; }
        /// <summary>
        /// Uses the same PolicyDetailsApi type as the production response, so code that reads
        /// policy details works for both.
        /// </summary>
        public PolicyDetailsApi policy_details_api { get; set; }
        public string policy_engine_version { get; set; }
        public string policy_score { get; set; }
        public string primary_industry { get; set; }
        /// <summary>
        /// One response can carry several reason codes; the list is null when the key is absent.
        /// </summary>
        public List<string> reason_code { get; set; }
        public string request_duration { get; set; }
        public string request_id { get; set; }
        public string request_result { get; set; }
        public string review_status { get; set; }
        public string risk_rating { get; set; }
        public string secondary_industry { get; set; }
        public string service_type { get; set; }
        public string tps_error { get; set; }
        /// <summary>
        /// The timeout flag is text, not bool, so it must be compared as a string.
        /// </summary>
        public string tps_was_timeout { get; set; }
    }

    /// <summary>
    /// Binds only the sandbox-prefixed key. A production-keyed payload deserialized into this type
    /// leaves the property null.
    /// </summary>
    public class IntegrationHubResultsCYROTORSandBox
    {
        /// <summary>
        /// The property name differs from its type name, but only the JsonProperty key matters for
        /// binding.
        /// </summary>
        [JsonProperty("8fgytsmf:IV_CYROTOR")]
        public _8fgytsmfIV_CYROTOR _8fgytsmf_CYROTOR { get; set; }
    }

    public class _8fgytsmfIV_CYROTOR
    {
        /// <summary>
        /// The key with spaces, "External API Call", maps onto InstantID, which is the same type
        /// the production path ends in.
        /// </summary>
        [JsonProperty("External API Call")]
        public InstantID InstantID { get; set; }
    }
}
