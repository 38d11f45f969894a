/*
 * Per-account connection settings: ids and name, credential and key fields, a mobile URL, an
 * enabled flag, and separate OAuth tokens with their expirations for a UAT and a production
 * environment.
 */
using System;

namespace TemplateApp.Models
{ 
    public class TalrizoOdaRdc
    {
        public int talrizo_rdc_id { get; set; }
        public string talrizo_rdc_name { get; set; }
        public int account_id { get; set; }

        public string oath_key { get; set; }

        public string application_secret { get; set; }
        public string application_id { get; set; }
        public string oda_key { get; set; }
        public string api_email { get; set; }
        public string mobile_url { get; set; }
        /// <summary>
        /// A string flag, not a bool.
        /// </summary>
        public string eaiv_enabled_flag { get; set; }
        public string oauth_token_uat { get; set; }

        /// <summary>
        /// Each token's expiry is stored next to it, so the UAT and production tokens can expire at
        /// different times.
        /// </summary>
        public DateTime oauth_token_uat_expiration { get; set; }
        public string oauth_token_prod { get; set; }

        public DateTime oauth_token_prod_expiration { get; set; }
 
    }
}
