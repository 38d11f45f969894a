/*
 * One store location: its address and phone, descriptive text for payment, fuel, hours, food,
 * restaurants, amenities and notes, its status, its coordinates, image paths, and the ids of the
 * coupons and deals it offers.
 */
using System.Collections.Generic;

namespace TemplateApp.Models
{
    public class Location 
    {
        public int LocationId { get; set; }
        public string LocationName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string LocationPhone { get; set; }
        /// <summary>
        /// This and the following descriptive fields are single strings, not lists, so any
        /// separators inside them are left as they came.
        /// </summary>
        public string PaymentMethods { get; set; }
        public string FuelGrades { get; set; }
        public string StoreHours { get; set; }
        public string FoodBeverages { get; set; }
        public string Restaurants { get; set; }
        public string Amenities { get; set; }
        public string Notes { get; set; }
        public string StoreStatus { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string BrandLogoPath { get; set; }
        public string StoreImagePath { get; set; }
        /// <summary>
        /// Not fixed store data; it holds a computed distance that changes with the point it is
        /// measured from.
        /// </summary>
        public double DistanceFrom { get; set; }
        /// <summary>
        /// These hold ids only, so the matching coupon and deal objects must be looked up
        /// separately.
        /// </summary>
        public List<int> StoreCouponIds { get; set; }
        public List<int> StoreDealIds { get; set; }

    }

}
