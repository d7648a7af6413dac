/*
 * Stores one color code byte in a single SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{
    public class C01K15Color
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Color { get; set; }
    }
}
