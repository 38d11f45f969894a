/*
 * Maps a SQLite table of string key/value pairs in which each key name may appear only once.
 */
using SQLite;

namespace TemplateApp.SqliteEntities
{
    [SQLite.Table("DeviceSpecs")]
    [Android.Runtime.Preserve(AllMembers = true)]
    class DeviceSpec
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Unique]
        public string KeyName { get; set; }
        public string KeyValue { get; set; }
    }
}
