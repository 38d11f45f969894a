/*
 * Plain loyalty data classes with no behavior. They cover club progress, card validation input,
 * reward catalog items, device sign-ins, transaction history, registration field settings, message
 * queries, transactions to add, and sign-up points.
 */
using System;
using System.Collections.Generic;

namespace TemplateApp.Models
{
    public class CardClub
    {
        public string PromoDesc { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Progress is CurrentAmount compared with Requirement; for example, 3 against 10 means
        /// seven more are needed.
        /// </summary>
        public int Requirement { get; set; }
        public int CurrentAmount { get; set; }
        public string ImageFileName { get; set; }
    }

    public class ValidateCardRequest
    {
        /// <summary>
        /// Several accepted prefixes can be sent along with the card number.
        /// </summary>
        public List<string> CardNumberPrefixes { get; set; }
        public string CardNumber { get; set; }
        public string LastName { get; set; }
        public string AlternateId { get; set; }
    }

    public class Redemption
    {
        /// <summary>
        /// A whole-number point cost, in the same units as Transaction.Points.
        /// </summary>
        public int Cost { get; set; }
        public string Title { get; set; }
        public string Desc { get; set; }
        public string ItemNumber { get; set; }
        public int ImageId { get; set; }
        public string ImageFileName { get; set; }
    }

    public class DeviceLoyaltyMember
    {
        public int DeviceId { get; set; }
        public string LoyaltyNumber { get; set; }
        public DateTime SignInDate { get; set; }
        public bool Active { get; set; }

    }

    public class Transaction
    {
        public DateTime Date { get; set; }
        public string StoreName { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// Decimal is used for money so that amounts like 0.10 are exact.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal DiscountAmount { get; set; }
        public int Points { get; set; }
        public string TransactionID { get; set; }
        public string TransactionDescription { get; set; }
    }

    public class RegistrationField
    {
        public int XID { get; set; }
        public int ProgramID { get; set; }
        /// <summary>
        /// An integer code whose meaning this class does not define. IsVisible and IsRequired
        /// control the field independently.
        /// </summary>
        public int FieldType { get; set; }
        public string FieldName { get; set; }
        public bool IsVisible { get; set; }
        public bool IsRequired { get; set; }
    }

    public class DeviceMessagesSinceDateRequest
    { 
        public DateTime LastCheckDate { get; set; }
        public string Topic { get; set; }
        public int DeviceId { get; set; }      
        public int NotificationTypeId { get; set; }

    }
    /// <summary>
    /// Every field here is a string, amounts and dates included, unlike Transaction, so values are
    /// formatted as text before sending.
    /// </summary>
    public class TransAdd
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
    /// <summary>
    /// The points and description granted for a mobile sign-up.
    /// </summary>
    public class MobileSignUpPointsModel
    {
        public int points { get; set; }
        public string trans_desc { get; set; }
    }

}
