// Stand-in for the web API's request models: the JSON bodies the app posts, with the app's own
// property names (see src/Models).
namespace TemplateApp.Server
{
    internal class DeviceDataRequest
    {
        public int DeviceType { get; set; }
        public int DeviceId { get; set; }
        public int AccountId { get; set; }
        public string InternalId { get; set; }
        public string FCMToken { get; set; }
    }

    internal class MessagesSinceDateRequest
    {
        public DateTime LastCheckDate { get; set; }
        public string Topic { get; set; }
        public int DeviceId { get; set; }
        public int NotificationTypeId { get; set; }
    }

    internal class PromotionInteractionRequest
    {
        public int device_id { get; set; }
        public int promotion_id { get; set; }
        public int account_id { get; set; }
        public DateTime interaction_date { get; set; }
    }

    internal class DeviceLoyaltyMemberRequest
    {
        public int DeviceId { get; set; }
        public string LoyaltyNumber { get; set; }
        public DateTime SignInDate { get; set; }
        public bool Active { get; set; }
    }

    internal class DigitalDataReportingRequest
    {
        public string SessionId { get; set; }
        public string Event { get; set; }
        public string rdcId { get; set; }
        public string odaId { get; set; }
        public string crmAccountId { get; set; }
        public string PatronPointsLoyaltyId { get; set; }
        public string UserLoyaltyId { get; set; }
        public string BrandName { get; set; }
        public string ProgramId { get; set; }
        public string Referrer { get; set; }
        public string Channel { get; set; }
        public DateTime CreationDateTime { get; set; }
    }

    internal class ValidateCardRequestBody
    {
        public List<string> CardNumberPrefixes { get; set; }
        public string CardNumber { get; set; }
        public string LastName { get; set; }
        public string AlternateId { get; set; }
    }

    internal class CardMemberUserBody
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

    internal class ExternalSignupRequest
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

    internal class EmailRequest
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

    internal class MobileDeviceUserRequest
    {
        public string DeviceId { get; set; }
        public string CardNumber { get; set; }
        public string PhoneCell { get; set; }
        public int ProgramID { get; set; }
    }

    internal class TransAddRequest
    {
        public string store_id { get; set; }
        public string trans_type_id { get; set; }
        public string trans_date { get; set; }
        public string sale_amount { get; set; }
        public string points { get; set; }
        public string trans_desc { get; set; }
        public string card_id { get; set; }
        public string card_num { get; set; }
    }

    internal class EaivCustRequest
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

    internal class CyrotorCustRequest
    {
        public int cyrotor_age_verification_cust_id { get; set; }
        public int card_id { get; set; }
        public int cust_id { get; set; }
        public int account_id { get; set; }
        public string card_num { get; set; }
        public string lex_id { get; set; }
        public int age_verification_status { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string address { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zip { get; set; }
        public string email_addr { get; set; }
        public string birth_date { get; set; }
        public string phone { get; set; }
        public string rbds_code { get; set; }
        public string last_modified_user { get; set; }
    }
}
