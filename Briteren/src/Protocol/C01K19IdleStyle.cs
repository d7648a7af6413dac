/*
 * Stores the idle style choice as one byte in a SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K19IdleStyle
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Style { get; set; }
    }
}
