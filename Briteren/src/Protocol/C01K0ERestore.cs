/*
 * Keeps four generic byte values, Val1 to Val4, for a restore setting in one SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{   
    public class C01K0ERestore
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte Val1 { get; set; }
        public byte Val2 { get; set; }
        public byte Val3 { get; set; }
        public byte Val4 { get; set; }

    }
}
