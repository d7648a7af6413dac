/*
 * Stores a heart trace mode and interval, each one byte, in a SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K0CHeartTraceMode
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Mode { get; set; }
        public byte Interval { get; set; }
    }
}
