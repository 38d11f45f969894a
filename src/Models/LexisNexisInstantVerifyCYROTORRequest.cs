/*
 * The request body for an identity verification call. It holds the org id and api key, the policy
 * to apply, the applicant's name, address, birth date and contact details, an optional national
 * id, and service and output format selectors. Every field is a string, so dates and codes must be
 * formatted before sending.
 */
namespace TemplateApp.Models
{
    public class LexisNexisInstantVerifyCYROTORRequest
    {
        public string org_id { get; set; }
        /// <summary>
        /// The key travels in the request body next to the applicant data.
        /// </summary>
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
        /// <summary>
        /// Chooses the response format, which decides whether the response classes can parse the
        /// result.
        /// </summary>
        public string output_format { get; set; }
    }

}
