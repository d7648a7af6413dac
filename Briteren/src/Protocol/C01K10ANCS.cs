/*
 * Stores an ANCS open or closed status byte in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{   
    public class C01K10ANCS
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Status { get; set; } // 0 open 1 close
    }
}
