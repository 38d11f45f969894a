/*
 * Maps a SQLite table that links an account id to a location id under an auto-incremented row key.
 */
using SQLite;

namespace TemplateApp.SqliteEntities
{
    [SQLite.Table("FavoriteLocations")]
    [Android.Runtime.Preserve(AllMembers = true)]
    public class FavoriteLocation
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public int accountId { get; set; }
        public int locationId { get; set; }
    }
}
