/*
 * Maps a SQLite table of loyalty numbers, each stored once under an auto-incremented integer key.
 */
using SQLite;

namespace TemplateApp.SqliteEntities
{
    [SQLite.Table("DeviceLoyaltyMembers")]
    [Android.Runtime.Preserve(AllMembers = true)]
    class DeviceLoyaltyMember
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Unique]
        public string LoyaltyNumber { get; set; }
    }
}
