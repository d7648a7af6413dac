/*
 * Stores a left-or-right hand choice as one byte in a SQLite row.
 */
using SQLite;

namespace Briteren.Protocol
{    
    public class C01K08LeftRightHands
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte LeftRight { get; set; } // 0 Left 1 Right
    }
}
