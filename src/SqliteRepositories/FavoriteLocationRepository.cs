/*
 * Keeps favorite locations in the app's shared SQLite file and reads them back for the current
 * account only. A static constructor builds the single instance on first use of the class, opening
 * the connection and creating the table, and every static method goes through that instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SQLite;
using TemplateApp.SqliteEntities;
using TemplateApp.Utilities;

namespace TemplateApp.SqliteRepositories
{
    class FavoriteLocationRepository
    {
        private SQLiteConnection db;

        protected FavoriteLocationRepository()
        {
            string db_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StaticUtilities.StaticSharedStorageName);
            if(db == null)
                db = new SQLiteConnection(db_path, (SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache));
            db.CreateTable<FavoriteLocation>();
        }

        protected static FavoriteLocationRepository me;

        /// <summary>
        /// The runtime runs this once, before the first static member is used, so the connection
        /// and the table exist before any insert or query.
        /// </summary>
        static FavoriteLocationRepository()
        {
            if (me == null)
            {
                me = new FavoriteLocationRepository();
            }
        }

        public static int InsertFavoriteLocation(FavoriteLocation favoriteLocation)
        {
            return me.db.Insert(favoriteLocation);
        }

        public static int DeleteFavoriteLocation(FavoriteLocation favoriteLocation)
        {
            // sqlite-net deletes by primary key, so the object must carry the Id of a stored row;
            // a new object with Id 0 deletes nothing and returns 0.
            return me.db.Delete(favoriteLocation);
        }

        public static List<FavoriteLocation> GetFavoriteLocations()
        {
            // The account id is read at call time, so rows of other accounts stay in the file but
            // are not returned.
            return me.db.Query<FavoriteLocation>("SELECT * FROM FavoriteLocations WHERE accountId = ?", StaticUtilities.StaticAccountIdInt);
        }

        public static FavoriteLocation GetFavoriteLocation(int locationId)
        {
            // Only a row of the current account matches, as in GetFavoriteLocations. Get throws
            // when no row matches; the catch turns that, and any other failure, into null.
            try
            {
                return me.db.Get<FavoriteLocation>(p => p.locationId == locationId && p.accountId == StaticUtilities.StaticAccountIdInt);
            }
            catch
            {
                return null;
            }
        }
    }
}
