/*
 * Defines the JSON shapes exchanged with an identity verification service through Newtonsoft.Json.
 * The request bodies cover a plain check, a check that also sends a national id number and type,
 * and a two-step question-and-answer flow; the other classes are the responses. A property without
 * an attribute is serialized under its own name, so its spelling is its wire key. JsonProperty
 * supplies keys that C# cannot spell, such as ones with dots, spaces or colons. A response is read
 * from its root through integration_hub_results, a key-named wrapper and its inner result, down to
 * tps_vendor_raw_response, whose Status and Products hold the vendor's verdict.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace TemplateApp.Models
{
    /// <summary>
    /// A flat summary of a verification result, kept apart from the wire shapes below. Its four
    /// flags default to false and LexId to an empty string, so an instance nobody has filled in
    /// reads as not verified and never has a null id.
    /// </summary>
    public class InternalInstantVerifyResponse
    {
        public bool DiscoveryPassed { get; set; }
        public bool PrimaryFiveVerified { get; set; }
        public bool IdentityOccupancyVerified { get; set; }
        public bool Ssn4FullNameMatch { get; set; }
        public string LexId { get; set; } = "";
    }

    // Lexis Nexis InstantVerify Request
    public class LexisNexisInstantVerifyRequest
    {
        /// <summary>
        /// Each property name is sent verbatim as its JSON key, so renaming one changes the request
        /// body. With Newtonsoft's default settings, properties left unset go out as null.
        /// </summary>
        public string org_id { get; set; }
        public string api_key { get; set; }
        public string policy { get; set; }
        public string account_first_name { get; set; }
        public string account_last_name { get; set; }
        public string account_address_street1 { get; set; }
        public string account_address_street2 { get; set; }
        public string account_address_city { get; set; }
        public string account_address_state { get; set; }
        public string account_address_zip { get; set; }
        public string account_address_country { get; set; }
        public string account_date_of_birth { get; set; }
        public string account_email { get; set; }
        public string account_telephone { get; set; }
        public string service_type { get; set; }
        public string input_ip_address { get; set; }
        public string output_format { get; set; }
    }
    /// <summary>
    /// This is the same body as LexisNexisInstantVerifyRequest plus national_id_number and
    /// national_id_type. The two types share no base class, so a field added to one must be added
    /// to the other by hand.
    /// </summary>
    public class LexisNexisInstantVerifySsn4Request
    {
        public string org_id { get; set; }
        public string api_key { get; set; }
        public string policy { get; set; }
        public string account_first_name { get; set; }
        public string account_last_name { get; set; }
        public string account_address_street1 { get; set; }
        public string account_address_street2 { get; set; }
        public string account_address_city { get; set; }
        public string account_address_state { get; set; }
        public string account_address_zip { get; set; }
        public string account_address_country { get; set; }
        public string account_date_of_birth { get; set; }
        public string account_email { get; set; }
        public string account_telephone { get; set; }
        public string national_id_number { get; set; }
        public string national_id_type { get; set; }
        public string service_type { get; set; }
        public string input_ip_address { get; set; }
        public string output_format { get; set; }
    }


    // Lexis Nexis InstantVerify Responses
    public class InstantVerifyRootSandbox
    {
        /// <summary>
        /// The fields below match InstantVerifyRoot one for one, except that
        /// integration_hub_results is typed IntegrationHubResultsSandBox. If a body whose hub key
        /// belongs to the other variant is read with this root, it does not fail: the inner wrapper
        /// is simply left null.
        /// </summary>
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
        /// Custom outputs arrive as arrays of strings, and only numbers 1, 2 and 4 are mapped.
        /// Newtonsoft ignores unknown members by default, so any other custom output key is dropped
        /// without error.
        /// </summary>
        public List<string> custom_output_1 { get; set; }
        public List<string> custom_output_2 { get; set; }
        public List<string> custom_output_4 { get; set; }
        public string event_datetime { get; set; }
        public string event_type { get; set; }
        public string input_ip_address { get; set; }
        /// <summary>
        /// The declared type of this property decides which key string is looked up inside the hub
        /// results.
        /// </summary>
        public IntegrationHubResultsSandBox integration_hub_results { get; set; }
        public string org_id { get; set; }
        public string policy { get; set; }
        public PolicyDetailsApi policy_details_api { get; set; }
        public string policy_engine_version { get; set; }
        /// <summary>
        /// Scores, durations and flags such as tps_was_timeout are typed string. A JSON number or
        /// boolean is therefore kept as text and must be parsed before any numeric or boolean test.
        /// </summary>
        public string policy_score { get; set; }
        public string primary_industry { get; set; }
        /// <summary>
        /// An absent reason_code key leaves this list null rather than empty, so callers check for
        /// null before iterating.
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
        public string tps_was_timeout { get; set; }
    }
    public class InstantVerifyRoot
    {
        /// <summary>
        /// This is the counterpart of InstantVerifyRootSandbox and differs from it only in the type
        /// of integration_hub_results.
        /// </summary>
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
        public string account_telephone_is_possible { get; set; }
        public string account_telephone_is_valid { get; set; }
        public string account_telephone_type { get; set; }
        public string api_call_datetime { get; set; }
        public string api_caller_ip { get; set; }
        public string api_type { get; set; }
        public string champion_request_duration { get; set; }
        public string custom_count_1 { get; set; }
        public string custom_count_2 { get; set; }
        public List<string> custom_output_1 { get; set; }
        public List<string> custom_output_2 { get; set; }
        public List<string> custom_output_4 { get; set; }
        public string event_datetime { get; set; }
        public string event_type { get; set; }
        public string input_ip_address { get; set; }
        public IntegrationHubResultsProduction integration_hub_results { get; set; }
        public string org_id { get; set; }
        public string policy { get; set; }
        public PolicyDetailsApi policy_details_api { get; set; }
        public string policy_engine_version { get; set; }
        public string policy_score { get; set; }
        public string primary_industry { get; set; }
        public List<string> reason_code { get; set; }
        public string request_duration { get; set; }
        public string request_id { get; set; }
        public string request_result { get; set; }
        public string review_status { get; set; }
        public string risk_rating { get; set; }
        public string secondary_industry { get; set; }
        public string service_type { get; set; }
        public string tps_error { get; set; }
        public string tps_was_timeout { get; set; }

    }

    /// <summary>
    /// This root has the InstantVerifyRootSandbox fields plus national_id_number, national_id_type
    /// and three instantid fields. Its integration_hub_results type looks for the
    /// instant_verify_SSN4 key instead of instant_verify.
    /// </summary>
    public class InstantVerifyLast4SsnRootSandbox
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
        public string account_telephone_is_possible { get; set; }
        public string account_telephone_is_valid { get; set; }
        public string account_telephone_type { get; set; }
        public string api_call_datetime { get; set; }
        public string api_caller_ip { get; set; }
        public string api_type { get; set; }
        public string champion_request_duration { get; set; }
        public string custom_count_1 { get; set; }
        public string custom_count_2 { get; set; }
        public List<string> custom_output_1 { get; set; }
        public List<string> custom_output_2 { get; set; }
        public List<string> custom_output_4 { get; set; }
        public string event_datetime { get; set; }
        public string event_type { get; set; }
        public string input_ip_address { get; set; }

        /// <summary>
        /// Dotted keys are not valid C# identifiers, so JsonProperty binds each of these three keys
        /// to a PascalCase property. The property names can change safely; the attribute strings
        /// cannot.
        /// </summary>
        [JsonProperty("instantid.conversation_id")]
        public string InstantidConversationId { get; set; }

        [JsonProperty("instantid.transaction_reason_code")]
        public string InstantidTransactionReasonCode{ get; set; }

        [JsonProperty("instantid.transaction_status")]
        public string InstantidTransactionStatus { get; set; }

        public IntegrationHubResultsLast4SsnSandBox integration_hub_results { get; set; }
        public string national_id_number { get; set; }
        public string national_id_type { get; set; }
        public string org_id { get; set; }
        public string policy { get; set; }
        public PolicyDetailsApi policy_details_api { get; set; }
        public string policy_engine_version { get; set; }
        public string policy_score { get; set; }
        public string primary_industry { get; set; }
        public List<string> reason_code { get; set; }
        public string request_duration { get; set; }
        public string request_id { get; set; }
        public string request_result { get; set; }
        public string review_status { get; set; }
        public string risk_rating { get; set; }
        public string secondary_industry { get; set; }
        public string service_type { get; set; }
        public string tps_error { get; set; }
        public string tps_was_timeout { get; set; }
    }
    /// <summary>
    /// This is the counterpart of InstantVerifyLast4SsnRootSandbox and differs from it only in the
    /// type of integration_hub_results.
    /// </summary>
    public class InstantVerifyLast4SsnRoot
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
        public string account_telephone_is_possible { get; set; }
        public string account_telephone_is_valid { get; set; }
        public string account_telephone_type { get; set; }
        public string api_call_datetime { get; set; }
        public string api_caller_ip { get; set; }
        public string api_type { get; set; }
        public string champion_request_duration { get; set; }
        public string custom_count_1 { get; set; }
        public string custom_count_2 { get; set; }
        public List<string> custom_output_1 { get; set; }
        public List<string> custom_output_2 { get; set; }
        public List<string> custom_output_4 { get; set; }
        public string event_datetime { get; set; }
        public string event_type { get; set; }
        public string input_ip_address { get; set; }

        [JsonProperty("instantid.conversation_id")]
        public string InstantidConversationId { get; set; }

        [JsonProperty("instantid.transaction_reason_code")]
        public string InstantidTransactionReasonCode { get; set; }

        [JsonProperty("instantid.transaction_status")]
        public string InstantidTransactionStatus { get; set; }

        /// <summary>
        /// This property binds to IntegrationHubResultsLast4SsnProduction, whose key is the
        /// 6x1vt4mk one.
        /// </summary>
        public IntegrationHubResultsLast4SsnProduction integration_hub_results { get; set; }
        public string national_id_number { get; set; }
        public string national_id_type { get; set; }
        public string org_id { get; set; }
        public string policy { get; set; }
        public PolicyDetailsApi policy_details_api { get; set; }
        public string policy_engine_version { get; set; }
        public string policy_score { get; set; }
        public string primary_industry { get; set; }
        public List<string> reason_code { get; set; }
        public string request_duration { get; set; }
        public string request_id { get; set; }
        public string request_result { get; set; }
        public string review_status { get; set; }
        public string risk_rating { get; set; }
        public string secondary_industry { get; set; }
        public string service_type { get; set; }
        public string tps_error { get; set; }
        public string tps_was_timeout { get; set; }

    }

    /// <summary>
    /// This inner wrapper holds the result found under "Instant Verify", a key that contains a
    /// space. It has the same shape as _6x1vt4mkInstantVerify; only the outer key that leads to it
    /// differs.
    /// </summary>
    public class _5dv3b3g5InstantVerify
    {
        [JsonProperty("Instant Verify")]
        public InstantVerify InstantVerify { get; set; }
    }

    public class IntegrationHubResultsSandBox
    {
        /// <summary>
        /// The whole key, including the colon, must match the response's key. If it does not, the
        /// property stays null and nothing reports the miss.
        /// </summary>
        [JsonProperty("5dv3b3g5:instant_verify")]
        public _5dv3b3g5InstantVerify _5dv3b3g5InstantVerify { get; set; }
    }

    public class _6x1vt4mkInstantVerify
    {
        [JsonProperty("Instant Verify")]
        public InstantVerify InstantVerify { get; set; }
    }

    public class IntegrationHubResultsProduction
    {
        /// <summary>
        /// The lookup works as in IntegrationHubResultsSandBox but with a different key string.
        /// Which of the two keys the response uses decides which root type can read the nested
        /// result.
        /// </summary>
        [JsonProperty("6x1vt4mk:instant_verify")]
        public _6x1vt4mkInstantVerify _6x1vt4mkInstantVerify { get; set; }
    }

    /// <summary>
    /// The SSN4 wrappers read their result from an "Instant ID" key into InstantID, whereas the
    /// plain wrappers use "Instant Verify".
    /// </summary>
    public class _5dv3b3g5InstantVerifyLast4Ssn
    {
        [JsonProperty("Instant ID")]
        public InstantID InstantID { get; set; }
    }

    public class IntegrationHubResultsLast4SsnSandBox
    {
        /// <summary>
        /// This key ends in instant_verify_SSN4 with uppercase SSN, so the attribute string must
        /// keep that casing.
        /// </summary>
        [JsonProperty("5dv3b3g5:instant_verify_SSN4")]
        public _5dv3b3g5InstantVerifyLast4Ssn _5dv3b3g5InstantVerifySSN4 { get; set; }
    }

    public class _6x1vt4mkInstantVerifyLast4Ssn
    {
        [JsonProperty("Instant ID")]
        public InstantID InstantID { get; set; }
    }

    public class IntegrationHubResultsLast4SsnProduction
    {
        /// <summary>
        /// This is the same pattern as IntegrationHubResultsLast4SsnSandBox with a different key
        /// string.
        /// </summary>
        [JsonProperty("6x1vt4mk:instant_verify_SSN4")]
        public _6x1vt4mkInstantVerifyLast4Ssn _6x1vt4mkInstantVerifySSN4 { get; set; }
    }

    public class PolicyDetailsApi
    {
        /// <summary>
        /// Policy details arrive as an object that holds one list, so a caller reaches a detail
        /// through policy_details_api.policy_detail_api, and either level may be null.
        /// </summary>
        public List<PolicyDetailApi> policy_detail_api { get; set; }
    }

    public class PolicyDetailApi
    {
        public string type { get; set; }
        public string id { get; set; }
        /// <summary>
        /// The customer object carries this policy detail's score, review status, risk rating and
        /// rules.
        /// </summary>
        public Customer customer { get; set; }
    }

    /// <summary>
    /// This is the result entry found under "Instant Verify". InstantID has the same nine members,
    /// but the two are separate types with no shared base, so code written against one cannot take
    /// the other.
    /// </summary>
    public class InstantVerify
    {
        public string rule_id { get; set; }
        public string tps_datetime { get; set; }
        public string tps_duration { get; set; }
        public string tps_error { get; set; }
        public string tps_result { get; set; }
        public string tps_type { get; set; }
        public string tps_vendor { get; set; }
        /// <summary>
        /// The vendor response is parsed into objects here rather than kept as raw text. This is
        /// where Status and Products, the detailed verdict, are found.
        /// </summary>
        public TpsVendorRawResponse tps_vendor_raw_response { get; set; }
        public string tps_was_timeout { get; set; }
    }
    /// <summary>
    /// This is the result entry under "Instant ID" and mirrors InstantVerify member for member.
    /// </summary>
    public class InstantID
    {
        public string rule_id { get; set; }
        public string tps_datetime { get; set; }
        public string tps_duration { get; set; }
        public string tps_error { get; set; }
        public string tps_result { get; set; }
        public string tps_type { get; set; }
        public string tps_vendor { get; set; }
        public TpsVendorRawResponse tps_vendor_raw_response { get; set; }
        public string tps_was_timeout { get; set; }
    }
    public class TpsVendorRawResponse
    {
        /// <summary>
        /// Status carries the overall transaction outcome and LexID; Products carries one entry per
        /// product with its own item checks.
        /// </summary>
        public Status Status { get; set; }
        public List<Product> Products { get; set; }
    }

    public class Status
    {
        public string ConversationId { get; set; }
        public string RequestId { get; set; }
        public string TransactionStatus { get; set; }
        /// <summary>
        /// The reason code is wrapped in an object, so it is read as
        /// Status.TransactionReasonCode.Code, and the middle object is null when the key is absent.
        /// </summary>
        public TransactionReasonCode TransactionReasonCode { get; set; }
        /// <summary>
        /// Binding relies on this exact property name; it is spelled LexID here but LexId in
        /// InternalInstantVerifyResponse.
        /// </summary>
        public string LexID { get; set; }
    }

    public class Product
    {
        public string ProductType { get; set; }
        public string ExecutedStepName { get; set; }
        public string ProductConfigurationName { get; set; }
        public string ProductStatus { get; set; }
        public ProductReason ProductReason { get; set; }
        /// <summary>
        /// Items lists the individual checks a product reports, each with a name, a status and an
        /// optional reason object.
        /// </summary>
        public List<Item> Items { get; set; }
    }
    /// <summary>
    /// TransactionReasonCode, ProductReason and ItemReason each wrap a single Code string. They are
    /// distinct types, so one cannot be passed where another is expected even though their content
    /// matches.
    /// </summary>
    public class TransactionReasonCode
    {
        public string Code { get; set; }
    }
    public class ProductReason
    {
        public string Code { get; set; }
    }

    public class ItemReason
    {
        public string Code { get; set; }
    }

    public class Item
    {
        public string ItemName { get; set; }
        public string ItemStatus { get; set; }
        public ItemReason ItemReason { get; set; }
    }
    public class Customer
    {
        /// <summary>
        /// Like the root's score fields, score, review_status and risk_rating are plain strings and
        /// need parsing before comparison.
        /// </summary>
        public string score { get; set; }
        public string pvid { get; set; }
        public string review_status { get; set; }
        public string risk_rating { get; set; }
        public List<Rule> rules { get; set; }
    }

    public class Rule
    {
        /// <summary>
        /// Each rule pairs an id with its reason code and its score contribution, all as text.
        /// </summary>
        public string rid { get; set; }
        public string reason_code { get; set; }
        public string score { get; set; }
    }



    //-------------------------------IIDQA request and answers request bodies-------------------------------
    // Lexis Nexis Instant ID QandA Request
    public class LexisNexisInstantIdQandARequest
    {
        /// <summary>
        /// This is the first step of the question-and-answer flow. Compared with the other
        /// requests, it sends the identity fields but no national id, input_ip_address or
        /// output_format.
        /// </summary>
        public string org_id { get; set; }
        public string api_key { get; set; }
        public string service_type { get; set; }
        public string policy { get; set; }
        public string account_first_name { get; set; }
        public string account_last_name { get; set; }
        public string account_address_street1 { get; set; }
        public string account_address_street2 { get; set; }
        public string account_address_city { get; set; }
        public string account_address_state { get; set; }
        public string account_address_zip { get; set; }
        public string account_address_country { get; set; }
        public string account_date_of_birth { get; set; }
        public string account_email { get; set; }
        public string account_telephone { get; set; }
    }

    /// <summary>
    /// This is the second step, which sends the answers back with only org_id, api_key and policy
    /// besides the answers themselves.
    /// </summary>
    public class LexisNexisInstantIdQandARequestAnswers
    {
        public string org_id { get; set; }
        public string api_key { get; set; }

        /// <summary>
        /// The answers object goes under the dotted key "iidqa.answers", which needs JsonProperty
        /// to be expressed.
        /// </summary>
        [JsonProperty("iidqa.answers")]
        public IidqaAnswers IidqaAnswers { get; set; }

        public string policy { get; set; }
    }

    public class QuestionSet
    {
        /// <summary>
        /// QuestionSetId is a string here but a long in IidqaAnswers, so carrying an id from a
        /// received set into the answers needs a conversion, and a non-numeric id cannot make that
        /// trip.
        /// </summary>
        public string QuestionSetId { get; set; }
        /// <summary>
        /// QuestionSet and IidqaAnswers both list Question, so one Question type carries both the
        /// received questions and the answers sent back.
        /// </summary>
        public List<Question> Questions { get; set; }
    }

    public class Choice
    {
        /// <summary>
        /// A member cannot share its enclosing type's name in C#, so the JSON key "Choice" is bound
        /// to a property named Answer.
        /// </summary>
        [JsonProperty("Choice")]
        public string Answer { get; set; }
    }
    public class Question
    {
        public List<Choice> Choices { get; set; }
        /// <summary>
        /// QuestionId is a long, so an incoming id that is fractional or outside the long range
        /// makes deserialization fail.
        /// </summary>
        public long QuestionId { get; set; }
    }

    public class IidqaAnswers
    {
        /// <summary>
        /// This id is sent as a JSON number, unlike the string QuestionSetId in QuestionSet.
        /// </summary>
        public long QuestionSetId { get; set; }
        public List<Question> Questions { get; set; }
    }
}
