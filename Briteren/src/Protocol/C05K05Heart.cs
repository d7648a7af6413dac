/*
 * SQLite table whose only column is an auto-numbered key.
 */
using SQLite;

namespace Briteren.Protocol
{
    public class C05K05Heart
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
