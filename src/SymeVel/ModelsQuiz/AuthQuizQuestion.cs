/*
 * Plain classes with no logic, which Newtonsoft.Json fills from the responses of an
 * authentication-quiz service. AuthQuizRootSandbox and AuthQuizRootProduction have the same fields
 * except integration_hub_results. The single property of that type is mapped to a different
 * prefixed JSON key for each environment. Below it, Authentication leads through
 * tps_vendor_raw_response to Products, and each Product holds a QuestionSet of Questions with
 * Choices. AuthQuizRootAnswersResponse is a third root shape that reads its questions from the
 * dotted key iidqa.question_set. Keys missing from the JSON leave their properties null, so code
 * that walks these chains must check each level.
 */
using System;
using System.Collections.Generic;

namespace SymeVel.ModelsQuiz
{
    /// <summary>
    /// Every field is a string, so status values are never parsed or checked during
    /// deserialization.
    /// </summary>
    public class Status
    {


        public string ConversationId { get; set; }
        public string RequestId { get; set; }

        public string TransactionStatus { get; set; }

        public string ActionType { get; set; }

        public string Reference { get; set; }
    }

    /// <summary>
    /// One entry of Product.Items, a name paired with a status string.
    /// </summary>
    public class Item
    {
        public string ItemName { get; set; }

        public string ItemStatus { get; set; }


    }

    /// <summary>
    /// Wraps a single Statement so that a nested object in the JSON maps onto it. Question.Text and
    /// Choice.Text both use it.
    /// </summary>
    public class Text
    {
        public string Statement { get; set; }

    }

    /// <summary>
    /// Same shape as Text but a separate type, used only for Question.HelpText.
    /// </summary>
    public class HelpText
    {
        public string Statement { get; set; }

    }

    /// <summary>
    /// ChoiceId is kept as a string, so whatever form the service sends is held as text.
    /// </summary>
    public class Choice
    {
        public string ChoiceId { get; set; }

        public Text Text { get; set; }

    }

    /// <summary>
    /// This one type is shared by QuestionSet and IidqaQuestionSet, so a change to it affects both
    /// response shapes.
    /// </summary>
    public class Question
    {

        public string QuestionId { get; set; }

        public string Key { get; set; }

        public string Type { get; set; }

        public Text Text { get; set; }

        public HelpText HelpText { get; set; }

        public List<Choice> Choices { get; set; }

    }
    public class QuestionSet
    {
        /// <summary>
        /// String here, while IidqaQuestionSet.QuestionSetId is a long; the two sets do not share
        /// an ID type.
        /// </summary>
        public string QuestionSetId { get; set; }

        public List<Question> Questions { get; set; }
    }

    public class Product
    {
        public string ProductType { get; set; }

        public string ExecutedStepName { get; set; }

        public List<Item> Items { get; set; }

        public string ProductConfigurationName { get; set; }

        public string ProductStatus { get; set; }

        public QuestionSet QuestionSet { get; set; }
    }

    /// <summary>
    /// Holds the vendor's raw reply, nested inside Authentication.tps_vendor_raw_response.
    /// </summary>
    public class TpsVendorRawResponse
    {
        public Status Status { get; set; }

        public List<Product> Products { get; set; }
    }

    /// <summary>
    /// The snake_case property names match the JSON keys directly, without attributes.
    /// tps_was_timeout and the date and duration fields stay strings and are not converted to bool
    /// or time types.
    /// </summary>
    public class Authentication
    {
        
       public string rule_id { get; set; }

        public string tps_datetime { get; set; }

        public string tps_duration { get; set; }

        public string tps_result { get; set; }

        public string tps_type { get; set; }

        public string tps_vendor { get; set; }

        public TpsVendorRawResponse tps_vendor_raw_response { get; set; }

        public string tps_was_timeout { get; set; }


    }

    /// <summary>
    /// Holds only Authentication, the object found under the sandbox's prefixed key.
    /// </summary>
    public class _5dv3b3g5Authquiz
    {
        public Authentication Authentication { get; set; }
    }

    public class IntegrationHubResultsSandbox
    {
        /// <summary>
        /// The key contains a colon and cannot be a C# identifier, so JsonProperty maps it
        /// explicitly. Renaming the property is safe; changing this string breaks the mapping.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("5dv3b3g5:authquiz")]
        public _5dv3b3g5Authquiz _5dv3b3g5Authquiz { get; set; }
    }
    /// <summary>
    /// Same shape as the sandbox wrapper, reached through the production key below.
    /// </summary>
    public class _6x1vt4mkauthquiz
    {
        public Authentication Authentication { get; set; }
    }

    public class IntegrationHubResultsProduction
    {
        /// <summary>
        /// Production counterpart of the sandbox mapping; only the key prefix differs.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("6x1vt4mk:authquiz")]
        public _6x1vt4mkauthquiz _6x1vt4mkauthquiz { get; set; }
    }


    /// <summary>
    /// Here reason_code is one string per rule, while the root types hold reason_code as a list of
    /// strings.
    /// </summary>
    public class Rule
    {
        public string rid { get; set; }

        public string reason_code { get; set; }

        public string score { get; set; }


    }

    /// <summary>
    /// score and risk_rating arrive as strings, so any numeric comparison has to parse them first.
    /// </summary>
    public class Customer
    {
        public string score { get; set; }

        public string pvid { get; set; }

        public string review_status { get; set; }

        public string risk_rating { get; set; }

        public List<Rule> rules { get; set; }

    }

    public class PolicyDetailApi
    {
        public string type { get; set; }

        public string id { get; set; }

        public Customer customer { get; set; }
    }

    /// <summary>
    /// Wraps the policy_detail_api array, which may contain several entries, each with a type, an
    /// id and a Customer.
    /// </summary>
    public class PolicyDetailsApi
    {
        public List<PolicyDetailApi> policy_detail_api { get; set; }
    }

    public class AuthQuizRootProduction
    {


        public string account_address_city { get; set; }

        public string account_address_country { get; set; }

        public string account_address_state { get; set; }

        public string account_address_street1 { get; set; }

        public string account_address_zip { get; set; }

        public string account_date_of_birth { get; set; }

        public string account_email { get; set; }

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

        public string event_datetime { get; set; }

        public string event_type { get; set; }

        /// <summary>
        /// The only field whose type differs from AuthQuizRootSandbox. It decides which prefixed
        /// key is read beneath integration_hub_results.
        /// </summary>
        public IntegrationHubResultsProduction integration_hub_results { get; set; }

        public string org_id { get; set; }

        public string policy { get; set; }

        public PolicyDetailsApi policy_details_api { get; set; }

        public string policy_engine_version { get; set; }

        public string policy_score { get; set; }

        public string primary_industry { get; set; }

        /// <summary>
        /// A list, so a root-level JSON value that is a single string rather than an array will not
        /// deserialize into it.
        /// </summary>
        public List<string> reason_code { get; set; }

        public string request_duration { get; set; }

        public string request_id { get; set; }

        public string request_result { get; set; }

        public string review_status { get; set; }

        public string risk_rating { get; set; }

        public string secondary_industry { get; set; }

        public string service_type { get; set; }

        public string tps_was_timeout { get; set; }
    }

    public class AuthQuizRootSandbox
    {


        public string account_address_city { get; set; }

        public string account_address_country { get; set; }

        public string account_address_state { get; set; }

        public string account_address_street1 { get; set; }

        public string account_address_zip { get; set; }

        public string account_date_of_birth { get; set; }

        public string account_email { get; set; }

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

        public string event_datetime { get; set; }

        public string event_type { get; set; }

        /// <summary>
        /// Sandbox counterpart of the production integration_hub_results field.
        /// </summary>
        public IntegrationHubResultsSandbox integration_hub_results { get; set; }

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

        public string tps_was_timeout { get; set; }
    }

    /// <summary>
    /// Unlike the other two roots, this one has no integration_hub_results. It carries auth_method
    /// and auth_status plus a question set under a dotted key.
    /// </summary>
    public class AuthQuizRootAnswersResponse
    {
        public string account_address_city { get; set; }

        public string account_address_country { get; set; }

        public string account_address_state { get; set; }

        public string account_address_street1 { get; set; }

        public string account_email { get; set; }

        public string account_first_name { get; set; }

        public string account_last_name { get; set; }

        public string account_telephone { get; set; }

        public string auth_method { get; set; }

        public string auth_status { get; set; }

        public string event_datetime { get; set; }

        public string event_type { get; set; }

        public string input_request_id { get; set; }

        public string original_event_created { get; set; }

        public string original_event_updated { get; set; }

        public string policy { get; set; }

        public string policy_engine_version { get; set; }

        public string policy_site_id { get; set; }

        public string request_duration { get; set; }

        public string request_id { get; set; }

        public string request_result { get; set; }

        public string review_status { get; set; }

        public string tag_context { get; set; }

        /// <summary>
        /// Newtonsoft treats the dotted name as one literal key, not as a path to a question_set
        /// object inside an iidqa object.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("iidqa.question_set")]
        public IidqaQuestionSet IidqaQuestionSet { get; set; }
    }

    public class IidqaQuestionSet
    {
        
        /// <summary>
        /// A long here, so the JSON value must be a whole number within long's range or
        /// deserialization throws.
        /// </summary>
        public long QuestionSetId { get; set; }

        public List<Question> Questions { get; set; }
    }
}
