/*
 * Maps a SQLite row for an in-app message with read and soft-delete state, and looks up its linked
 * promotion in data already held in memory.
 */
using System;
using SQLite;
using TemplateApp.Models;
using TemplateApp.Utilities;

namespace TemplateApp.SqliteEntities
{
    [SQLite.Table("Messages")]
    [Android.Runtime.Preserve(AllMembers = true)]
    public class Message
    {
        /// <summary>
        /// Repository queries hide a row only when this is "Y", so this default "N" or any other
        /// value counts as not deleted.
        /// </summary>
        public string DeletedFlag { get; set; } = "N";

        /// <summary>
        /// sqlite-net also builds loaded rows through this constructor and then overwrites
        /// ReceivedDate with the stored value, so Now only sticks for new messages.
        /// </summary>
        public Message()
        {
            ReceivedDate = DateTime.Now;
        }

        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Title { get; set; }
        public string Body { get; set; }
        public string MessageString { get; set; }
        public bool Read { get; set; }
        public int GalleryXID { get; set; }
        public string ImageFileName { get; set; }
        public DateTime ReceivedDate { get; set; }
        public int LinkedPromoId { get; set; }
        public int NotificationId { get; set; }

        /// <summary>
        /// Searches coupons first, then deals, and returns the first promotion whose PromoId equals
        /// LinkedPromoId. A coupon wins over a deal with the same id, and the result is null when
        /// neither list has a match.
        /// </summary>
        public Promotion GetLinkedPromotion()
        {
            Promotion linkedPromo = null;
            foreach(var coupon in LoadedData.coupons)
            {
                if(coupon.PromoId == this.LinkedPromoId)
                {
                    linkedPromo = coupon;
                    break;
                }
            }
            if(linkedPromo == null)
			{
                foreach (var deal in LoadedData.deals)
                {
                    if (deal.PromoId == this.LinkedPromoId)
                    {
                        linkedPromo = deal;
                        break;
                    }
                }
            }
            return linkedPromo;
        }
    }
}
