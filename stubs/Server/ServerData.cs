// Stand-in for the web API's and the identity service's databases: the records the server
// replacement keeps in memory, loaded from seed.json and changed by the requests it serves.
using System.Globalization;
using Newtonsoft.Json;

namespace TemplateApp.Server
{
    /// <summary>
    /// The live data of the server replacement. Requests read and change it under a lock on this
    /// object; a test that changes it while the app runs can take the same lock, or use the Add
    /// helpers, which do.
    /// </summary>
    public class ServerData
    {
        public AccountRecord Account { get; set; }
        public List<ProgramRecord> Programs { get; set; } = new List<ProgramRecord>();
        public List<PlanetMoonRecord> PlanetLayout { get; set; } = new List<PlanetMoonRecord>();
        /// <summary>
        /// Config attributes in the order they are answered; names are unique.
        /// </summary>
        public Dictionary<string, string> Config { get; set; } = new Dictionary<string, string>();
        public List<StoreRecord> Stores { get; set; } = new List<StoreRecord>();
        public List<PromotionRecord> Deals { get; set; } = new List<PromotionRecord>();
        public List<PromotionRecord> Coupons { get; set; } = new List<PromotionRecord>();
        public List<MessageRecord> Messages { get; set; } = new List<MessageRecord>();
        public List<RegistrationFieldRecord> RegistrationFields { get; set; } = new List<RegistrationFieldRecord>();
        public List<MemberRecord> Members { get; set; } = new List<MemberRecord>();
        public List<CardRecord> Cards { get; set; } = new List<CardRecord>();
        public List<ClubRecord> Clubs { get; set; } = new List<ClubRecord>();
        public List<RedemptionRecord> Redemptions { get; set; } = new List<RedemptionRecord>();
        public List<TransactionRecord> Transactions { get; set; } = new List<TransactionRecord>();
        public Dictionary<string, string> TransactionTypes { get; set; } = new Dictionary<string, string>();
        public List<RdcRecord> Rdcs { get; set; } = new List<RdcRecord>();
        public List<EaivRecord> EaivRecords { get; set; } = new List<EaivRecord>();
        public List<CyrotorRecord> CyrotorRecords { get; set; } = new List<CyrotorRecord>();
        public IdentityServiceRecord IdentityService { get; set; } = new IdentityServiceRecord();
        public List<IdentityRecord> Identities { get; set; } = new List<IdentityRecord>();

        // What the app sends; not in the seed.
        public List<DeviceRecord> Devices { get; set; } = new List<DeviceRecord>();
        public List<DeviceMemberRecord> DeviceMembers { get; set; } = new List<DeviceMemberRecord>();
        public List<InteractionRecord> Views { get; set; } = new List<InteractionRecord>();
        public List<InteractionRecord> Uses { get; set; } = new List<InteractionRecord>();
        public List<EmailRecord> Emails { get; set; } = new List<EmailRecord>();
        public List<ReportRecord> Reports { get; set; } = new List<ReportRecord>();
        public List<QuizSession> QuizSessions { get; set; } = new List<QuizSession>();

        int nextId = 5000;

        /// <summary>
        /// A new id for anything the server creates (devices, members, cards, records, quiz ids);
        /// ids never repeat within a run and are above the seed's.
        /// </summary>
        public int NextId()
        {
            return Interlocked.Increment(ref nextId);
        }

        internal static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            Culture = CultureInfo.InvariantCulture
        };

        /// <summary>
        /// Reads seed.json from the server's own folder.
        /// </summary>
        public static ServerData LoadSeed()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "seed.json");
            ServerData data = JsonConvert.DeserializeObject<ServerData>(File.ReadAllText(path), JsonSettings);
            foreach (TransactionRecord transaction in data.Transactions.Where(t => t.DaysAgo.HasValue))
            {
                transaction.TransDate = DateTime.Today.AddDays(-transaction.DaysAgo.Value) + transaction.TransDate.TimeOfDay;
            }
            return data;
        }

        /// <summary>
        /// Adds a message as sent now (to the second), with a new notification id, and returns it.
        /// </summary>
        public MessageRecord AddMessage(string title, string body, int? promotionId = null, string imageFileName = "")
        {
            lock (this)
            {
                DateTime now = DateTime.Now;
                var message = new MessageRecord
                {
                    NotificationId = NextId(),
                    Title = title,
                    Body = body,
                    PromotionId = promotionId,
                    ImageFileName = imageFileName,
                    SentDate = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond))
                };
                Messages.Add(message);
                return message;
            }
        }

        /// <summary>
        /// Adds a deal (or, with coupon true, a coupon) with a new PromoId when it has none.
        /// </summary>
        public PromotionRecord AddPromotion(PromotionRecord promotion, bool coupon = false)
        {
            lock (this)
            {
                if (promotion.PromoId == 0)
                {
                    promotion.PromoId = NextId();
                }
                if (promotion.CompanyId == 0)
                {
                    promotion.CompanyId = Account.AccountId;
                }
                (coupon ? Coupons : Deals).Add(promotion);
                return promotion;
            }
        }

        public CardRecord FindCard(string cardNumber)
        {
            return Cards.FirstOrDefault(c => c.CardNumber == cardNumber);
        }

        public MemberRecord FindMember(int custId)
        {
            return Members.FirstOrDefault(m => m.CustId == custId);
        }
    }

    /// <summary>
    /// The one account: its flags for the age-restricted area and its website.
    /// </summary>
    public class AccountRecord
    {
        public int AccountId { get; set; }
        public string AccountName { get; set; }
        public string WebsiteUrl { get; set; }
        public string EaivEnabledFlag { get; set; }
        public string OdaEnabledFlag { get; set; }
    }

    public class ProgramRecord
    {
        public int ProgramId { get; set; }
        public int SignupPoints { get; set; }
        public string SignupPointsDescription { get; set; }
    }

    public class PlanetMoonRecord
    {
        public string PlanetName { get; set; }
        public string MoonName { get; set; }
        public string ExcludeFromHomeFlag { get; set; } = "N";
        public string DeletedFlag { get; set; } = "N";
    }

    /// <summary>
    /// A store, with the same names as the app's Location.
    /// </summary>
    public class StoreRecord
    {
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string LocationPhone { get; set; }
        public string PaymentMethods { get; set; } = "";
        public string FuelGrades { get; set; } = "";
        public string StoreHours { get; set; } = "";
        public string FoodBeverages { get; set; } = "";
        public string Restaurants { get; set; } = "";
        public string Amenities { get; set; } = "";
        public string Notes { get; set; } = "";
        public string StoreStatus { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string BrandLogoPath { get; set; }
        public string StoreImagePath { get; set; }
    }

    /// <summary>
    /// A deal or coupon, with the same names as the app's Deal and Coupon; Locations lists the
    /// stores that offer it.
    /// </summary>
    public class PromotionRecord
    {
        public int PromoId { get; set; }
        public int CompanyId { get; set; }
        public List<int> Locations { get; set; } = new List<int>();
        public string PromotionName { get; set; }
        public string PromoTitle { get; set; }
        public string SubTitle { get; set; }
        public string ImageFileName { get; set; }
        public string PromoTerms { get; set; }
        public int PromotionTypeId { get; set; }
        public string PromotionTypeDescription { get; set; }
        public int CouponTypeXID { get; set; }
        public string CouponDescription { get; set; }
        public int MaxUsage { get; set; }
        public bool ResetsDaily { get; set; }
        public int TimeoutMinutes { get; set; }
        public string PLUCode { get; set; } = "";
        public DateTime ModifiedDateTime { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string TagName { get; set; }
        public bool Active { get; set; } = true;
        public int PointCost { get; set; }
    }

    public class MessageRecord
    {
        public int NotificationId { get; set; }
        public string Title { get; set; }
        public string Body { get; set; }
        public string ImageFileName { get; set; } = "";
        public int? PromotionId { get; set; }
        public DateTime SentDate { get; set; }
    }

    public class RegistrationFieldRecord
    {
        public int XID { get; set; }
        public int ProgramID { get; set; }
        public int FieldType { get; set; }
        public string FieldName { get; set; }
        public bool IsVisible { get; set; }
        public bool IsRequired { get; set; }
    }

    /// <summary>
    /// A customer. Birthdate is "MM/dd", or "01/01/1001" when none is on file.
    /// </summary>
    public class MemberRecord
    {
        public int CustId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string Gender { get; set; } = "";
        public string Address1 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Birthdate { get; set; } = "01/01/1001";
        public string AcceptsEmails { get; set; } = "N";
        public string AcceptsTexts { get; set; } = "N";
    }

    /// <summary>
    /// A loyalty card; CustId 0 means it is not registered to a member yet.
    /// </summary>
    public class CardRecord
    {
        public int CardId { get; set; }
        public string CardNumber { get; set; }
        public int ProgramId { get; set; }
        public int CustId { get; set; }
        public int Points { get; set; }
        public int CarWashPromoLevel { get; set; }
    }

    public class ClubRecord
    {
        public string CardNumber { get; set; }
        public string PromoDesc { get; set; }
        public int NumberItemsNeeded { get; set; }
        public int NumberItemsCurrent { get; set; }
        public string ImageFileName { get; set; }
    }

    public class RedemptionRecord
    {
        public int PointsNeeded { get; set; }
        public string PromoDesc { get; set; }
        public string ItemNum { get; set; }
        public string ImageFileName { get; set; }
    }

    /// <summary>
    /// A card transaction. In the seed, DaysAgo places it that many days before the server's
    /// start, at the time of day of TransDate.
    /// </summary>
    public class TransactionRecord
    {
        public int CardId { get; set; }
        public int? DaysAgo { get; set; }
        public DateTime TransDate { get; set; }
        public string StoreName { get; set; }
        public string TransTypeDesc { get; set; }
        public decimal SaleAmount { get; set; }
        public decimal DiscountAmount { get; set; }
        public int Points { get; set; }
        public string PosSalesId { get; set; }
        public string TransDesc { get; set; }
    }

    /// <summary>
    /// The offers site's settings; the production token is renewed when it is within a minute of
    /// its expiry (UTC).
    /// </summary>
    public class RdcRecord
    {
        public int TalrizoRdcId { get; set; }
        public string TalrizoRdcName { get; set; }
        public string OathKey { get; set; }
        public string ApplicationSecret { get; set; }
        public string ApplicationId { get; set; }
        public string OdaKey { get; set; }
        public string ApiEmail { get; set; }
        public string MobileUrl { get; set; }
        public string EaivEnabledFlag { get; set; }
        public int TokenLifetimeMinutes { get; set; } = 60;
        public string OauthTokenUat { get; set; }
        public DateTime OauthTokenUatExpiration { get; set; }
        public string OauthTokenProd { get; set; }
        public DateTime OauthTokenProdExpiration { get; set; }
    }

    /// <summary>
    /// An age and identity verification record; Dob is yyyy-MM-dd.
    /// </summary>
    public class EaivRecord
    {
        public int TalrizoEaivCustId { get; set; }
        public int CardId { get; set; }
        public int CustId { get; set; }
        public int AccountId { get; set; }
        public string CardNum { get; set; } = "";
        public string LexId { get; set; } = "";
        public int EaivStatus { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string Email { get; set; }
        public string Dob { get; set; }
        public string Phone { get; set; }
        public string TobaccoResponses { get; set; } = "";
        public string Channel { get; set; }
        public string LastModifiedUser { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    /// <summary>
    /// A second-programme age verification record; BirthDate is yyyy-MM-dd.
    /// </summary>
    public class CyrotorRecord
    {
        public int CyrotorAgeVerificationCustId { get; set; }
        public int CardId { get; set; }
        public int CustId { get; set; }
        public int AccountId { get; set; }
        public string CardNum { get; set; } = "";
        public string LexId { get; set; } = "";
        public int AgeVerificationStatus { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string EmailAddr { get; set; }
        public string BirthDate { get; set; }
        public string Phone { get; set; }
        public string RbdsCode { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }

    /// <summary>
    /// Who may call the identity service: each org id and key answers under its own result key
    /// prefix. MinimumAge is the age check's limit; QuizAttemptLimit quiz starts per identity in
    /// QuizAttemptWindowHours pass the velocity check.
    /// </summary>
    public class IdentityServiceRecord
    {
        public List<IdentityCredentialRecord> Credentials { get; set; } = new List<IdentityCredentialRecord>();
        public int MinimumAge { get; set; } = 21;
        public int QuizAttemptLimit { get; set; } = 3;
        public int QuizAttemptWindowHours { get; set; } = 24;
        public List<string> QuizStreets { get; set; } = new List<string>();
        public List<string> QuizCities { get; set; } = new List<string>();
    }

    public class IdentityCredentialRecord
    {
        public string OrgId { get; set; }
        public string ApiKey { get; set; }
        public string ResultPrefix { get; set; }
    }

    /// <summary>
    /// A person the identity service knows. BirthDate is yyyy-MM-dd; Addresses are the ones on
    /// record, the current one first.
    /// </summary>
    public class IdentityRecord
    {
        public string LexId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string BirthDate { get; set; }
        public string Ssn4 { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public bool Deceased { get; set; }
        public List<IdentityAddressRecord> Addresses { get; set; } = new List<IdentityAddressRecord>();
    }

    public class IdentityAddressRecord
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }

    public class DeviceRecord
    {
        public int DeviceId { get; set; }
        public int DeviceType { get; set; }
        public string InternalId { get; set; }
        public string FcmToken { get; set; }
        public DateTime RegisteredDate { get; set; }
        public List<string> InstallTopics { get; set; } = new List<string>();
    }

    public class DeviceMemberRecord
    {
        public int DeviceLoyaltyMemberId { get; set; }
        public int DeviceId { get; set; }
        public string LoyaltyNumber { get; set; }
        public DateTime SignInDate { get; set; }
        public bool Active { get; set; }
    }

    public class InteractionRecord
    {
        public int DeviceId { get; set; }
        public int PromotionId { get; set; }
        public int AccountId { get; set; }
        public DateTime InteractionDate { get; set; }
    }

    public class EmailRecord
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
        public DateTime ReceivedDate { get; set; }
    }

    public class ReportRecord
    {
        public string SessionId { get; set; }
        public string Event { get; set; }
        public string RdcId { get; set; }
        public string OdaId { get; set; }
        public string CrmAccountId { get; set; }
        public string PatronPointsLoyaltyId { get; set; }
        public string UserLoyaltyId { get; set; }
        public string BrandName { get; set; }
        public string ProgramId { get; set; }
        public string Channel { get; set; }
        public DateTime CreationDateTime { get; set; }
    }

    /// <summary>
    /// One identity quiz: the question set now open, with the right choice of each question,
    /// and the round (1 for the first set, 2 for the follow-up).
    /// </summary>
    public class QuizSession
    {
        public string RequestId { get; set; }
        public string SubjectKey { get; set; }
        public IdentityRecord Identity { get; set; }
        public DateTime StartedDate { get; set; }
        public long QuestionSetId { get; set; }
        public Dictionary<long, string> RightChoices { get; set; } = new Dictionary<long, string>();
        public int Round { get; set; }
        public bool Finished { get; set; }
    }
}
