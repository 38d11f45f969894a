namespace TemplateApp.Models
{
    /// <summary>
    /// Age and identity verification record of one customer. eaiv_status 0 means the form is
    /// still to be filled, 1 consent, 2 the identity quiz and 3 verified. The web API takes dob as
    /// yyyy-MM-dd; the copy kept on the device holds yyyyMMdd.
    /// </summary>
    public class TalrizoEAIVCust
    {
        public int talrizo_eaiv_cust_id { get; set; }
        public int card_id { get; set; }
        public int cust_id { get; set; }
        public int account_id { get; set; }
        public string card_num { get; set; }
        public string lex_id { get; set; }
        public int eaiv_status { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string email { get; set; }
        public string dob { get; set; }
        public string phone { get; set; }
        public string tobaccoResponses { get; set; }
        public string channel { get; set; }
        public string insert_user { get; set; }
        public string last_modified_user { get; set; }
    }
}
