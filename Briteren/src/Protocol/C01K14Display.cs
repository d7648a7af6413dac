/*
 * Stores the display choice as one status byte in a SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{   
    public class C01K14Display
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Status { get; set; } // 0 Real 1 Avg
    }
}
