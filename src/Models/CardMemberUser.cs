namespace TemplateApp.Models
{
    /// <summary>
    /// A loyalty member with card and profile, as the secure web API answers for a card or phone
    /// number. A non-empty CardNumber means the member was found. Birthdate is "MM/dd" or
    /// "MM/dd/yyyy", and the year 1001 means no birth date is on file.
    /// </summary>
    public class CardMemberUser
    {
        public string CardNumber { get; set; }
        public string CardID { get; set; }
        public string CustID { get; set; }
        public string CurrentPoints { get; set; }
        public string CarWashPromoLevel { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Gender { get; set; }
        public string Address1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Birthdate { get; set; }
    }
}
