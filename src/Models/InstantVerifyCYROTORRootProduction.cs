/*
 * Newtonsoft.Json classes that a production verification response deserializes into. The root
 * class holds the echoed applicant fields, request metadata, the policy outcome and the reason
 * codes. It nests into the integration results through two classes whose JsonProperty names match
 * the service's keys exactly.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TemplateApp.Models
{
    /// <summary>
    /// Response shape for the production verification call. Keep its fields in step with
    /// InstantVerifyCYROTORRootSandbox.
    /// </summary>
    public class InstantVerifyCYROTORRootProduction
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
        /// Flags, counts and durations in this class are typed as strings, so they arrive as text
        /// and must be parsed before any test or arithmetic.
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
        /// List fields absent from the JSON stay null after deserialization rather than becoming
        /// empty lists.
        /// </summary>
        public List<string> custom_output_1 { get; set; }
        public List<string> custom_output_2 { get; set; }
        public List<string> custom_output_4 { get; set; }
        public string event_datetime { get; set; }
        public string event_type { get; set; }
        public string input_ip_address { get; set; }
        /// <summary>
        /// The JSON key contains a dot, which C# identifiers cannot hold, so JsonProperty maps it
        /// to a PascalCase property. The next two properties use the same mapping.
        /// </summary>
        [JsonProperty("instantid.conversation_id")]
        public string InstantidConversationId { get; set; }
        [JsonProperty("instantid.transaction_reason_code")]
        public string InstantidTransactionReasonCode { get; set; }
        [JsonProperty("instantid.transaction_status")]
        public string InstantidTransactionStatus { get; set; }
        public IntegrationHubResultsCYROTORProduction integration_hub_results { get; set; }
        public string national_id_number { get; set; }
        public string national_id_type { get; set; }
        public string org_id { get; set; }
        public string policy { get; set; }
        public PolicyDetailsApi policy_details_api { get; set; }
        public string policy_engine_version { get; set; }
        public string policy_score { get; set; }
        public string primary_industry { get; set; }
        /// <summary>
        /// Holds every reason code returned for the request; it may contain several entries or be
        /// null.
        /// </summary>
        public List<string> reason_code { get; set; }
        public string request_duration { get; set; }
        public string request_id { get; set; }
        /// <summary>
        /// The overall outcome is kept as raw text, with no enum to check it against.
        /// </summary>
        public string request_result { get; set; }
        public string review_status { get; set; }
        public string risk_rating { get; set; }
        public string secondary_industry { get; set; }
        public string service_type { get; set; }
        public string tps_error { get; set; }
        public string tps_was_timeout { get; set; }
    }

    /// <summary>
    /// The key's prefix before the colon must match exactly. A response keyed with a different
    /// prefix, such as the sandbox one, leaves this property null.
    /// </summary>
    public class IntegrationHubResultsCYROTORProduction
    {
        /// <summary>
        /// The colon-separated key is not a legal identifier, so it is mapped by name. The property
        /// shares its class's name, which C# allows.
        /// </summary>
        [JsonProperty("a0v1amvr:IV_CYROTOR")]
        public _a0v1amvr_CYROTOR _a0v1amvr_CYROTOR { get; set; }
    }

    public class _a0v1amvr_CYROTOR
    {
        /// <summary>
        /// Maps the key with spaces, "External API Call", onto the InstantID property. This is the
        /// innermost step of the nesting.
        /// </summary>
        [JsonProperty("External API Call")]
        public InstantID InstantID { get; set; }
    }
}
