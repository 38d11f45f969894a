/*
 * A flat record for one customer's age verification. It ties card, customer and account ids to the
 * personal details that were checked, the resulting status, a deletion flag and insert and
 * modification audit fields.
 */
using System;

namespace TemplateApp.Models
{
    public class CyrotorAgeVerificationCust
    {
        public int cyrotor_age_verification_cust_id { get; set; }
        public int card_id { get; set; }
        public int cust_id { get; set; }
        public int account_id { get; set; }
        public string card_num { get; set; }
        public string lex_id { get; set; }
        /// <summary>
        /// Kept as an integer code; this class gives its values no meaning.
        /// </summary>
        public int age_verification_status { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string email_addr { get; set; }
        /// <summary>
        /// A string rather than a DateTime, so the date format is whatever the source supplies.
        /// </summary>
        public string birth_date { get; set; }
        public string phone { get; set; }
        public string rbds_code { get; set; }
        /// <summary>
        /// Deletion is marked by a string flag, not a bool.
        /// </summary>
        public string deleted_flag { get; set; }
        public DateTime insert_date { get; set; }
        public string insert_user { get; set; }
        public DateTime last_modified_date { get; set; }
        public string last_modified_user { get; set; }
    }

}
