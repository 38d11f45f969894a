/*
 * Registration and promotion data: device identity with its push token, a Promotion base class
 * with scheduling, usage and count fields, Deal and Coupon subclasses, and a record of one
 * device's interaction with a promotion.
 */
using System;

namespace TemplateApp.Models
{
    public class DeviceData
    {
        public int DeviceType { get; set; }
        public int DeviceId { get; set; }
        public int AccountId { get; set; }
        public string InternalId { get; set; }
        public string FCMToken { get; set; }
    }

    public class Promotion
    {
        public int PromoId { get; set; }
        public int CompanyId { get; set; }
        /// <summary>
        /// A single string, separate from LocationsCount, so the count is not derived from it here.
        /// </summary>
        public string PromotionLocations { get; set; }
        public string PromotionName { get; set; }
        public string PromoTitle { get; set; }
        public string SubTitle { get; set; }

        public int GalleryImageXID { get; set; }
        public string ImageFileName { get; set; }
        public string PromoTerms { get; set; }
        public int PromotionTypeId { get; set; }
        public string PromotionTypeDescription { get; set; }

        public int CouponTypeXID { get; set; }
        public string CouponDescription { get; set; }
        /// <summary>
        /// Read together with ResetsDaily, which says whether the usage limit starts over each day.
        /// </summary>
        public int MaxUsage { get; set; }
        public bool ResetsDaily { get; set; }
        public int ModifiedByUserXID { get; set; }
        public string ModifiedByUserLoginName { get; set; }
        public int TimeoutMinutes { get; set; }
        public string PLUCode { get; set; }
        public DateTime ModifiedDateTime { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public string TagName { get; set; }
        public bool Active { get; set; }
        public int LocationsCount { get; set; }

        public int ViewedCount { get; set; }
        public int UsedCount { get; set; }
    }

    public class Deal : Promotion
    {
        /// <summary>
        /// Deal adds only a point cost; everything else comes from Promotion.
        /// </summary>
        public int PointCost { get; set; }
    }

    public class Coupon : Promotion
    {
        /// <summary>
        /// Get-only, so it is derived from CouponTypeXID on each read and cannot be set directly.
        /// For example, 5 gives "Limit 1 Per Day", 6 and 8 both give "No Limit", and any value not
        /// listed, including 0 and 1, returns an empty string.
        /// </summary>
        public string UseLimitDescription
        {
            get
            {
                switch (CouponTypeXID)
                {
                    case 2:
                        return "Limit 1";
                    case 3:
                        return "Limit 2";
                    case 4:
                        return "Limit 3";
                    case 5:
                        return "Limit 1 Per Day";
                    case 6:
                        return "No Limit";
                    case 7:
                        return "Special Limit 1";
                    case 8:
                        return "No Limit";
                }
                return "";
            }
        }
    }
    

    public class PromotionInteraction
    { 
        public int device_id { get; set; }
        public int promotion_id { get; set; } // promotion_id could be deal or coupon
        public int account_id { get; set; }
        /// <summary>
        /// The time of the interaction; the other fields identify who interacted and with what.
        /// </summary>
        public DateTime interaction_date { get; set; }
    }
}
