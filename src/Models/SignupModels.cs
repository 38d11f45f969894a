namespace TemplateApp.Models
{
    /// <summary>
    /// The profile fields typed on the register and edit-profile screens, checked by
    /// InputValidator. A null CardNumber selects the main program.
    /// </summary>
    public class ProfileInput
    {
        public string CardNumber { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PhoneNumber { get; set; }
        public string BirthDay { get; set; }
        public string BirthMonth { get; set; }
    }

    /// <summary>
    /// A sign-up sent to the secure web API. Without a CardNumber the server generates a card.
    /// Birthday is "MM/dd"; AcceptsEmails and AcceptsTexts are "Y" or "N".
    /// </summary>
    public class ExternalSignup
    {
        public string CardNumber { get; set; }
        public int ProgramId { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string PhoneNumber { get; set; }
        public string Birthday { get; set; }
        public string AcceptsEmails { get; set; }
        public string AcceptsTexts { get; set; }
    }
}
