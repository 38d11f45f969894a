using System;
using System.IO;
using System.Linq;
using SQLite;
using TemplateApp.SqliteEntities;
using TemplateApp.Utilities;

namespace TemplateApp.SqliteRepositories
{
    /// <summary>
    /// Key/value settings of the device, one row per key. Keeps one static instance whose
    /// connection serves every static call.
    /// </summary>
    class DeviceSpecRepository
    {
        private SQLiteConnection db;

        protected DeviceSpecRepository()
        {
            string db_path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), StaticUtilities.StaticSharedStorageName);
            if (db == null)
                db = new SQLiteConnection(db_path, (SQLiteOpenFlags.Create | SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.SharedCache));
            db.CreateTable<DeviceSpec>();
        }

        protected static DeviceSpecRepository me;

        static DeviceSpecRepository()
        {
            if (me == null)
            {
                me = new DeviceSpecRepository();
            }
        }

        /// <summary>
        /// Returns null when no row has this key.
        /// </summary>
        public static DeviceSpec ReadDeviceSpecByKeyName(string key)
        {
            return me.db.Query<DeviceSpec>("SELECT * FROM DeviceSpecs WHERE KeyName=?", key).FirstOrDefault();
        }

        /// <summary>
        /// False with a null value when the key is missing; a blanked key gives true and "".
        /// </summary>
        public static bool TryGetDeviceSpecValue(string key, out string value)
        {
            DeviceSpec spec = ReadDeviceSpecByKeyName(key);
            value = spec?.KeyValue;
            return spec != null;
        }

        /// <summary>
        /// Updates the row with this key, or inserts it when there is none, in one statement so
        /// that two loaders writing the same key at once cannot both insert.
        /// </summary>
        public static int UpSertDeviceSpec(string key, string value)
        {
            return me.db.Execute("INSERT INTO DeviceSpecs (KeyName, KeyValue) VALUES (?, ?) ON CONFLICT(KeyName) DO UPDATE SET KeyValue=excluded.KeyValue", key, value);
        }
    }
}
