/*
 * SQLite table holding nothing but an auto-increment primary key.
 */
using SQLite;

namespace Briteren.Protocol
{
    public class C05K07Blood
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
    }
}
