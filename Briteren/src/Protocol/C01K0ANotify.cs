/*
 * Stores a notification open or closed status and two sub-status bytes in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{   
    public class C01K0ANotify
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Status { get; set; } // 0 Close 1 Open
        public byte StatusSub0 { get; set; }
        public byte StatusSub1 { get; set; }
    }
}
