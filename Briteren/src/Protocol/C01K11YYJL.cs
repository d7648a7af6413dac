/*
 * Stores a Mode byte, a Min byte and a heart low-to-high byte pair in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{   
    public class C01K11YYJL
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Mode { get; set; }
        public byte Min { get; set; }
        public byte HeartLow { get; set; }
        public byte HeartHigh { get; set; }
    }
}
