namespace TemplateApp.Models
{
    /// <summary>
    /// A mail the web API sends on the app's behalf. EmailType 3 is feedback, 4 a registration
    /// notice and 10 a request to delete the account.
    /// </summary>
    public class Email
    {
        public string DeviceId { get; set; }
        public string UserName { get; set; }
        public string UserPhone { get; set; }
        public string UserEmail { get; set; }
        public int EmailType { get; set; }
        public int CompanyId { get; set; }
        public string SenderAddress { get; set; }
        public string RecipientAddress { get; set; }
        public string BccAddress { get; set; }
        public string SubjectLine { get; set; }
        public string BodyText { get; set; }
    }
}
