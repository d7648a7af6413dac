/*
 * Stores a hand-up open or closed status byte in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K13HandUp
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Status { get; set; } // 0 close 1 open
    }
}
