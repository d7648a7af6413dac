/*
 * Stores byte codes for the distance, weight, temperature and time format units in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K04Unit
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Distance { get; set; }
        public byte Weight { get; set; }
        public byte Temperature { get; set; }
        public byte TimeForat { get; set; }
    }
}
