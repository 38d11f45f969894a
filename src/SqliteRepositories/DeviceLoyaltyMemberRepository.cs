using System;
using System.IO;
using SQLite;
using TemplateApp.SqliteEntities;
using TemplateApp.Utilities;

namespace TemplateApp.SqliteRepositories
{
    /// <summary>
    /// The card numbers that have signed in on this device. Keeps one static instance whose
    /// connection serves every static call.
    /// </summary>
    class DeviceLoyaltyMemberRepository
    {
        private SQLiteConnection db;

        protected DeviceLoyaltyMemberRepository()
        {
            string db_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StaticUtilities.StaticSharedStorageName);
            if (db == null)
                db = new SQLiteConnection(db_path, (SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache));
            db.CreateTable<DeviceLoyaltyMember>();
        }

        protected static DeviceLoyaltyMemberRepository me;

        static DeviceLoyaltyMemberRepository()
        {
            if (me == null)
            {
                me = new DeviceLoyaltyMemberRepository();
            }
        }

        public static bool UserExists(string loyaltyNumber)
        {
            return me.db.ExecuteScalar<int>("SELECT COUNT(*) FROM DeviceLoyaltyMembers WHERE LoyaltyNumber=?", loyaltyNumber) > 0;
        }

        /// <summary>
        /// A loyalty number already stored makes the insert throw, as the column is unique.
        /// </summary>
        public static int Insert(DeviceLoyaltyMember deviceLoyaltyMember)
        {
            return me.db.Insert(deviceLoyaltyMember);
        }
    }
}
