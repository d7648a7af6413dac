/*
 * Stores a heart alert status plus High and Low byte values in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K0BHeartAlert
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Status { get; set; } // 0 meb 1 mrdj, 2 Close
        public byte High { get; set; }
        public byte Low { get; set; }
    }
}
