/*
 * Describes one reporting event: the session and event name, several program and account
 * identifiers, the brand, the referrer, the channel, and when the event was created.
 */
using System;

namespace TemplateApp.Models
{
    public class DigitalDataReportingInfo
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
        /// <summary>
        /// No DateTimeKind is set here, so local or UTC time depends on whoever fills this in.
        /// </summary>
        public DateTime CreationDateTime { get; set; }
    }
}
